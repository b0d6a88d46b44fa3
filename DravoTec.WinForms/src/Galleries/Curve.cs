/*
 * Draws a chart series as a smooth curve or a filled curve area, using two passes over the points
 * driven by repeated calls to Paint. The first pass stores each visible point's pixel position in
 * m_points and records segments, split at hidden values and at pen or brush changes, as four-int
 * batches. At the last point, FinishPoints pads neighbor points on both sides and turns the
 * batches into an array; when the manual spline path is used, it also solves for second
 * derivatives. The second pass draws each batch as the painting reaches it, either through the
 * graphics object's curve calls or pixel by pixel through DrawSpline, and paints markers.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Galleries
{
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.1500.0", typeof(CodeDomSerializer))]
	public sealed class Curve : IGalleryType, IPersistable, IRequiresAmbient
	{
		/// <summary>
		/// Capability bits tested against the graphics object's Caps in Init: the first allows the
		/// native curve calls, and the second sends plain curves through a GraphicsPath instead of
		/// DrawCurve.
		/// </summary>
		private const GraphicsExCaps CapsNativeCurve = (GraphicsExCaps)1;
		private const GraphicsExCaps CapsCurvePath = (GraphicsExCaps)2;
		/// <summary>
		/// Face bits OR-ed into the last 3D area piece of an interval in DrawSpline; which one is
		/// used depends on the x direction and on detection.
		/// </summary>
		private const Face FaceEndEdge = (Face)0x40000;
		private const Face FaceStartEdge = (Face)0x80000;
		private const RepaintFlags UpdateRepaintFlags = RepaintFlags.NeedInflatePlotArea | RepaintFlags.Invalidate;

		private IAmbient m_Ambient;
		private double m_dValuePrev = 0;
		private int m_xPrev = 0;
		private int m_yPrev = 0;
		/// <summary>
		/// Next write index into m_points; it restarts at m_npoint so the slots below it stay free
		/// for padding neighbors.
		/// </summary>
		private int m_count = 0;
		/// <summary>
		/// False while points are being collected, true while batches are being drawn.
		/// </summary>
		private bool m_bDrawPass = false;
		private Point[] m_points = null;
		/// <summary>
		/// m_diagonal and m_alpha are scratch rows for the tridiagonal solve, and m_beta holds the
		/// resulting second derivatives used by CalcCurveY.
		/// </summary>
		private double[] m_diagonal = null;
		private double[] m_alpha = null;
		private double[] m_beta = null;
		/// <summary>
		/// Flat list of four ints per segment: last flag, series point where it starts, first
		/// m_points index, and end index (exclusive); FinishPoints copies it into m_batches.
		/// </summary>
		private ArrayList m_batchData = null;
		private int[] m_batches;
		/// <summary>
		/// Start index in m_points and series point of the segment still open during collection.
		/// </summary>
		private int m_segmentStart;
		private int m_segmentPoint;
		private int m_batchIndex = 0;
		private bool m_bUseNative;
		private bool m_bCurvePath;
		/// <summary>
		/// Number of neighbor points padded before the first and after the last collected point.
		/// </summary>
		private int m_npoint = 0;
		private int m_lastIndex;
		private float m_fTension = 0.5f;
		private bool m_bNativeCurve = true;
		private string m_designString = null;

		/// <internalonly/>
		public Curve()
		{
			m_npoint = 2;
			m_bNativeCurve = true;
			m_fTension = 0.5f;
		}

		void IPersistable.Serialize(bool saving, IPersistBase ps)
		{
			// Only Native and Tension are persisted; the last arguments equal the values set in
			// the constructor.
			ps.Serialize("Native", ref m_bNativeCurve, true);
			ps.Serialize("Tension", ref m_fTension, 0.5f);
		}

		void IRequiresAmbient.SetAmbient(IAmbient a)
		{
			m_Ambient = a;
		}

		void IGalleryType.Reset()
		{
			ResetState();
		}

		/// <summary>
		/// Rewinds collection to index m_npoint and drops all batches; it calls Clear on
		/// m_batchData, which Init creates.
		/// </summary>
		internal void ResetState()
		{
			m_count = m_npoint;
			m_bDrawPass = false;
			m_segmentStart = m_npoint;
			m_batchData.Clear();
			m_batches = null;
			m_batchIndex = 0;
		}

		int IGalleryType.GetNumSeries(int subGallery)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int subGallery)
		{
			// The Curve sub-gallery gets a pen and markers; the other sub-gallery is drawn as a
			// filled area and must cluster.
			if (subGallery == (int)Gallery.Curve)
				return GalleryProp.NeedPen | GalleryProp.Connected | GalleryProp.Marker | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoClip;
			else
				return GalleryProp.Connected | GalleryProp.MustCluster | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoClip;
		}

		object IGalleryType.GetAttr(int subGallery, GalleryAttribute attribute, object value, PaintMarkBase paint)
		{
			switch (attribute)
			{
				case GalleryAttribute.Highlight:
					// Highlighting reuses the Lines gallery's point attributes.
					return Chart.GetPointAttributes(Gallery.Lines, value);
				case GalleryAttribute.DesignString:
					// Kept only so ToString can return it.
					m_designString = value as String;
					return null;
				case GalleryAttribute.NumSeriesPaint:
					return null;
			}
			return null;
		}

		void IGalleryType.Paint(int subGalleryType, PaintMarkBase paintMark, out int seriesStep, out int pointStep)
		{
			seriesStep = 0;
			pointStep = 1;
			// On the first call, buffers are sized and state is cleared before any point is
			// stored.
			if (paintMark.m_bFirst)
			{
				Init(paintMark);
				ResetState();
				m_segmentPoint = paintMark.m_firstPoint;
			}
			int x = paintMark.m_p3DMarker.x;
			int y = paintMark.m_p3DMarker.y;
			if (m_bDrawPass)
			{
				// A batch is drawn when painting reaches the point after its starting series point
				// (field +1 of the four ints), so the curve is laid down before the markers that
				// follow it.
				if (m_batchIndex < m_batches.Length && m_batches[m_batchIndex + 1] == paintMark.m_currentPoint - paintMark.m_pointSign)
				{
					DrawBatches(paintMark, m_batchIndex, m_batchIndex + 4);
					m_batchIndex += 4;
				}
				bool bMarkers = !paintMark.IsFlag(AttributesFlags.Show3D) && (paintMark.m_attributesThis.gallery == Gallery.Curve);
				Line.PaintPointMarkers(paintMark, m_xPrev, m_yPrev, paintMark.m_p3DMarker.x, paintMark.m_p3DMarker.y, bMarkers);
				// Counts the same points as the collection pass, so m_count stays aligned with
				// m_points.
				if (paintMark.m_dValue != double.MaxValue)
					m_count++;
				if (paintMark.m_currentPoint == paintMark.m_lastPoint)
					ResetState();
			}
			else
			{
				// Points holding double.MaxValue are never stored in m_points.
				if (paintMark.m_dValue == double.MaxValue)
					return;
				bool bAddPoint = true;
				if (paintMark.m_hiddenCount != 0)
				{
					bool bNewSegment;
					// A hidden point closes the open segment and is not stored; otherwise the
					// segment restarts at the current point.
					if (paintMark.m_hidden)
					{
						bNewSegment = AddBatch(paintMark, true);
						bAddPoint = false;
					}
					else
						bNewSegment = true;
					if (bNewSegment)
					{
						m_segmentPoint = paintMark.m_currentPoint;
						m_segmentStart = m_count;
					}
				}
				// A pen or brush change after the first stored point closes the current batch so
				// each style is drawn separately.
				if (((paintMark.m_flags & (PaintMarkFlags.NewBrush | PaintMarkFlags.NewPen)) != 0) && (m_count != m_npoint) && bAddPoint && AddBatch(paintMark, false))
				{
					// The new segment begins at the previous point, so adjacent batches share a
					// point. For example, with points stored at 2..5 and m_count 6, the batch
					// records start 2 and end 6, and the next segment starts at 5.
					m_segmentPoint = paintMark.m_currentPoint - paintMark.m_pointSign;
					m_segmentStart = m_count - 1;
				}
				if (bAddPoint)
				{
					m_points[m_count].X = x;
					// The Y coordinate is already a pixel value; X comes from the marker position.
					m_points[m_count].Y = paintMark.m_xyValue;
					m_lastIndex = m_count;
					m_count++;
				}
				paintMark.m_nValues++;
				if (paintMark.m_currentPoint == paintMark.m_lastPoint)
				{
					// Closes the final segment, pads neighbors and builds m_batches, then rewinds
					// the current point and index so the drawing pass can run over the points from
					// the first one.
					AddBatch(paintMark, true);
					m_bDrawPass = true;
					m_count = m_npoint;
					paintMark.m_currentPoint = paintMark.m_firstPoint - paintMark.m_pointSign;
					paintMark.m_bHitMarker = false;
					m_segmentPoint = paintMark.m_firstPoint;
					FinishPoints(paintMark);
				}
				// The collection pass returns before updating the previous position; only the
				// drawing pass tracks it for markers.
				m_batchIndex = 0;
				return;
			}
			m_xPrev = x;
			m_yPrev = y;
			m_dValuePrev = paintMark.m_dValue;
		}

		#region drawing

		private void Init(PaintMarkBase paintMark)
		{
			int pointsCount = paintMark.m_scaleInfo.m_nNumMark;
			// 3D output always uses the manual spline; 2D uses native curves only if the graphics
			// object supports them and Native is set.
			if (paintMark.IsFlag(AttributesFlags.Show3D))
				m_bUseNative = false;
			else
			{
				GraphicsExCaps caps = paintMark.m_gx.Caps;
				m_bUseNative = (caps & CapsNativeCurve) != 0;
				m_bCurvePath = (caps & CapsCurvePath) != 0;
			}
			if (!m_bNativeCurve)
				m_bUseNative = false;
			if (m_batchData == null)
				m_batchData = new ArrayList();
			// The point count plus m_npoint slots on each side, leaving room for the padding.
			// Arrays are reallocated only when this size changes.
			pointsCount += m_npoint * 2;
			if ((m_points == null) || (m_points.Length != pointsCount))
			{
				m_points = new Point[pointsCount];
				m_diagonal = new double[pointsCount];
				m_alpha = new double[pointsCount];
				m_beta = new double[pointsCount];
			}
		}

		private bool DrawSegment(PaintMarkBase paintMark, int nPointStart, int nCount, int nPoint)
		{
			int nMaxPointEnd = m_points.Length;
			if (nPointStart >= nMaxPointEnd)
				return true;
			// Caps the interval count so nPointStart + nPointsToDraw stays inside m_points.
			int nPointsToDraw = Math.Min(nMaxPointEnd - nPointStart - 1, nCount);
			// During hit detection, when it is needed, each interval is drawn and tested on its
			// own so a hit can be located; the point after the hit interval becomes the current
			// point.
			if (paintMark.m_bDetecting && (((paintMark.m_flags & PaintMarkFlags.UseXData) != 0) || !m_bUseNative) && (nPointsToDraw > 1))
			{
				for (int i = 0; i < nPointsToDraw; i++)
				{
					int nNext = nPoint + paintMark.m_pointSign;
					if (!DrawSegment(paintMark, nPointStart, 1, nPoint))
					{
						paintMark.m_currentPoint = nNext;
						return false;
					}
					nPointStart++;
					nPoint = nNext;
				}
				return true;
			}

			if (m_bUseNative)
			{
				try
				{
					if (paintMark.m_attributesThis.gallery == Gallery.CurveArea)
					{
						// The area outline is the curve followed by a closing polyline: down from
						// the last point to the zero line, across to the first x, and back up to
						// the first point.
						Point[] baseline = new Point[4];
						GraphicsPath path = new GraphicsPath();
						if ((nPointsToDraw <= 1) && (nPointsToDraw >= m_points.Length))
							path.AddLine(m_points[nPointStart], m_points[nPointStart + nPointsToDraw]);
						else
							path.AddCurve(m_points, nPointStart, nPointsToDraw, m_fTension);
						baseline[0] = m_points[nPointStart + nPointsToDraw];
						baseline[1] = new Point(m_points[nPointStart + nPointsToDraw].X, paintMark.m_xyZero);
						baseline[2] = new Point(m_points[nPointStart].X, paintMark.m_xyZero);
						baseline[3] = m_points[nPointStart];
						path.AddLines(baseline);
						paintMark.m_gx.FillPath(paintMark.m_brushFill, path);
						paintMark.m_gx.DrawPath(paintMark.m_penBorder, path);
						path.Dispose();
						if (paintMark.IsFlag(AttributesFlags.InternalBorder))
						{
							// An internal border adds a vertical line from each stored point down
							// to the zero line.
							for (int i = nPointStart; i < nPointStart + nPointsToDraw; i++)
								paintMark.m_gx.DrawLine(paintMark.m_penBorder, m_points[i].X, m_points[i].Y, m_points[i].X, paintMark.m_xyZero);
						}
					}
					else if (m_bCurvePath)
					{
						GraphicsPath path = new GraphicsPath();
						path.AddCurve(m_points, nPointStart, nPointsToDraw, m_fTension);
						paintMark.m_gx.DrawPath(paintMark.m_penBorder, path);
						path.Dispose();
					}
					else
						paintMark.m_gx.DrawCurve(paintMark.m_penBorder, m_points, nPointStart, nPointsToDraw, m_fTension);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			else
			{
				// Manual path: one DrawSpline call per interval, each given the interval's two
				// endpoints and its left index into m_points.
				for (int i = 0; i < nPointsToDraw; i++)
				{
					DrawSpline(paintMark, nPointStart, i, nPointsToDraw, m_points[nPointStart].X, m_points[nPointStart].Y, m_points[nPointStart + 1].X, m_points[nPointStart + 1].Y);
					nPointStart++;
				}
			}

			if (paintMark.m_bDetecting && paintMark.DetectCheck())
			{
				// On a hit, the current point is set to the start or end of the segment, depending
				// on the point direction.
				int nPointLast = nPoint + nCount * paintMark.m_pointSign;
				if (paintMark.m_pointSign > 0)
					paintMark.m_currentPoint = nPoint;
				else
					paintMark.m_currentPoint = nPointLast;
				if (((paintMark.m_flags & PaintMarkFlags.UseXData) == 0) && (nPointsToDraw != 1))
				{
					// Without X data, the hit x pixel is converted back to a point index and
					// clamped to the segment's range of points.
					paintMark.m_currentPoint = (int)paintMark.m_axisX.PixelToValue(paintMark.m_xDetect) - 1;
					if (nPoint > nPointLast)
						DrawingHelpers.SwapInts(ref nPoint, ref nPointLast);
					paintMark.m_currentPoint = Math.Max(paintMark.m_currentPoint, nPoint);
					paintMark.m_currentPoint = Math.Min(paintMark.m_currentPoint, nPointLast);
				}
				// Returning false tells DrawBatches to stop drawing further batches.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Walks from nPoint through the series data in nDirection (scaled by the point sign),
		/// skips hidden values, and writes up to m_npoint neighbor pixel positions beside nIndex.
		/// Returns how many were written, which is fewer at the data's ends.
		/// </summary>
		private int FillExtraPoints(PaintMarkBase paintMark, int nPoint, int nIndex, int nDirection)
		{
			int nAdded = 0;
			double dValue = 0;
			while (nAdded < m_npoint)
			{
				nPoint += nDirection * paintMark.m_pointSign;
				if ((nPoint < 0) || (nPoint >= paintMark.m_scaleInfo.m_pointCount))
					break;
				dValue = paintMark.m_scaleInfo.m_data.Y[paintMark.m_currentSeries, nPoint];
				if (DataValues.IsHiddenValue(dValue))
					continue;
				nIndex += nDirection;
				m_points[nIndex].Y = paintMark.m_axisY.ValueToPixel(paintMark.m_scaleInfo, dValue);
				m_points[nIndex].X = paintMark.GetMarkerPos(paintMark.m_currentSeries, nPoint, out dValue);
				nAdded++;
			}
			return nAdded;
		}

		private bool AddBatch(PaintMarkBase paintMark, bool bLast)
		{
			// Segments with fewer than two stored points are not recorded, and false means the
			// caller keeps the open segment.
			if (Math.Abs(m_count - m_segmentStart) <= 1)
				return false;
			if (m_segmentStart != m_count)
			{
				int nFlag = bLast ? 1 : 0;
				m_batchData.Add(nFlag);
				m_batchData.Add(m_segmentPoint);
				m_batchData.Add(m_segmentStart);
				m_batchData.Add(m_count);
			}
			return true;
		}

		private void FinishPoints(PaintMarkBase paintMark)
		{
			int nStart = m_npoint;
			int nAddedStart = FillExtraPoints(paintMark, paintMark.m_firstPoint, m_npoint, -1);
			// Unfilled low slots copy the outermost written point. For example, with one neighbor
			// found, slot 1 is written and copied into slot 0; with none, the first real point at
			// slot 2 fills slots 1 and 0.
			int i = nStart - nAddedStart;
			Point p = m_points[i];
			for (i--; i >= 0; i--)
				m_points[i] = p;
			int nAddedEnd = FillExtraPoints(paintMark, paintMark.m_lastPoint, m_lastIndex, 1);
			i = m_lastIndex + nAddedEnd;
			if (i < m_points.Length)
			{
				p = m_points[i];
				for (i++; i < m_points.Length; i++)
					m_points[i] = p;
			}
			if (!m_bUseNative)
				ComputeSecondDerivatives(paintMark, nStart - nAddedStart, m_lastIndex + nAddedEnd);
			m_batches = (int[])m_batchData.ToArray(typeof(int));
		}

		private void DrawBatches(PaintMarkBase paintMark, int nFrom, int nTo)
		{
			if (paintMark.m_regionClip != null)
				paintMark.m_gx.Clip = paintMark.m_regionClip;
			nTo = Math.Min(m_batches.Length, nTo);
			int i = nFrom;
			while (i < nTo)
			{
				// Skips the batch's last flag, which this loop does not read.
				i++;
				int nPoint = m_batches[i++];
				int nPointStart = m_batches[i++];
				int nPointEnd = m_batches[i++];
				// nCount counts intervals, not points. For example, start 2 and end 7 hold five
				// points and four intervals.
				int nCount = Math.Abs(nPointEnd - nPointStart) - 1;
				if ((nCount >= 1) && !DrawSegment(paintMark, nPointStart, nCount, nPoint))
					break;
			}
			if (paintMark.m_regionClip != null)
				paintMark.m_gx.Clip = paintMark.m_regionFull;
		}

		private double CalcDistance(int i)
		{
			return m_points[i + 1].X - m_points[i].X;
		}

		/// <summary>
		/// Solves the tridiagonal system of a natural cubic spline for the second derivative at
		/// each point. Zero widths become 1 so that no division by zero happens.
		/// </summary>
		private void ComputeSecondDerivatives(PaintMarkBase paintMark, int nStart, int nEnd)
		{
			int i;
			for (i = nStart + 1; i < nEnd; i++)
			{
				m_diagonal[i] = 2 * (m_points[i + 1].X - m_points[i - 1].X);
				if (m_diagonal[i] == 0d)
					m_diagonal[i] = 1d;
			}
			for (i = nStart + 1; i < nEnd; i++)
			{
				double dNext = CalcDistance(i);
				if (dNext == 0d)
					dNext = 1d;
				double dPrev = CalcDistance(i - 1);
				if (dPrev == 0d)
					dPrev = 1d;
				m_alpha[i] = 6d * ((m_points[i + 1].Y - m_points[i].Y) / dNext - (m_points[i].Y - m_points[i - 1].Y) / dPrev);
			}
			// Natural-spline ends have zero second derivative.
			m_beta[nStart] = 0d;
			m_beta[nEnd] = 0d;
			// Forward elimination folds each row into the next; the loop below back-substitutes to
			// get m_beta.
			for (i = nStart + 1; i < nEnd - 1; i++)
			{
				m_alpha[i + 1] -= m_alpha[i] * CalcDistance(i) / m_diagonal[i];
				m_diagonal[i + 1] -= CalcDistance(i) * CalcDistance(i) / m_diagonal[i];
			}
			for (i = nEnd - 1; i > nStart; i--)
				m_beta[i] = (m_alpha[i] - CalcDistance(i) * m_beta[i + 1]) / m_diagonal[i];
		}

		private void DrawSpline(PaintMarkBase paintMark, int nSegment, int nPiece, int nPieces, int x1, int y1, int x2, int y2)
		{
			int yPix = 0;
			int xSign = paintMark.m_scaleInfo.m_xSign;
			// Multiplying by xSign makes the tests work for reversed axes; intervals that lie
			// wholly left or wholly right of the plot are skipped.
			if ((x1 * xSign < paintMark.m_minXPix * xSign) && (x2 * xSign < paintMark.m_minXPix * xSign))
				return;
			if ((x1 * xSign > paintMark.m_maxXPix * xSign) && (x2 * xSign > paintMark.m_maxXPix * xSign))
				return;
			int zFront, zBack;
			zFront = zBack = paintMark.m_p3DMarker.z;
			Point3D visiblePoint;
			// The front and back depths swap according to whether a point behind the chart is
			// visible.
			if (paintMark.m_engine3D.IsVisible(0, 0, -100, out visiblePoint))
				zBack += paintMark.m_zWidth;
			else
				zFront += paintMark.m_zWidth;
			IGraphicsEx gx = paintMark.m_gx;
			bool bArea = paintMark.m_attributesThis.gallery == Gallery.CurveArea;

			if (paintMark.IsFlag(AttributesFlags.Show3D))
			{
				IEngine3D engine = paintMark.m_engine3D;
				int nEdgeX = paintMark.m_bDetecting ? x1 : x2;
				Face edgeFace;
				if (x1 <= x2)
					edgeFace = paintMark.m_bDetecting ? FaceStartEdge : FaceEndEdge;
				else
				{
					DrawingHelpers.SwapInts(ref x1, ref x2);
					DrawingHelpers.SwapInts(ref y1, ref y2);
					edgeFace = paintMark.m_bDetecting ? FaceEndEdge : FaceStartEdge;
				}
				if (nPiece != nPieces - 1)
					edgeFace = 0;
				Face faces;
				if (bArea)
					faces = Face.Front | Face.Back | Face.Top | Face.Bottom | Face.NoSideBorders;
				else
				{
					faces = Face.Top | Face.Bottom | Face.NoSideBorders;
					edgeFace = 0;
				}
				Point3D p = new Point3D();
				Point3D pNext = new Point3D();
				p.z = zFront;
				pNext.z = zBack;
				yPix = y1;
				bool bOutside = false;
				int x = x1;
				while (x < x2)
				{
					p.x = x;
					p.y = yPix;
					// In 3D the curve is built from trapezoids 6 pixels wide, evaluated at each
					// step's right edge.
					x += 6;
					x = Math.Min(x, x2);
					pNext.x = x;
					yPix = CalcCurveY(x, nSegment, paintMark);
					if (bArea)
					{
						// m_minYPix is the lower pixel bound and m_maxYPix the upper one, so these
						// lines clamp into the plot.
						yPix = Math.Min(yPix, paintMark.m_minYPix);
						yPix = Math.Max(yPix, paintMark.m_maxYPix);
						p.y = Math.Min(p.y, paintMark.m_minYPix);
						p.y = Math.Max(p.y, paintMark.m_maxYPix);
						pNext.y = paintMark.m_xyZero;
						Face pieceFaces = faces;
						if ((p.x == nEdgeX) || (pNext.x == nEdgeX))
							pieceFaces |= edgeFace;
						engine.Trapezoid(gx, p, pNext, paintMark.m_brushFill, paintMark.m_penBorder, (paintMark.m_clippedFlags != Outside.None) ? paintMark.m_brushClipped : null, pieceFaces, Flag3D.None, 0, yPix - p.y);
					}
					else
					{
						pNext.y = yPix;
						if (bOutside || (yPix > paintMark.m_minYPix) || (yPix < paintMark.m_maxYPix))
						{
							if (yPix == p.y)
								continue;
							paintMark.m_clippedFlags = Outside.Up;
							// Linear interpolation finds where this piece crosses the lower bound;
							// if that falls outside the piece, the upper bound is tried, and a
							// piece crossing neither is skipped as outside.
							int nCrossX = (int)((double)((paintMark.m_minYPix - p.y) * (x - p.x)) / (yPix - p.y) + p.x);
							int nCrossY;
							if ((nCrossX >= p.x) && (nCrossX <= x))
								nCrossY = paintMark.m_minYPix;
							else
							{
								nCrossX = (int)((double)((paintMark.m_maxYPix - p.y) * (x - p.x)) / (yPix - p.y) + p.x);
								if ((nCrossX < p.x) || (nCrossX > x))
								{
									bOutside = true;
									continue;
								}
								nCrossY = paintMark.m_maxYPix;
							}
							if (!bOutside)
							{
								pNext.x = nCrossX;
								pNext.y = nCrossY;
							}
							else
							{
								p.x = nCrossX;
								p.y = nCrossY;
							}
							bOutside = (yPix > paintMark.m_minYPix) || (yPix < paintMark.m_maxYPix);
						}
						engine.Trapezoid(gx, p, pNext, paintMark.m_brushFill, paintMark.m_penBorder, null, faces, Flag3D.None, p.y - pNext.y, pNext.y - p.y);
					}
				}
				// Area: a border is drawn at the start x, up from the zero line and back in depth.
				if (bArea && (paintMark.IsFlag(AttributesFlags.InternalBorder) || (nSegment == 2)))
				{
					engine.MoveTo3D(gx, x1, paintMark.m_xyZero, zFront);
					engine.LineTo3D(gx, paintMark.m_penBorder, x1, y1, zFront);
					engine.LineTo3D(gx, paintMark.m_penBorder, x1, y1, zBack);
				}
				return;
			}

			if (x1 > x2)
			{
				DrawingHelpers.SwapInts(ref x1, ref x2);
				DrawingHelpers.SwapInts(ref y1, ref y2);
			}
			x1 = Math.Max(paintMark.m_minXPix, x1);
			x2 = Math.Min(paintMark.m_maxXPix, x2);
			bool bPrevClipped = true, bClipped = true;
			int xLast = 0, yLast = 0;
			SmoothFlags smooth = gx.Smooth;
			// Smoothing is turned off while the curve is drawn one pixel column at a time, and
			// restored afterwards.
			gx.Smooth = SmoothFlags.None;
			int xPix;
			for (xPix = x1; xPix <= x2; xPix++)
			{
				if (xPix == x1)
					yPix = y1;
				else if (xPix == x2)
					yPix = y2;
				else
					yPix = CalcCurveY(xPix, nSegment, paintMark);
				if ((yPix > paintMark.m_minYPix) || (yPix < paintMark.m_maxYPix))
				{
					yPix = Math.Min(yPix, paintMark.m_minYPix);
					yPix = Math.Max(yPix, paintMark.m_maxYPix);
					bClipped = true;
					paintMark.m_clippedFlags = Outside.Up;
				}
				else
					bClipped = false;
				if (xPix == x1)
				{
					xLast = xPix;
					yLast = yPix;
				}
				// A line is drawn unless both this column and the previous one are clipped, so
				// runs along the plot border are not stroked.
				if (!bPrevClipped || !bClipped)
				{
					gx.DrawLine(paintMark.m_penBorder, xLast, yLast, xPix, yPix);
					xLast = xPix;
					yLast = yPix;
				}
				if (bArea)
					gx.FillRectangle(paintMark.m_brushFill, xPix, yPix, 1, paintMark.m_xyZero - yPix);
				bPrevClipped = bClipped;
			}
			gx.Smooth = smooth;
			if (bArea)
			{
				gx.DrawLine(paintMark.m_penBorder, x1, paintMark.m_xyZero, x2, paintMark.m_xyZero);
				if (paintMark.m_currentPoint == paintMark.m_firstPoint + 1)
					gx.DrawLine(paintMark.m_penBorder, x1, paintMark.m_xyZero, x1, y1);
				if ((paintMark.m_currentPoint == paintMark.m_lastPoint) || paintMark.IsFlag(AttributesFlags.InternalBorder))
					gx.DrawLine(paintMark.m_penBorder, xPix - 1, paintMark.m_xyZero, xPix - 1, yPix);
			}
		}
#endregion

#region smoothpeaks drawing

		/// <summary>
		/// Zero at 0 and 1, so the spline passes through both points; at 0.5 it gives 0.125 - 0.5 =
		/// -0.375.
		/// </summary>
		internal static double CurvePow(double dzDist)
		{
			return dzDist * dzDist * dzDist - dzDist;
		}

		/// <summary>
		/// Linear interpolation between the interval's two points plus the cubic spline correction
		/// h²((dz³-dz)M₁+((1-dz)³-(1-dz))M₀)/6. At dz = 0.5 the correction is -h²(M₀+M₁)/16.
		/// </summary>
		private int CalcCurveY(int x, int nValueIndex, PaintMarkBase paintMark)
		{
			double dRange = CalcDistance(nValueIndex);
			if (dRange == 0d)
				dRange = 1d;
			double dz = (x - m_points[nValueIndex].X) / dRange;
			double dValue = dz * m_points[nValueIndex + 1].Y + (1d - dz) * m_points[nValueIndex].Y;
			double dIncrease = CalcDistance(nValueIndex) * CalcDistance(nValueIndex) * (CurvePow(dz) * m_beta[nValueIndex + 1] + CurvePow(1d - dz) * m_beta[nValueIndex]) / 6d;
			return (int)(dValue + dIncrease);
		}

		/// <summary>
		/// Requests a repaint, with plot-area inflation, only when an ambient is set.
		/// </summary>
		private void OnUpdate()
		{
			if (m_Ambient != null)
				m_Ambient.Repaint(UpdateRepaintFlags);
		}
#endregion

		/// <undocumented />
		public override string ToString()
		{
			if (m_designString != null)
			{
				return m_designString;
			}
			return String.Format("Curve");
		}

		/// <summary>
		/// Draw a native curve.
		/// </summary>
		/// <seealso cref="Tension"/>
		/// <internalonly/>
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[EldevexDescription("Curve.Native")]
		public bool Native
		{
			get
			{
				return m_bNativeCurve;
			}
			set
			{
				// Each property change triggers OnUpdate so the chart redraws.
				m_bNativeCurve = value;
				OnUpdate();
			}
		}

		/// <summary>
		/// Tension of a native curve.
		/// </summary>
		/// <seealso cref="Native"/>
		/// <internalonly/>
		[NotifyParentProperty(true)]
		[DefaultValue(0.5f)]
		[EldevexDescription("Curve.Tension")]
		public float Tension
		{
			get
			{
				return m_fTension;
			}
			set
			{
				m_fTension = value;
				OnUpdate();
			}
		}
	}
}
