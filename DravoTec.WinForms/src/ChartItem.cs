/*
 * An enum with no members, so zero is its only value.
 */
using System;

namespace DravoTec.WinForms
{
	public enum ChartItem
	{
	}
}
