/*
 * Three mouse call kinds: MouseDown (0), MouseUp (1) and MouseMove (2).
 */
using System;

namespace DravoTec.WinForms
{
	public enum IMouseXMethod
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
	}
}
