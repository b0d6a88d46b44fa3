/*
 * Legend box options as combinable bit flags; a value of zero sets none.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum LegendBoxStyles
	{
		ShowMenu = 1,
		Wordbreak = 2,
		HidePartial = 4,
		RightAlign = 8,
	}
}
