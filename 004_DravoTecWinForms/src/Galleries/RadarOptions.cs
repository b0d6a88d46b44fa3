using System;

namespace DravoTec.WinForms.Galleries
{
	public enum RadarOptions
	{
		Default2 = 0,
		ShowLines = 1,
		FillArea = 2,
		Circular = 3,
		Closed = 4,
		Shadows = 5,
		Clockwise = 6,
	}
}
