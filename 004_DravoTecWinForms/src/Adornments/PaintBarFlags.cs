using System;

namespace DravoTec.WinForms.Adornments
{
	public enum PaintBarFlags
	{
		None = 0,
		PseudoClipping = 1,
		Clipping = 2,
	}
}
