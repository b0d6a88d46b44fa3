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
		NETControlBack = 5,
		NETControlFore = 6,
		PointIndex = 7,
		LinkFormat = 8,
		Value = 9,
		ForeColor = 10,
	}
}
