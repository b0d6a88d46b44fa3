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
		int m_tmpLastX;
		int m_tmpLastY;
		string m_designName;

		/// <summary>(Internal) Resets this gallery type.</summary>
		void IGalleryType.Reset() { }

		/// <summary>Returns the number of series per point</summary>
		int IGalleryType.GetNumSeries(int A_0) {
			return 1;
		}

		/// <summary>(Internal) Queries the gallery object for its properties</summary>
		GalleryProp IGalleryType.GetProperties(int A_0) {
			switch (A_0) {
				case 8:
					return GalleryProp.NeedPen |
						GalleryProp.Connected |
						GalleryProp.Horz |
						GalleryProp.Marker |
						GalleryProp.XY |				// XYmode
						GalleryProp.Centered |
						GalleryProp.Axis |
						GalleryProp.ClipStraight;
				case 1:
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
		object IGalleryType.GetAttr(int A_0,GalleryAttribute A_1,object A_2,PaintMarkBase A_3) {
			switch(A_1) {
				case GalleryAttribute.Highlight:		return Chart.GetPointAttributes( Gallery.Lines, A_2 );

				case GalleryAttribute.DesignString:
					m_designName = A_2 as string;
					return null;
				default:
					return null;
			}
		}

		/// <summary>(Internal) Paints a new Point.</summary>
		void IGalleryType.Paint(int A_0, PaintMarkBase A_1, out int A_2, out int A_3)
		{
			int x=A_1.m_p3DMarker.x,y=A_1.m_p3DMarker.y;

			// A new pass over the series starts here, so no segment may join the last point of the
			// previous pass.
			if(A_1.m_currentPoint == A_1.m_firstPoint) {
				m_bHasLast = false;
			}

			if(A_1.m_bPaint) {
				// A clipped point still draws here when the attributes are not plain Lines,
				// because plain Lines clip their segments straight.
				if(A_1.m_clippedFlags == Outside.None || A_1.m_attributesThis.gallery != Gallery.Lines) {
					Paint(A_1, x, y, m_tmpLastX, m_tmpLastY);
				}
			}
			PaintPointMarkers(A_1, m_tmpLastX, m_tmpLastY, x, y, !A_1.IsFlag(AttributesFlags.Show3D));
			// A hidden point does not become the anchor, so the next visible point connects across
			// it.
			if(!A_1.m_hidden) {
				m_tmpLastX = x;
				m_tmpLastY = y;
				m_dLastY = A_1.m_dValue;
				m_bHasLast = true;
			}
			// One series is painted per point, matching GetNumSeries.
			A_2 = 0;
			A_3 = 1;
		}

		void Paint(PaintMarkBase A_0, int A_1, int A_2, int A_3, int A_4) {
			if(!m_bHasLast)
				return;
			if(A_0.m_attributesThis.gallery != Gallery.Step) {
				DrawSegment(A_0, A_1, A_2, A_3, A_4, A_0.m_currentPoint);
				return;
			}
			// Step corner: when moving right, the horizontal run is drawn at the previous height
			// and then the vertical rise at the new x. Otherwise the vertical comes first at the
			// previous x.
			if(A_1>=A_3) {
				// The horizontal run belongs to the previous point, so it is skipped when that
				// point was clipped and it takes the previous point's UI object.
				if(A_0.m_clippedFlagsLast == Outside.None)
					DrawSegment(A_0, A_1, A_4, A_3, A_4, A_0.m_previousPoint);
				if(A_4 != A_2)
					DrawSegment(A_0, A_1, A_2, A_1, A_4, A_0.m_currentPoint);
			} else {
				if(A_4 != A_2)
					DrawSegment(A_0, A_3, A_2, A_3, A_4, A_0.m_currentPoint);
				if(A_0.m_clippedFlagsLast == Outside.None)
					DrawSegment(A_0, A_1, A_2, A_3, A_2, A_0.m_previousPoint);
			}
		}

		/// <summary>
		/// This function efectivly paints the line point
		/// </summary>
		internal static void DrawSegment(PaintMarkBase A_0,
			int A_1, int A_2, int A_3, int A_4, int A_5) {
			A_0.SelectSeriesPointUIObject(A_0.m_currentSeries, A_5);
			if(A_0.IsFlag(AttributesFlags.Show3D)) {
				// In 3D the plane corners are ordered so the larger x comes last, giving the same
				// winding whatever direction the segment runs.
				if(A_3 > A_1) {
					DrawingHelpers.SwapInts(ref A_3, ref A_1);
					DrawingHelpers.SwapInts(ref A_4, ref A_2);
				}
				Point3D[] Points = new Point3D[4];
				Points[0].z = Points[3].z = A_0.m_p3DMarker.z;
				Points[1].z = Points[2].z = A_0.m_p3DMarker.z + A_0.m_zWidth;
				Points[2].x = Points[3].x = A_1;
				Points[2].y = Points[3].y = A_2;
				Points[0].x = Points[1].x = A_3;
				Points[0].y = Points[1].y = A_4;
				A_0.m_engine3D.Plane(
					A_0.m_gx,
					Points,
					4,
					A_0.m_brushFill,
					A_0.m_bBorders ? A_0.m_penMarker : null
					);
			}
			else {
				// A zero-length segment in 2D draws nothing.
				if(A_1 == A_3 && A_2 == A_4)
					return;
				A_0.m_gx.DrawLine(A_0.m_penBorder, A_3, A_4, A_1, A_2);
			}
		}

		/// <summary>
		/// This function efectivly paints the line point
		/// </summary>
		internal static void PaintPointMarkers(PaintMarkBase A_0,
			int A_1, int A_2, int A_3, int A_4, bool A_5) {
			if(A_0.m_bDetecting)
				return;
			// Each call draws the marker and label of the previous point, after the segment
			// leaving it, so markers stay on top of the lines.
			if(A_0.m_currentPoint != A_0.m_firstPoint) {
				if((A_0.m_flags & (PaintMarkFlags.HighlightPoint |  PaintMarkFlags.HighlightMarker)) != 0 &&
					A_0.SelectPoint(A_0.m_currentSeries, A_0.m_previousPoint, false)) {
					A_0.CreateGDIObjects(false);
				}
				if(!A_0.m_hiddenLast && A_0.m_clippedFlagsLast == Outside.None) {
					if(A_5 && A_0.m_nOriginalMarkerShape != MarkerShape.None) {
						A_0.SelectSeriesPointUIObject(A_0.m_currentSeries, A_0.m_previousPoint);
						A_0.DrawMarker(A_1, A_2, A_0.m_p3DMarker.z);
					}
					Point3D MO;
					MO.x = A_1;
					MO.y = A_2;
					MO.z = A_0.m_p3DMarker.z;
					Point p = A_0.m_engine3D.Project(ref MO);
					A_0.PaintCurrentPointLabel(p, true);
				}
			}
			// The final point has no later call to paint its marker, so it is finished here.
			if(A_0.m_currentPoint != A_0.m_lastPoint)
				return;
			// This restores the marker shape kept in m_nOriginalMarkerShape before the last point
			// is selected.
			A_0.m_attributesThis.markerShape = A_0.m_nOriginalMarkerShape;
			if(A_0.SelectPoint(A_0.m_currentSeries, A_0.m_currentPoint, false)) {
				A_0.CreateGDIObjects(true);
			}
			if(A_0.m_hidden || A_0.m_clippedFlags != Outside.None)
				return;
			if(A_5 && A_0.m_attributesThis.markerShape != MarkerShape.None) {
				A_0.SelectSeriesPointUIObject(A_0.m_currentSeries, A_0.m_lastPoint);
				A_0.DrawMarker(A_3, A_4, A_0.m_p3DMarker.z);
			}
			Point current = A_0.m_engine3D.Project(ref A_0.m_p3DMarker);
			A_0.PaintCurrentPointLabel(current, false);
		}

		/// <summary>(Internal) Displays this object in text format (for debugging aid).</summary>
		public override string ToString() {
			if (m_designName != null)
				return m_designName;
			return "Line";
		}

		bool m_bHasLast;
	}

	/// <summary>
	/// <para>Paints a Pareto chart.</para></summary>
	[Serializable()]
	public sealed class Pareto : IGalleryType {
		int m_tmpLastX;
		int m_tmpLastY;
		double m_dSum;

		/// <summary>(Internal) Resets this gallery type.</summary>
		void IGalleryType.Reset() { }
		/// <summary>Returns the number of series per point</summary>
		int IGalleryType.GetNumSeries(int A_0) {
			return 1;
		}

		/// <summary>(Internal) Queries the gallery object for its properties</summary>
		GalleryProp IGalleryType.GetProperties(int A_0) {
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
		object IGalleryType.GetAttr(int A_0,GalleryAttribute A_1,object A_2,PaintMarkBase A_3) {
			return null;
		}

		/// <summary>(Internal) Paints a new Point.</summary>
		void IGalleryType.Paint(int A_0, PaintMarkBase A_1, out int A_2, out int A_3)
		{
			int x = A_1.m_xyValue;
			int width;
			// This half of the gap between slot spacing and bar width centres the bar in its slot.
			width = (A_1.m_xyDist - A_1.m_xyWidth)/2;
			int xFixed = A_1.m_xyIndex + width;
			if(A_1.m_currentPoint == A_1.m_firstPoint) {
				m_dSum = 0;
			}
			if(A_1.m_bPaint) {
				Bar.DrawBar(A_1, xFixed, x, A_1.m_xyWidth, A_1.m_minYPix,
					A_1.m_p3DMarker.z, A_1.m_zWidth, Face.All, A_1.m_dMarkerValue);
				if(!A_1.IsFlag(AttributesFlags.Show3D)) {
					// In 2D the cumulative line is anchored at the bar's right edge. In 3D it
					// stays at the left edge.
					xFixed += A_1.m_xyWidth;
				}
				// The first point only sets the starting sum and position, and a zero total would
				// divide by zero, so no line is drawn for either case.
				if(!A_1.m_bDetecting && A_1.m_currentPoint != A_1.m_firstPoint && (A_1.m_dTotalSeries > 0)) {
					// Cumulative height maps linearly from the axis bottom to the top. Example:
					// total 200, sum 50, minY 400, maxY 100 gives 400 - 50*300/200 = 325.
					int nY0 = A_1.m_minYPix - (int)(m_dSum * (A_1.m_minYPix - A_1.m_maxYPix) / A_1.m_dTotalSeries);
					int y = A_1.m_minYPix - (int)((m_dSum + A_1.m_dMarkerValue) * (A_1.m_minYPix - A_1.m_maxYPix) / A_1.m_dTotalSeries);
					Line.DrawSegment(A_1, xFixed, y, m_tmpLastX, nY0,  A_1.m_currentPoint);
					Line.PaintPointMarkers(A_1, m_tmpLastX, nY0, xFixed, y, !A_1.IsFlag(AttributesFlags.Show3D));
				}
			}
			// The running sum grows even when nothing is painted, so later points stay correct
			// during detection.
			m_dSum += A_1.m_dMarkerValue;
			m_tmpLastX = xFixed;
			m_tmpLastY = A_1.m_currentPoint;
			// This moves the index by half a slot in the axis direction before the point position
			// is recomputed.
			A_1.m_xyIndex = A_1.m_xyIndex  + A_1.m_scaleInfo.m_xSign * A_1.m_xyDist/2;
			A_1.GetPointPos();
			A_2 = 0;
			A_3 = 1;
		}

		/// <summary>(Internal) Displays this object in text format (for debugging aid).</summary>
		public override string ToString() {
			return "Pareto";
		}
	}
}
