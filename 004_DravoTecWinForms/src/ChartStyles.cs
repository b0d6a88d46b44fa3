using System;

namespace DravoTec.WinForms
{
	public enum ChartStyles
	{
		None = 0,
		Monochrome = 1,
		ScrollBars = 2,
		AllowScroll = 3,
		NoCompress = 4,
		FastLegends = 5,
		NoLegInvalidate = 6,
		ToolTips = 7,
		Default = 8,
		OnlyChart = 0x100,
		DoubleBuffer = 10,
		PaintMarker = 11,
		SideBySide = 12,
		ForceDataDriven = 13,
		CacheImage = 14,
	}
}
