/*
 * No and None are both zero, so either name compares equal.
 */
using System;

namespace DravoTec.WinForms
{
	public enum Stacked
	{
		No = 0,
		None = 0,
		Normal = 1,
		Stacked100 = 2,
	}
}
