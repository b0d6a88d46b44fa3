using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Side of the chart a bar is docked to; the dock command ids follow the same order.
	/// </summary>
	public enum DockArea
	{
		Left = 1,
		Top = 2,
		Right = 3,
		Bottom = 4,
	}
}
