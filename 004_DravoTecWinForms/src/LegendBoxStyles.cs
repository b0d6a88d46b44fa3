using System;

namespace DravoTec.WinForms
{
	public enum LegendBoxStyles
	{
		ShowMenu = 0,
		Wordbreak = 1,
		HidePartial = 2,
		RightAlign = 3,
	}
}
