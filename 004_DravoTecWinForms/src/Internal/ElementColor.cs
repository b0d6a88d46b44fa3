using System;

namespace DravoTec.WinForms.Internal
{
	public enum ElementColor
	{
		PlotArea = 0,
		Background = 1,
		DataGridText = 2,
		BackColorData = 3,
		TextColorData = 4,
		BackColorDataAlternate = 5,
		TextColorAlternate = 6,
		HeaderBackColor = 7,
		HeaderTextColor = 8,
		GridColor = 9,
		LegendText = 10,
		Legend = 11,
		ScrollBar = 12,
		ScrollTrack = 13,
		Grid = 14,
		Label = 15,
		EndMark = 16,
		DataArea = 17,
		FrameText = 18,
		Hi0 = 19,
		GridLines = 20,
		Text = 21,
		BackgroundElement = 22,
		BackgroundOutsideElement = 23,
		Border = 24,
		Line = 25,
		MenuText = 26,
		BackColorFrom = 27,
		BackColorTo = 28,
		Frame = 29,
		Color1 = 30,
		DataPlot = 31,
	}
}
