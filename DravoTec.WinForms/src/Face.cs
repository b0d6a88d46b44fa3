/*
 * Thirteen single-bit faces and edges; All is 0x1FFF, exactly the OR of every one of them.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum Face
	{
		Front = 1,
		Back = 2,
		Top = 4,
		Bottom = 8,
		NoSideBorders = 0x10,
		Left = 0x20,
		LeftBorder = 0x40,
		Right = 0x80,
		RightBorder = 0x100,
		FullFrontEdge = 0x200,
		FullBackEdge = 0x400,
		PositiveValue = 0x800,
		NegativeValue = 0x1000,
		All = 0x1FFF,
	}
}
