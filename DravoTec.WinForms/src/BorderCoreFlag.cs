/*
 * Nine single-bit flags, from 1 to 0x100, combined with |.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum BorderCoreFlag
	{
		Rect = 1,
		Mono = 2,
		Right = 4,
		Bottom = 8,
		Swap = 0x10,
		Left = 0x20,
		Adjust = 0x40,
		Top = 0x80,
		Middle = 0x100,
	}
}
