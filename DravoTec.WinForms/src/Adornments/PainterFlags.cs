/*
 * Independent single-bit painter options that can be combined as a flags set.
 */
using System;

namespace DravoTec.WinForms.Adornments
{
	[Flags]
	public enum PainterFlags
	{
		InternalRectObj = 1,
		BorderColor = 2,
		GradientList = 4,
		MaskScale = 8,
	}
}
