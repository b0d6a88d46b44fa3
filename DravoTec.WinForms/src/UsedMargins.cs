/*
 * Names the four margins, numbered 0 to 3; not a flag set.
 */
using System;

namespace DravoTec.WinForms
{
	public enum UsedMargins
	{
		Bottom = 0,
		Top = 1,
		Left = 2,
		Right = 3,
	}
}
