/*
 * Flags for what lies under the mouse; each member but None is its own bit, so values combine.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum HitType
	{
		None = 0,
		Background = 1,
		Pane = 2,
		Point = 4,
		Series = 8,
		DataLabel = 0x10,
		Legend = 0x20,
		Element = 0x40,
		AxisEmbeddedScroll = 0x80,
		Undefined = 0x100,
		PointLabel = 0x200,
		Between = 0x400,
		LabelText = 0x800,
		Chart = 0x1000,
		PlotArea = 0x2000,
		Left_Right_Resize = 0x4000,
		Up_Resize = 0x8000,
	}
}
