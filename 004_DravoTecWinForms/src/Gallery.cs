using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum Gallery
	{
		None = 0,
		Scatter = 1,
		Lines = 2,
		Area = 4,
		Bubble = 8,
		Candlestick = 0x10,
		HighLowClose = 0x20,
		OpenHighLowClose = 0x40,
		Contour = 0x80,
		Surface = 0x100,
		Curve = 0x200,
		CurveArea = 0x400,
		Doughnut = 0x800,
		Pie = 0x1000,
		Step = 0x2000,
		Pareto = 0x4000,
		Pyramid = 0x8000,
		Radar = 0x10000,
		Gantt = 0x20000,
		Bar = 0x40000,
		Cube = 0x80000,
		HighLow = 0x100000,
	}
}
