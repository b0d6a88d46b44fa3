using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// What the user may change; the chart tests each flag against its AllowChanges mask.
	/// Default allows everything but dragging points.
	/// </summary>
	[Flags]
	public enum AllowChanges
	{
		Titles = 128,
		Fonts = 2,
		Clipboard = 4,
		Print = 8,
		View3D = 16,
		Rotate = 32,
		SeriesGallery = 64,
		AllowDrag = 1,
		ResizePanes = 256,
		LogarithmicScale = 512,
		AxisStep = 1024,
		AxisScale = 2048,
		Default = Titles | Fonts | Clipboard | Print | View3D | Rotate | SeriesGallery | ResizePanes | LogarithmicScale | AxisStep | AxisScale,
	}
}
