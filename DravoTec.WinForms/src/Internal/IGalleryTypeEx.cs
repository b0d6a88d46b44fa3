/*
 * Extra sub-gallery steps: per-series activation, data conversion and scale resizing.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IGalleryTypeEx
	{
		void Activate(int subGallery, bool activate, int series, Chart chart);
		bool CanActivate(int subGallery, int series);
		void ConvertData(int subGallery);
		/// <summary>
		/// May change the rectangle passed by ref.
		/// </summary>
		bool ScaleResize(int subGallery, IGraphicsEx gx, ref Rectangle rect, bool canHide);
	}
}
