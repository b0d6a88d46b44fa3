/*
 * Bit flags, each a distinct power of two from 1 to 0x200, for bar options.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum BarFlags
	{
		PaintBackground = 1,
		SupportTitles = 2,
		InteractiveOnly = 4,
		New = 8,
		overrideAutoSize = 0x10,
		InternalLine = 0x20,
		CompactPaint = 0x40,
		Compact = 0x80,
		PlotAreaOnly = 0x100,
		AdornmentGrabber = 0x200,
	}
}
