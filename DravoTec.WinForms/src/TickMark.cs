/*
 * Four placements, None through Cross, numbered zero to three.
 */
using System;

namespace DravoTec.WinForms
{
	public enum TickMark
	{
		None = 0,
		Outside = 1,
		Inside = 2,
		Cross = 3,
	}
}
