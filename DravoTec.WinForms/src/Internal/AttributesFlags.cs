/*
 * Bit flags for attributes; UseBorderForLines and InternalBorder alias LineColor and
 * SegmentBorder, and Default equals Visible.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum AttributesFlags
	{
		Show3D = 1,
		EachBar = 2,
		Horizontal = 4,
		Visible = 8,
		LineColor = 0x10,
		UseBorderForLines = LineColor,
		SegmentBorder = 0x20,
		InternalBorder = SegmentBorder,
		HideSeries = 0x40,
		Cluster = 0x80,
		NoBorders = 0x100,
		Default = Visible,
	}
}
