/*
 * Single-bit flags that name the pieces of an image border, its corners and edges among them.
 */
using System;

namespace DravoTec.WinForms.Adornments
{
	[Flags]
	public enum BorderSection
	{
		Right = 1,
		Bottom = 2,
		TopLeft = 4,
		TopRight = 8,
		BottomLeft = 0x10,
		BottomRight = 0x20,
		Top = 0x40,
		Left = 0x80,
		aq = 0x100,
		al = 0x200,
		an = 0x400,
		b = 0x800,
		ao = 0x1000,
		ap = 0x2000,
		@as = 0x8000,
	}
}
