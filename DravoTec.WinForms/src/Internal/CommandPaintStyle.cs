/*
 * Command paint styles; XP, with value 0, is the only one declared.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum CommandPaintStyle
	{
		XP = 0,
	}
}
