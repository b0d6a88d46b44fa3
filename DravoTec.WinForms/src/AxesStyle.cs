/*
 * Picks how the chart draws its axes: not at all, as a flat frame, as math axes or as a 3D frame.
 */
using System;

namespace DravoTec.WinForms
{
	public enum AxesStyle
	{
		None = 0,
		FlatFrame = 1,
		Math = 2,
		Frame3D = 3,
	}
}
