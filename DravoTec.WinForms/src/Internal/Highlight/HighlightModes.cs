using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	[Flags]
	public enum HighlightModes
	{
		None = 0,
		// Bits 0-2 are HighlightAttributes' flags copied in by its ModeMask (Dimmed2 0x2, UrlEnabled 0x4).
		On = 0x10,
		Immediate = 0x40,
		GlobalChange = 0x80,
		Transition = 8,
		Dimmed = 2,
		Off = 0x20,
	}
}
