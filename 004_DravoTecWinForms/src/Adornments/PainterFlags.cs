using System;

namespace DravoTec.WinForms.Adornments
{
	public enum PainterFlags
	{
		InternalRectObj = 0,
		BorderColor = 1,
		GradientList = 2,
		MaskScale = 3,
	}
}
