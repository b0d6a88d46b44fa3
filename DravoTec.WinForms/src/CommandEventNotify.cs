using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// What a command event reports. A pushed command or chosen menu item carries the default
	/// value, which the chart routes as a combo box notification and a series takes as a click.
	/// </summary>
	public enum CommandEventNotify
	{
		ComboBoxNotify = 0,
		Click = 0,
		MenuSize = 1,
		ComboBoxPopulate = 2,
		MenuItemNeeded = 3,
	}
}
