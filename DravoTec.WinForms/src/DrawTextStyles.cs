/*
 * None is 0; the five other members are single-bit text options combined with |.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum DrawTextStyles
	{
		None = 0,
		SingleLine = 1,
		WordBreak = 2,
		NoClipping = 4,
		RightAlignBug = 8,
		RichText = 0x10,
	}
}
