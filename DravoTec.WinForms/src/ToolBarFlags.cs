/*
 * Bit flags for a toolbar; Default is zero, others one bit each.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum ToolBarFlags
	{
		Default = 0,
		Menu = 1,
		Hidden = 2,
		Dirty = 4,
		Pushing = 8,
		Vertical = 0x10,
		HideImages = 0x20,
		SelectorMode = 0x40,
	}
}
