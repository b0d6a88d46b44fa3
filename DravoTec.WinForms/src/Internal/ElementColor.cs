using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// The element colours of a palette: a palette holds 28 (Palette.SetPalette), so the last four
	/// names share the slot of the element they stand for (gradient ends: chart and bar backgrounds).
	/// </summary>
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
		BackColorFrom = DataArea,
		BackColorTo = Legend,
		Frame = Border,
		DataPlot = PlotArea,
	}
}
