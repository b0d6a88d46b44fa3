/*
 * Bit flags describing a title; each member is one separate bit.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum TitleFlags
	{
		AutoDock = 1,
		Bordered = 2,
		Filled = 4,
		Selected2 = 8,
		PlotAreaOnly = 0x10,
		ObjectInvalid = 0x20,
		ShowPending = 0x40,
	}
}
