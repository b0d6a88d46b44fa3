using System;

namespace DravoTec.WinForms.Adornments
{
	public enum BarPaintFlags
	{
		NoScroll = 0,
		BackSurface = 1,
	}
}
