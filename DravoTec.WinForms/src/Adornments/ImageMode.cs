/*
 * Sets how an image fills its area: stretched, as a watermark, clipped, tiled or centered.
 */
using System;

namespace DravoTec.WinForms.Adornments
{
	public enum ImageMode
	{
		Stretch = 0,
		Watermark = 1,
		Clipped = 2,
		Tile = 3,
		Center = 4,
	}
}
