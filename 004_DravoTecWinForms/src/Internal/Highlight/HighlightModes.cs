using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	[Flags]
	public enum HighlightModes
	{
		None = 0,
		On = 1,
		Immediate = 2,
		GlobalChange = 4,
		Transition = 8,
		Dimmed = 0x10,
		Off = 0x20,
	}
}
