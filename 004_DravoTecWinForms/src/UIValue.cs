using System;

namespace DravoTec.WinForms
{
	public enum UIValue
	{
		ButtonSite = 0,
		BackColor = 1,
		NETControlBack = 2,
		NETControlFore = 3,
		SeriesIndex = 4,
		PointIndex = 5,
		Color = 6,
		Link = 7,
		LinkFormat = 8,
		Value = 9,
		ForeColor = 10,
	}
}
