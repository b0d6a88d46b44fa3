using System;

namespace DravoTec.WinForms
{
	public enum TickMark
	{
		None = 0,
		Inside = 1,
		Outside = 2,
		Cross = 3,
	}
}
