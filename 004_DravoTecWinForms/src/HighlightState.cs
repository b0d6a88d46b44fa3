using System;

namespace DravoTec.WinForms
{
	public enum HighlightState
	{
		None = 0,
		Normal = 1,
		Highlighted = 2,
		Dimmed = 3,
		Never = 4,
		Always = 5,
	}
}
