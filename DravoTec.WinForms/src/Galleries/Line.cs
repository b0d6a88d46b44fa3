/*
 * Paints two chart gallery types one point per call: a connected line, with a step variant, and a
 * Pareto chart of bars plus a cumulative line. Each Paint call gets a PaintMarkBase that carries
 * the point's pixel position, clipping state and drawing objects. The previous point's position is
 * kept in fields between calls and reset when the current point is the first point. Pareto reuses
 * Line's static DrawSegment and PaintPointMarkers to draw its cumulative line, markers and labels.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries {
	/// <summary>
	/// <para>Paints a Line Chart</para></summary>
	[Serializable()]
	public sealed class Line : IGalleryType {
		double m_dLastY;
		/// <summary>
		/// Pixel position of the last non-hidden point, carried from one Paint call to the next.
		/// </summary>
		int m_tmpLastX;
		int m_tmpLastY;
		string m_designName;

		/// <summary>(Internal) Resets this gallery type.</summary>
		void IGalleryType.Reset() { }

		/// <summary>Returns the number of series per point</summary>
		int IGalleryType.GetNumSeries(int subGallery) {
			return 1;
		}

		/// <summary>(Internal) Queries the gallery object for its properties</summary>
		GalleryProp IGalleryType.GetProperties(int subGallery) {
			// Step adds ClipStraight; Lines and every other sub-gallery return the same flag set.
			switch (subGallery) {
				case (int)Gallery.Step:
					return GalleryProp.NeedPen |
						GalleryProp.Connected |
						GalleryProp.Horz |
						GalleryProp.Marker |
						GalleryProp.XY |				// XYmode
						GalleryProp.Centered |
						GalleryProp.Axis |
						GalleryProp.ClipStraight;
				case (int)Gallery.Lines:
					return GalleryProp.NeedPen |
						GalleryProp.Connected |
						GalleryProp.Horz |
						GalleryProp.Marker |
						GalleryProp.XY |				// XYmode
						GalleryProp.Centered |
						GalleryProp.Axis;
				default:
					return GalleryProp.NeedPen |
						GalleryProp.Connected |
						GalleryProp.Horz |
						GalleryProp.Marker |
						GalleryProp.XY |				// XYmode
						GalleryProp.Centered |
						GalleryProp.Axis;
			}
		}

		/// <summary>(Internal) Queries the gallery object for special/optional properties</summary>
		object IGalleryType.GetAttr(int subGallery,GalleryAttribute attribute,object parameter,PaintMarkBase paint) {
			switch(attribute) {
				// Highlight attributes are always looked up as Gallery.Lines, whatever the
				// sub-gallery.
				case GalleryAttribute.Highlight:		return Chart.GetPointAttributes( Gallery.Lines, parameter );

				case GalleryAttribute.DesignString:
					// ToString returns this value; a non-string parameter sets it to null through
					// the as cast.
					m_designName = parameter as string;
					return null;
				default:
					return null;
			}
		}

		/// <summary>(Internal) Paints a new Point.</summary>
		void IGalleryType.Paint(int subGalleryType, PaintMarkBase paint, out int seriesStep, out int pointStep)
		{
			int x=paint.m_p3DMarker.x,y=paint.m_p3DMarker.y;

			// Clearing the flag at the first point keeps a series from being joined to the last
			// point of the previous pass.
			if(paint.m_currentPoint == paint.m_firstPoint) {
				m_bHasLast = false;
			}

			if(paint.m_bPaint) {
				// For Lines, a clipped point draws no segment; other sub-galleries still draw, so
				// the visible part of a step can show.
				if(paint.m_clippedFlags == Outside.None || paint.m_attributesThis.gallery != Gallery.Lines) {
					Paint(paint, x, y, m_tmpLastX, m_tmpLastY);
				}
			}
			// Markers and labels run one point behind: this call draws those of the previous
			// point, and markers are drawn only in 2D.
			PaintPointMarkers(paint, m_tmpLastX, m_tmpLastY, x, y, !paint.IsFlag(AttributesFlags.Show3D));
			// A hidden point leaves the stored position unchanged, so the next visible point
			// connects back to the last visible one.
			if(!paint.m_hidden) {
				m_tmpLastX = x;
				m_tmpLastY = y;
				m_dLastY = paint.m_dValue;
				m_bHasLast = true;
			}
			seriesStep = 0;
			pointStep = 1;
		}

		void Paint(PaintMarkBase paint, int x, int y, int lastX, int lastY) {
			if(!m_bHasLast)
				return;
			if(paint.m_attributesThis.gallery != Gallery.Step) {
				DrawSegment(paint, x, y, lastX, lastY, paint.m_currentPoint);
				return;
			}
			// Step draws the horizontal part, then the vertical one. Example: last (10,50),
			// current (30,20) gives (10,50)-(30,50) for the previous point, then (30,50)-(30,20)
			// for the current point. When x decreases, the vertical part at lastX comes first.
			if(x>=lastX) {
				if(paint.m_clippedFlagsLast == Outside.None)
					DrawSegment(paint, x, lastY, lastX, lastY, paint.m_previousPoint);
				if(lastY != y)
					DrawSegment(paint, x, y, x, lastY, paint.m_currentPoint);
			} else {
				if(lastY != y)
					DrawSegment(paint, lastX, y, lastX, lastY, paint.m_currentPoint);
				if(paint.m_clippedFlagsLast == Outside.None)
					DrawSegment(paint, x, y, lastX, y, paint.m_previousPoint);
			}
		}

		/// <summary>
		/// This function efectivly paints the line point
		/// </summary>
		internal static void DrawSegment(PaintMarkBase paint,
			int x, int y, int lastX, int lastY, int point) {
			// Selects the series and point object for the given point index before drawing the
			// segment.
			paint.SelectSeriesPointUIObject(paint.m_currentSeries, point);
			if(paint.IsFlag(AttributesFlags.Show3D)) {
				// The swap makes the plane always run from the left end to the right end.
				if(lastX > x) {
					DrawingHelpers.SwapInts(ref lastX, ref x);
					DrawingHelpers.SwapInts(ref lastY, ref y);
				}
				// Builds a quad whose corners 0 and 1 sit at (lastX,lastY) and corners 2 and 3 at
				// (x,y). Corners 0 and 3 are at the marker depth and corners 1 and 2 are zWidth
				// deeper.
				Point3D[] Points = new Point3D[4];
				Points[0].z = Points[3].z = paint.m_p3DMarker.z;
				Points[1].z = Points[2].z = paint.m_p3DMarker.z + paint.m_zWidth;
				Points[2].x = Points[3].x = x;
				Points[2].y = Points[3].y = y;
				Points[0].x = Points[1].x = lastX;
				Points[0].y = Points[1].y = lastY;
				paint.m_engine3D.Plane(
					paint.m_gx,
					Points,
					4,
					paint.m_brushFill,
					paint.m_bBorders ? paint.m_penMarker : null
					);
			}
			else {
				// A zero-length 2D segment is skipped.
				if(x == lastX && y == lastY)
					return;
				paint.m_gx.DrawLine(paint.m_penBorder, lastX, lastY, x, y);
			}
		}

		/// <summary>
		/// This function efectivly paints the line point
		/// </summary>
		internal static void PaintPointMarkers(PaintMarkBase paint,
			int lastX, int lastY, int x, int y, bool drawMarker) {
			// No markers or labels are drawn while detecting.
			if(paint.m_bDetecting)
				return;
			// The previous point's marker is drawn after the segments on both sides of it are
			// drawn, so it sits on top of them.
			if(paint.m_currentPoint != paint.m_firstPoint) {
				if((paint.m_flags & (PaintMarkFlags.HighlightPoint |  PaintMarkFlags.HighlightMarker)) != 0 &&
					paint.SelectPoint(paint.m_currentSeries, paint.m_previousPoint, false)) {
					paint.CreateGDIObjects(false);
				}
				if(!paint.m_hiddenLast && paint.m_clippedFlagsLast == Outside.None) {
					if(drawMarker && paint.m_nOriginalMarkerShape != MarkerShape.None && !paint.m_markerHandledLast) {
						paint.SelectSeriesPointUIObject(paint.m_currentSeries, paint.m_previousPoint);
						paint.DrawMarker(lastX, lastY, paint.m_p3DMarker.z);
					}
					Point3D previous;
					previous.x = lastX;
					previous.y = lastY;
					previous.z = paint.m_p3DMarker.z;
					Point p = paint.m_engine3D.Project(ref previous);
					paint.PaintCurrentPointLabel(p, true);
				}
			}
			// Only the last point draws its own marker and label, because no later call will.
			if(paint.m_currentPoint != paint.m_lastPoint)
				return;
			// Restores the original marker shape before reselecting the last point.
			paint.m_attributesThis.markerShape = paint.m_nOriginalMarkerShape;
			if(paint.SelectPoint(paint.m_currentSeries, paint.m_currentPoint, false)) {
				paint.CreateGDIObjects(true);
			}
			if(paint.m_hidden || paint.m_clippedFlags != Outside.None)
				return;
			if(drawMarker && paint.m_attributesThis.markerShape != MarkerShape.None && !paint.m_markerHandled) {
				paint.SelectSeriesPointUIObject(paint.m_currentSeries, paint.m_lastPoint);
				paint.DrawMarker(x, y, paint.m_p3DMarker.z);
			}
			Point current = paint.m_engine3D.Project(ref paint.m_p3DMarker);
			paint.PaintCurrentPointLabel(current, false);
		}

		/// <summary>(Internal) Displays this object in text format (for debugging aid).</summary>
		public override string ToString() {
			if (m_designName != null)
				return m_designName;
			return "Line";
		}

		/// <summary>
		/// True once a visible point has been stored in m_tmpLastX and m_tmpLastY.
		/// </summary>
		bool m_bHasLast;
	}

	/// <summary>
	/// <para>Paints a Pareto chart.</para></summary>
	[Serializable()]
	public sealed class Pareto : IGalleryType {
		/// <summary>
		/// Right edge (in 2D) of the previous bar, where the cumulative segment starts. m_tmpLastY
		/// stores a point index, not a pixel value.
		/// </summary>
		int m_tmpLastX;
		int m_tmpLastY;
		/// <summary>
		/// Running total of the values of the earlier points.
		/// </summary>
		double m_dSum;

		/// <summary>(Internal) Resets this gallery type.</summary>
		void IGalleryType.Reset() { }
		/// <summary>Returns the number of series per point</summary>
		int IGalleryType.GetNumSeries(int subGallery) {
			return 1;
		}

		/// <summary>(Internal) Queries the gallery object for its properties</summary>
		GalleryProp IGalleryType.GetProperties(int subGallery) {
			return GalleryProp.NeedPen |
				GalleryProp.MustCluster |
				GalleryProp.Marker |
				GalleryProp.Axis |
				GalleryProp.No3DView |
				GalleryProp.Percentage |
				GalleryProp.AcumScale |
				GalleryProp.AcumSeries |
				GalleryProp.NoCrossTab;
		}

		/// <summary>(Internal) Queries the gallery object for special/optional properties</summary>
		object IGalleryType.GetAttr(int subGallery,GalleryAttribute attribute,object parameter,PaintMarkBase paint) {
			return null;
		}

		/// <summary>(Internal) Paints a new Point.</summary>
		void IGalleryType.Paint(int subGalleryType, PaintMarkBase paint, out int seriesStep, out int pointStep)
		{
			int x = paint.m_xyValue;
			int width;
			// Offset that centres the bar in its slot. Example: a slot of 40 and a bar of 20 give
			// an offset of 10.
			width = (paint.m_xyDist - paint.m_xyWidth)/2;
			int xFixed = paint.m_xyIndex + width;
			if(paint.m_currentPoint == paint.m_firstPoint) {
				m_dSum = 0;
			}
			if(paint.m_bPaint) {
				Bar.DrawBar(paint, xFixed, x, paint.m_xyWidth, paint.m_minYPix,
					paint.m_p3DMarker.z, paint.m_zWidth, Face.All, paint.m_dMarkerValue);
				if(!paint.IsFlag(AttributesFlags.Show3D)) {
					// In 2D the cumulative line joins the bars' right edges.
					xFixed += paint.m_xyWidth;
				}
				// A positive total prevents division by zero, and the first point has no previous
				// end to connect to.
				if(!paint.m_bDetecting && paint.m_currentPoint != paint.m_firstPoint && (paint.m_dTotalSeries > 0)) {
					// Maps a cumulative sum linearly, so 0 gives minYPix and the total gives
					// maxYPix. Example: minY 300, maxY 100, total 50, sum 20, value 10 give nY0 =
					// 300-20*200/50 = 220 and y = 300-30*200/50 = 180.
					int nY0 = paint.m_minYPix - (int)(m_dSum * (paint.m_minYPix - paint.m_maxYPix) / paint.m_dTotalSeries);
					int y = paint.m_minYPix - (int)((m_dSum + paint.m_dMarkerValue) * (paint.m_minYPix - paint.m_maxYPix) / paint.m_dTotalSeries);
					Line.DrawSegment(paint, xFixed, y, m_tmpLastX, nY0,  paint.m_currentPoint);
					Line.PaintPointMarkers(paint, m_tmpLastX, nY0, xFixed, y, !paint.IsFlag(AttributesFlags.Show3D));
				}
			}
			// The sum grows even when nothing is painted, so later points keep correct heights.
			m_dSum += paint.m_dMarkerValue;
			m_tmpLastX = xFixed;
			m_tmpLastY = paint.m_currentPoint;
			// Moves m_xyIndex half a slot in the axis direction, then GetPointPos recomputes the
			// position from it.
			paint.m_xyIndex = paint.m_xyIndex  + paint.m_scaleInfo.m_xSign * paint.m_xyDist/2;
			paint.GetPointPos();
			seriesStep = 0;
			pointStep = 1;
		}

		/// <summary>(Internal) Displays this object in text format (for debugging aid).</summary>
		public override string ToString() {
			return "Pareto";
		}
	}
}
