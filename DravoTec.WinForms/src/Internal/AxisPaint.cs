/*
 * Bit flags naming the parts of an axis; None is 0.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum AxisPaint
	{
		None = 0,
		Labels = 1,
		Detected = 2,
		Before = 4,
		Grid = 8,
		After = 0x10,
		Title = 0x20,
		Axis = 0x40,
		CustomGrid = 0x80,
	}
}
