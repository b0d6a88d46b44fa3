/*
 * Three keyboard call kinds: SetFocus (0), KeyDown (1) and KeyUp (2).
 */
using System;

namespace DravoTec.WinForms
{
	public enum IKeyboardXMethod
	{
		SetFocus = 0,
		KeyDown = 1,
		KeyUp = 2,
	}
}
