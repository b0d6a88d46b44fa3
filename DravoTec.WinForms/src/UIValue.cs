/*
 * Plain enumeration of eleven value kinds numbered 0 to 10, not flags.
 */
using System;

namespace DravoTec.WinForms
{
	public enum UIValue
	{
		ButtonSite = 0,
		BackColor = 1,
		SeriesIndex = 2,
		Color = 3,
		Link = 4,
		ForeColor = 5,
		NETControlBack = 6,
		NETControlFore = 7,
		PointIndex = 8,
		LinkFormat = 9,
		Value = 10,
	}
}
