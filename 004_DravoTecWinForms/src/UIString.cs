using System;

namespace DravoTec.WinForms
{
	public enum UIString
	{
		Text = 0,
		Identifier = 1,
		Id = 2,
		ObjectName = 3,
		AccDescription = 4,
		ToolTipText = 5,
		ItemName = 6,
		PostBack = 7,
		ToolTip = 8,
	}
}
