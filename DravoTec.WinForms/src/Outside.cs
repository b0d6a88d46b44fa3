/*
 * Directions as bit flags; Horizontal is 12 (Right|Left) and Vertical is 3 (Up|Down).
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum Outside
	{
		None = 0,
		Up = 1,
		Down = 2,
		Right = 4,
		Left = 8,
		Horizontal = Right | Left,
		Vertical = Up | Down,
	}
}
