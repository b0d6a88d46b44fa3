using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries {
	/// <summary>
	/// <para>Paints a Scatter Chart: a marker at each point, placed by its X and Y values, with no
	/// line between the points.</para></summary>
	[Serializable()]
	public sealed class Scatter : IGalleryType {
		void IGalleryType.Reset() { }

		int IGalleryType.GetNumSeries(int subGallery) {
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int subGallery) {
			return GalleryProp.Marker | GalleryProp.XY | GalleryProp.Horz | GalleryProp.Centered | GalleryProp.Axis;
		}

		object IGalleryType.GetAttr(int subGallery, GalleryAttribute attribute, object parameter, PaintMarkBase paint) {
			switch (attribute) {
				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Scatter, parameter);
				default:
					return null;
			}
		}

		void IGalleryType.Paint(int subGalleryType, PaintMarkBase paint, out int seriesStep, out int pointStep) {
			// Clipped points are left out; the marker is drawn inside the plot clip only.
			if (paint.m_bPaint && paint.m_clippedFlags == Outside.None && !paint.m_hidden && !paint.m_markerHandled) {
				if (paint.m_regionClip != null)
					paint.m_gx.Clip = paint.m_regionClip;
				paint.DrawMarker(paint.m_p3DMarker.x, paint.m_p3DMarker.y, paint.m_p3DMarker.z + paint.m_zWidth / 2);
				if (paint.m_regionClip != null)
					paint.m_gx.Clip = paint.m_regionFull;
			}
			// One series is painted per point, as for lines.
			seriesStep = 0;
			pointStep = 1;
		}

		public override string ToString() {
			return "Scatter";
		}
	}
}
