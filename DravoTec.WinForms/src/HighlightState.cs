/*
 * Five highlight states, from Normal at 0 to Always at 4.
 */
using System;

namespace DravoTec.WinForms
{
	public enum HighlightState
	{
		Normal = 0,
		Highlighted = 1,
		Dimmed = 2,
		Never = 3,
		Always = 4,
	}
}
