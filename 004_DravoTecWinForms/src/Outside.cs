using System;

namespace DravoTec.WinForms
{
	public enum Outside
	{
		None = 0,
		Up = 1,
		Down = 2,
		Right = 3,
		Left = 4,
		Horizontal = 5,
		Vertical = 6,
	}
}
