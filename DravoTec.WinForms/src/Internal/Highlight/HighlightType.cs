/*
 * Kinds of chart item that the highlight CanHighlight and GetState calls take with the item.
 */
using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	public enum HighlightType
	{
		SeriesPoint = 0,
		Series = 1,
		Point = 2,
		Pane = 3,
		CustomGridLine = 4,
		AxisSection = 5,
		AxisSectionText = 6,
		Axis = 7,
		AxisValue = 8,
		Attributes = 9,
	}
}
