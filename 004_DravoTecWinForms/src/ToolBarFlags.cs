using System;

namespace DravoTec.WinForms
{
	public enum ToolBarFlags
	{
		Default = 0,
		Menu = 1,
		Hidden = 2,
		Dirty = 3,
		Pushing = 4,
		Vertical = 5,
		HideImages = 6,
		SelectorMode = 7,
	}
}
