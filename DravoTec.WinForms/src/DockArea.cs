using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Side of the chart a bar is docked to; the dock command ids follow the same order,
	/// from the Left command (the head of their group) on.
	/// </summary>
	public enum DockArea
	{
		Left = 0,
		Top = 1,
		Right = 2,
		Bottom = 3,
	}
}
