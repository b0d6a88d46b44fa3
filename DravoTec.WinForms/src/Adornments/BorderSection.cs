using System;

namespace DravoTec.WinForms.Adornments
{
	[Flags]
	public enum BorderSection
	{
		g = 1,
		c = 2,
		a7 = 4,
		a8 = 8,
		a9 = 0x10,
		ba = 0x20,
		a = 0x40,
		e = 0x80,
		aq = 0x100,
		al = 0x200,
		an = 0x400,
		b = 0x800,
		ao = 0x1000,
		ap = 0x2000,
		@as = 0x8000,
	}
}
