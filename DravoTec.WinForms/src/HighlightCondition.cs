/*
 * Five highlight conditions, numbered 0 to 4, from Single to Never.
 */
using System;

namespace DravoTec.WinForms
{
	public enum HighlightCondition
	{
		Single = 0,
		Axis = 1,
		LessThan = 2,
		GreaterThan = 3,
		Never = 4,
	}
}
