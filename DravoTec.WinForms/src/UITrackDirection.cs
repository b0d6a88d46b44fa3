/*
 * Eight tracking directions numbered 0 to 7; not combinable bit flags.
 */
using System;

namespace DravoTec.WinForms
{
	public enum UITrackDirection
	{
		None = 0,
		Both = 1,
		Horizontal = 2,
		Vertical = 3,
		Down = 4,
		HorizontalVertical = 5,
		Cross = 6,
		Any = 7,
	}
}
