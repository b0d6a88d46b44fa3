using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	public enum HighlightType
	{
		SeriesPoint = 0,
		Series = 1,
		Point = 2,
		Pane = 3,
		Axis = 4,
		AxisValue = 5,
		Attributes = 6,
		AxisSection = 7,
		AxisSectionText = 8,
		CustomGridLine = 9,
	}
}
