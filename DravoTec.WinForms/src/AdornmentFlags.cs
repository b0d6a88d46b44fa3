using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum AdornmentFlags
	{
		None = 0,
		// Bit 1 of a Draw result: the adornment painted the area itself (DrawingHelpers.PaintAdornment).
		Drawn = 1,
		TraditionalBorder = 2,
		Has3DEnvironment = 4,
		SkipNext = Drawn,
		Default = None,
		SkipInternal = Drawn,
		Border = TraditionalBorder | Has3DEnvironment,
		// 8 and 0x10 are the internal-line and transparent bits DockableBar and Chart.6 test by number.
		StrongBorder = 0x20,
		Handled = Drawn,
	}
}
