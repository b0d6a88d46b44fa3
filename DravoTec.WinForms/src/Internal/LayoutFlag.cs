/*
 * Bit flags for layout passes; each member is its own single bit, so they combine.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum LayoutFlag
	{
		FullLayout = 1,
		IgnoreBars = 2,
		NoVisible = 4,
		Print = 8,
		Interactive = 0x10,
		BuiltinBorder = 0x20,
		PrintLike = 0x40,
		ClientImage = 0x80,
	}
}
