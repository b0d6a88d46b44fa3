/*
 * Sequential gallery attribute codes from 0 to 10; plain values, not bits to combine.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum GalleryAttribute
	{
		NumSeriesPaint = 0,
		InfoString = 1,
		DynamicSeries = 2,
		DynamicSeriesOnMainGallery = 3,
		Highlight = 4,
		GalleryBitmap = 5,
		GalleryStrings = 6,
		NumTypes = 7,
		Reset = 8,
		DesignString = 9,
		DesignObject = 10,
	}
}
