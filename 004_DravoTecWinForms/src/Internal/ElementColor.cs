using System;

namespace DravoTec.WinForms.Internal
{
	public enum ElementColor
	{
		Text = 0,
		PlotArea = 1,
		Background = 2,
		DataGridText = 3,
		BackColorData = 4,
		TextColorData = 5,
		BackColorDataAlternate = 6,
		TextColorAlternate = 7,
		HeaderBackColor = 8,
		HeaderTextColor = 9,
		GridColor = 10,
		LegendText = 11,
		Legend = 12,
		ScrollBar = 13,
		ScrollTrack = 14,
		Grid = 15,
		Label = 16,
		EndMark = 17,
		Line = 18,
		DataArea = 19,
		FrameText = 20,
		Hi0 = 21,
		GridLines = 22,
		BackgroundElement = 23,
		BackgroundOutsideElement = 24,
		Color1 = 25,
		Border = 26,
		MenuText = 27,
		BackColorFrom = 28,
		BackColorTo = 29,
		Frame = 30,
		DataPlot = 31,
	}
}
