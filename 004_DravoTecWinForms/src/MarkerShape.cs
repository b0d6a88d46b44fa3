using System;

namespace DravoTec.WinForms
{
	public enum MarkerShape
	{
		None = 0,
		Rect = 1,
		Marble = 2,
		Picture = 3,
		Circle = 4,
		Triangle = 5,
		Diamond = 6,
		HorizontalLine = 7,
		VerticalLine = 8,
		Cross = 9,
		X = 10,
		InvertedTriangle = 11,
		Many = 12,
		Ellipse = 13,
		Star5 = 14,
		Square = 15,
	}
}
