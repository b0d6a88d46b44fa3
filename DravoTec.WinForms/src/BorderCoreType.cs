/*
 * Ten single-bit values, from 1 to 0x200, that combine with |.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum BorderCoreType
	{
		Lowered = 1,
		RaisedInner = 2,
		SunkenOuter = 4,
		SunkenInner = 8,
		RaisedOuter = 0x10,
		Flat = 0x20,
		Outer = 0x40,
		Inner = 0x80,
		LightOuter = 0x100,
		DarkOuter = 0x200,
	}
}
