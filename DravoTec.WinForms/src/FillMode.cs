using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// How series are filled; the fill mode commands follow the same order.
	/// </summary>
	public enum FillMode
	{
		Solid = 0,
		Monochrome = 1,
		Pattern = 2,
		Gradient = 3,
	}
}
