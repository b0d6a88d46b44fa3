using System;

namespace DravoTec.WinForms
{
	public enum CommandEventNotify
	{
		MenuSize = 0,
		ComboBoxNotify = 1,
		ComboBoxPopulate = 2,
		MenuItemNeeded = 3,
		Click = 4,
	}
}
