using System;

namespace DravoTec.WinForms
{
	public enum DrawItemCmdState
	{
		Disabled = 0,
		ComboBoxEdit = 1,
		Selected = 2,
		Default = 3,
		Toolbar = 4,
	}
}
