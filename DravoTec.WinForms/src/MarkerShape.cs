using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Marker shapes; 1 to 11 are the shapes given to series in turn.
	/// </summary>
	public enum MarkerShape
	{
		None = 0,
		Rect = 1,
		Circle = 2,
		Triangle = 3,
		Diamond = 4,
		Marble = 5,
		Cross = 6,
		X = 7,
		InvertedTriangle = 8,
		HorizontalLine = 9,
		VerticalLine = 10,
		Star5 = 11,
		Square = 12,
		Ellipse = 13,
		Many = 14,
		Picture = 15,
	}
}
