using System;

namespace DravoTec.WinForms
{
	// Menu items cast System.Windows.Forms.DrawItemState to this type, so the shared bits keep its values.
	[Flags]
	public enum DrawItemCmdState
	{
		Disabled = 4,
		ComboBoxEdit = 0x1000,
		Selected = 1,
		Default = 0x20,
		Toolbar = 0x2000,
	}
}
