using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Built-in chart types, 1 to 20 (GlobalAttributes keeps one gallery object per value); HighLow is the same three-series type as HighLowClose.
	/// </summary>
	public enum Gallery
	{
		None = 0,
		Lines = 1,
		Bar = 2,
		Area = 3,
		Scatter = 4,
		Pie = 5,
		Curve = 6,
		Pareto = 7,
		Step = 8,
		HighLow = 9,
		HighLowClose = 9,
		Surface = 10,
		Radar = 11,
		Cube = 12,
		Doughnut = 13,
		Pyramid = 14,
		Bubble = 15,
		OpenHighLowClose = 16,
		Candlestick = 17,
		Contour = 18,
		CurveArea = 19,
		Gantt = 20,
	}
}
