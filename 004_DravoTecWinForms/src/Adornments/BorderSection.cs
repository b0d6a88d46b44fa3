using System;

namespace DravoTec.WinForms.Adornments
{
	public enum BorderSection
	{
		g = 0,
		c = 1,
		a7 = 2,
		a8 = 3,
		a9 = 4,
		ba = 5,
		a = 6,
		e = 7,
		aq = 8,
		al = 9,
		an = 10,
		b = 11,
		ao = 12,
		ap = 13,
	}
}
