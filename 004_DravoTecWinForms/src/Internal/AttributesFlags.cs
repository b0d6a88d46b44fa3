using System;

namespace DravoTec.WinForms.Internal
{
	public enum AttributesFlags
	{
		Show3D = 0,
		EachBar = 1,
		Horizontal = 2,
		Visible = 3,
		LineColor = 4,
		SegmentBorder = 5,
		Default = 6,
		HideSeries = 7,
		Cluster = 8,
		NoBorders = 9,
		UseBorderForLines = 10,
		InternalBorder = 11,
	}
}
