using System;

namespace DravoTec.WinForms
{
	public enum AllowChanges
	{
		Titles = 0,
		Fonts = 1,
		Clipboard = 2,
		Print = 3,
		View3D = 4,
		Rotate = 5,
		SeriesGallery = 6,
		AllowDrag = 7,
		Default = 8,
		ResizePanes = 9,
		LogarithmicScale = 10,
		AxisStep = 11,
		AxisScale = 12,
	}
}
