using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum DockArea
	{
		Left = 1,
		Top = 2,
		Bottom = 4,
		Right = 8,
	}
}
