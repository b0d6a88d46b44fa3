/*
 * Plain enumeration of nine string kinds, numbered 0 to 8.
 */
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
		ItemName = 5,
		ToolTipText = 6,
		PostBack = 7,
		ToolTip = 8,
	}
}
