/*
 * Chart type object keyed by sub-gallery. It gives series counts, properties and attributes, and
 * paints through a PaintMarkBase.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IGalleryType
	{
		object GetAttr(int subGallery, GalleryAttribute attribute, object parameter, PaintMarkBase paint);
		int GetNumSeries(int subGallery);
		GalleryProp GetProperties(int subGallery);
		/// <summary>
		/// Reports two int results through out parameters.
		/// </summary>
		void Paint(int subGalleryType, PaintMarkBase paint, out int doneMarkEvent, out int doneDefaultPaint);
		void Reset();
	}
}
