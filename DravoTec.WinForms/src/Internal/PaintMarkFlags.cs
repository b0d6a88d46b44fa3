/*
 * Bit flags for painting a mark; the values jump from 4 to 0x20, leaving 8 and 0x10 unused.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum PaintMarkFlags
	{
		NoHighlightAttr = 1,
		UseXData = 2,
		HighlightSeries = 4,
		InBetween = 0x20,
		NewBrush = 0x40,
		NewPen = 0x80,
		HighlightPoint = 0x100,
		HighlightMarker = 0x200,
		Detect = 0x400,
	}
}
