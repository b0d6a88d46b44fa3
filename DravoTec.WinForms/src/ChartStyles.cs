using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The chart's style bits (ExtraStyle); each member is one bit. CrossHairs, ToolTips,
	/// ContextMenus and Monochrome are the bits the template persistence stores.
	/// </summary>
	[Flags]
	public enum ChartStyles
	{
		None = 0,
		Monochrome = 0x200,
		ScrollBars = 0x1,
		AllowScroll = 0x2,
		NoCompress = 0x4,
		FastLegends = 0x8,
		NoLegInvalidate = 0x10,
		ToolTips = 0x20000,
		Default = ToolTips | ContextMenus | DoubleBuffer | PaintMarker | CacheImage,
		OnlyChart = 0x100,
		DoubleBuffer = 0x20,
		PaintMarker = 0x40,
		SideBySide = 0x80,
		ForceDataDriven = 0x400,
		CacheImage = 0x800,
		CrossHairs = 0x10000,
		ContextMenus = 0x40000,
	}
}
