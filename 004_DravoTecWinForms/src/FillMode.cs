using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum FillMode
	{
		Solid = 1,
		Monochrome = 2,
		Pattern = 4,
		Gradient = 8,
	}
}
