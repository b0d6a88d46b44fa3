using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries {
	/// <summary>
	/// <para>Paints a Pyramid Chart: each series is a triangle in its own cell of the plot area,
	/// cut into horizontal bands from the base up, one per point, each as high as its share of the
	/// series total.</para></summary>
	[Serializable()]
	public sealed class Pyramid : IGalleryType {
		int cell;
		double total;
		double done;
		Rectangle bounds;

		void IGalleryType.Reset() {
			cell = 0;
		}

		int IGalleryType.GetNumSeries(int subGallery) {
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int subGallery) {
			return GalleryProp.OneSeries | GalleryProp.NoMulti | GalleryProp.NoClip | GalleryProp.No3DView | GalleryProp.NoCluster;
		}

		object IGalleryType.GetAttr(int subGallery, GalleryAttribute attribute, object parameter, PaintMarkBase paint) {
			switch (attribute) {
				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Pyramid, parameter);
				default:
					return null;
			}
		}

		/// <summary>
		/// X of the side of the triangle at height <paramref name="y"/>, on the left or right.
		/// </summary>
		int SideAt(int y, bool right) {
			double width = bounds.Width * (double) (y - bounds.Top) / Math.Max(1, bounds.Height);
			int center = bounds.Left + bounds.Width / 2;
			return (int) (right ? center + width / 2 : center - width / 2);
		}

		void IGalleryType.Paint(int subGalleryType, PaintMarkBase paint, out int seriesStep, out int pointStep) {
			Pie.PaintPoints(paint, PaintBand, out seriesStep, out pointStep);
		}

		void PaintBand(PaintMarkBase paint) {
			if (paint.m_currentPoint == paint.m_firstPoint) {
				cell = Pie.CellOf(paint);
				bounds = Pie.GetCell(paint.m_scaleInfo, cell, paint.m_scaleInfo.m_visibleSeriesCount);
				total = Pie.GetTotal(paint);
				done = 0;
			}

			double value = paint.m_scaleInfo.m_data.Y[paint.m_currentSeries, paint.m_currentPoint];
			if (!paint.m_hidden && total > 0 && !DataValues.IsHiddenValue(value)) {
				int bottom = bounds.Bottom - (int) (bounds.Height * done / total);
				done += Math.Abs(value);
				int top = bounds.Bottom - (int) (bounds.Height * done / total);
				Point[] band = new Point[] {
					new Point(SideAt(top, false), top), new Point(SideAt(top, true), top),
					new Point(SideAt(bottom, true), bottom), new Point(SideAt(bottom, false), bottom),
				};
				if (paint.m_bPaint) {
					paint.SelectSeriesPointUIObject(paint.m_currentSeries, paint.m_currentPoint);
					paint.m_gx.FillPolygon(paint.m_brushFill, band);
					if (paint.m_penBorder != null)
						paint.m_gx.DrawPolygon(paint.m_penBorder, band);
				}
				// Point labels go in the middle of the band.
				paint.m_p3DMarker.x = bounds.Left + bounds.Width / 2;
				paint.m_p3DMarker.y = (top + bottom) / 2;
				paint.m_p3DMarker.z = 0;
			}
		}

		public override string ToString() {
			return "Pyramid";
		}
	}
}
