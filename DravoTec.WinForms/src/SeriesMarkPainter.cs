/*
 * Walks a chart's data series by series and point by point, painting each point through its
 * gallery type and raising the pre-paint and post-paint marker events. PaintMarkers clips drawing
 * to the plot area, then repeats BeginLoop, CreateGDIObjects, PaintPoints and EndLoop until the
 * m_nValues countdown reaches zero. EndLoop picks the next series and point. PaintPoints clips the
 * segment from the previous point against the plot rectangle and may paint extra clipped pieces
 * first. ComputeStackLayout, called from EndLoop, resets the stack totals and moves the cluster or
 * side slot when a new stack starts.
 */
namespace DravoTec.WinForms
{
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		/// <summary>
		/// Moves on to the next series and point once the current one was painted
		/// </summary>
		public override void EndLoop(int nZero, int nLevel)
		{
			m_previousSeries = m_currentSeries;
			m_previousPoint = m_currentPoint;

			// With nZero set, the series moves fastest and the point advances only after wrapping
			// past the last series; the cluster at entry is kept so the search can stop when it
			// comes round again.
			if (nZero != 0) {
				bool bWrapped = false;
				int nCluster = m_nCluster;
				bool bDone;
				do {
					int nLastSeries = m_currentSeries;
					bool bAdvanced = false;
					if (m_currentSeries != m_lastSeries) {
						bAdvanced = true;
						m_currentSeries += m_seriesSign;
					}
					else {
						// After wrapping, cluster and side restart at the end that matches the
						// walk direction: 0 for a positive m_seriesSign, otherwise m_nDepth - 1 or
						// m_nSideBySide - 1.
						m_currentSeries = m_firstSeries;
						if (m_currentPoint != m_lastPoint) {
							bWrapped = true;
							ComputeStackLayout(nLastSeries);
							m_nCluster = m_seriesSign > 0 ? 0 : m_nDepth - 1;
							m_nSide = m_seriesSign > 0 ? 0 : m_nSideBySide - 1;
							m_currentPoint += m_pointSign;
							m_nThisCluster = GetReqSeries(m_currentSeries);
						}
					}

					SeriesAttributes sa = dataSeries.GetSeriesAttributes(m_currentSeries);
					bool bThisVisible = sa.Visible;
					Gallery gal = sa.Gallery;

					// Hidden series are passed over only when visibility differs across series or
					// pane offsets exist; otherwise they end the search like any other series.
					if (!bThisVisible && (IsMulti(MultiFlag.Visible) || paneOffsets != null)) {
						bDone = false;
					}
					else {
						if (bAdvanced)
							ComputeStackLayout(nLastSeries);

						// With mixed galleries, series of another gallery are passed over, and a
						// series of the same gallery ends the search only when the cluster equals
						// its value at entry.
						if (!IsMulti(MultiFlag.Gallery))
							bDone = true;
						else if (m_attributesThis.gallery != gal)
							bDone = false;
						else
							bDone = nCluster == m_nCluster;

						// Reaching the last point without a wrap returns the point to the first
						// one and ends the search, so the loop cannot run on.
						if (!bDone && !bWrapped && m_currentPoint == m_lastPoint) {
							m_currentPoint = m_firstPoint;
							bDone = true;
						}
					}
				} while (!bDone);
			}

			// With nLevel set, the point moves fastest; at the last point the walk goes to the
			// first point of the next series and skips hidden series under the same rule, never
			// going past m_lastSeries.
			if (nLevel != 0) {
				if (m_currentPoint != m_lastPoint)
					m_currentPoint += m_pointSign;
				else if (m_currentSeries != m_lastSeries) {
					m_currentPoint = m_firstPoint;
					int nLastSeries = m_currentSeries;
					bool bSeriesVisible;
					do {
						m_currentSeries += m_seriesSign;
						bSeriesVisible = m_chart.IsSeriesVisible(m_currentSeries);
					} while (m_currentSeries != m_lastSeries &&
						(IsMulti(MultiFlag.Visible) || paneOffsets != null) &&
						!bSeriesVisible);
					ComputeStackLayout(nLastSeries);
				}
			}

			// This countdown is what ends the loop in PaintMarkers; the marker shape is restored
			// because painting a point may change it.
			m_nValues--;
			m_attributesThis.markerShape = m_nOriginalMarkerShape;
			m_gx.CurrentObject = null;
		}

		private void ComputeStackLayout(int nPrevSeries)
		{
			// m_nThisCluster counts the series left in the current group, so the layout moves only
			// after the group's last series.
			if (--m_nThisCluster != 0)
				return;

			SeriesAttributes saPrev = dataSeries.GetSeriesAttributes(nPrevSeries);
			Gallery galleryPrev = saPrev.Gallery;
			GalleryProp typePropPrev = saPrev.TypeProp;
			SeriesAttributes saThis = dataSeries.GetSeriesAttributes(m_currentSeries);
			Gallery galleryThis = saThis.Gallery;
			GalleryProp typePropThis = saThis.TypeProp;

			bool bNewStack;
			// With mixed stacking, a new stack starts unless both neighbours can stack and share a
			// gallery; which series' own Stacked setting is checked depends on the walk direction.
			if (m_scaleInfo.m_multiStacked) {
				bool bThisStacked = saThis.Stacked && (typePropThis & GalleryProp.Stacked) != 0;
				if (m_seriesSign < 0) {
					bool bPrevStacked = saPrev.Stacked && (typePropPrev & GalleryProp.Stacked) != 0;
					bNewStack = !(bPrevStacked && (typePropThis & GalleryProp.Stacked) != 0) || galleryPrev != galleryThis;
				}
				else
					bNewStack = !(bThisStacked && (typePropPrev & GalleryProp.Stacked) != 0) || galleryPrev != galleryThis;
			}
			else
				bNewStack = m_attributesThis.stacked == Stacked.No;

			if (bNewStack) {
				m_dAcumMax = 0.0;
				m_dAcumMin = 0.0;
			}

			m_nThisCluster = saThis.RequiredSeries;
			if (!bNewStack)
				return;

			// The index wraps within its range: with m_nDepth 3 and a positive sign, 2 goes to 3
			// and then to 0; with a negative sign, 0 goes to -1 and then to 2.
			if (IsFlag(AttributesFlags.Cluster)) {
				m_nCluster += m_seriesSign;
				if ((m_seriesSign > 0 && m_nCluster >= m_nDepth) || (m_seriesSign < 0 && m_nCluster < 0))
					m_nCluster = m_seriesSign > 0 ? 0 : m_nDepth - 1;
				return;
			}

			// With mixed galleries, a new stack takes a side slot only when the previous series'
			// gallery is side-by-side.
			if (IsMulti(MultiFlag.Gallery) && (typePropPrev & GalleryProp.SideBySide) == 0)
				return;

			m_nSide += m_seriesSign;
			if ((m_seriesSign > 0 && m_nSide >= m_nSideBySide) || (m_seriesSign < 0 && m_nSide < 0))
				m_nSide = m_seriesSign > 0 ? 0 : m_nSideBySide - 1;
		}

		/// <summary>
		/// Builds the clipping region for the plot area, extended by the 3D depth
		/// </summary>
		private void SetClipRegion(Rectangle rectArea)
		{
			// Rectangle is a struct, so the caller's value is unchanged; Y 10, Height 100 and a
			// depth of 8 give Y 2 and Height 108, which raises the top by 8, keeps the bottom at
			// 110 and widens the right edge by 8.
			rectArea.Width+=m_scaleInfo.m_zDesp;
			rectArea.Height+=m_scaleInfo.m_zDesp;
			rectArea.Y-=m_scaleInfo.m_zDesp;
			if (m_regionClip!=null) {
				m_regionClip.Dispose();
			}

			m_regionClip = new Region(rectArea);
		}

		public void PaintMarkers()
		{
			int nSeries, nPoint;
			m_bDetecting = false;
			m_regionFull = m_gx.Clip;
			SetClipRegion(new Rectangle(m_rcChart.X,m_rcChart.Y,m_rcChart.Width,m_rcChart.Height));

			bool bFullSpeed = m_modeHighlight == Internal.Highlight.HighlightModes.None;
			// The four calls must stay in this order, and each pass handles one value.
			while (m_nValues != 0) {
				BeginLoop();
				CreateGDIObjects(bFullSpeed);
				PaintPoints(out nSeries, out nPoint);
				EndLoop(nSeries, nPoint);
			}
			if (pointLabelPainter!=null) {
				pointLabelPainter.Draw(m_gx, m_bConnected);
			}
			m_gx.Clip = m_regionFull;
			if (m_regionFull != null)
				m_regionFull.Dispose();
			m_regionClip.Dispose();
			m_regionClip = null;
			m_regionFull = null;
			m_gx.CurrentObject = null;
		}

		/// <summary>
		/// Paints a data point
		/// </summary>
		public void PaintPoints(out int nSeries, out int nPoint)
		{
			Outside o = Outside.None;
			int nClipPoints = 0;
			Point[] p = new Point[3];
			int nTempSeries, nTempPoint;

			SelectSeriesPointUIObject(m_currentSeries, m_currentPoint);

			if (!m_hidden) {
				// When ReplacePercentage is set, a value past a Y limit by less than 0.0001 is not
				// flagged as outside.
				double tolerance = (m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0 ? 0.0001 : 0.0;

				// check if the point is out of the Y range
				if (m_dValue + tolerance < m_minY)
					o = o | (m_axisY.PixelsPerUnit < 0 ? Outside.Down : Outside.Up);
				if (m_dValue > m_maxY + tolerance)
					o = o | (m_axisY.PixelsPerUnit < 0 ? Outside.Up : Outside.Down);

				// check if the point is out of the X range
				if (m_scaleInfo.m_bUseXData) {
					double testVal = m_scaleInfo.m_data.X[m_currentSeries, m_currentPoint];
					if (testVal < m_minX)
						o = o | (m_axisX.PixelsPerUnit < 0 ? Outside.Right : Outside.Left);
					if (testVal > m_maxX)
						o = o | (m_axisX.PixelsPerUnit < 0 ? Outside.Left : Outside.Right);
				}

				if ((m_dwTypeProp & GalleryProp.NoClip) == 0) {
					RECT clip = new RECT(m_minXPix, m_minYPix, m_maxXPix, m_maxYPix);
					RECT clipLine = new RECT(m_xyLastIndex, m_xyLastValue, m_xyIndex, m_xyValue);
					// A segment is joined to the previous point only for connected galleries that
					// are unstacked and not straight-clipped, and only when the previous point was
					// shown.
					bool bConnectLast = m_bConnected && m_currentPoint != m_firstPoint && m_attributesThis.stacked == Stacked.No
						&& !m_scaleInfo.m_multiStacked
						&& (m_dwTypeProp & GalleryProp.ClipStraight) == 0
						&& !m_hiddenLast;
					ClipSegmentToRect(ref clip, ref clipLine, m_scaleInfo.m_xSign, m_scaleInfo.m_ySign, bConnectLast, m_scaleInfo.m_bUseXData, o, m_clippedFlags, ref p, ref nClipPoints);
				}
			}

			// The unclipped pixel position is saved here and put back at the end, so the next
			// segment starts from the real position.
			m_xyLastValue = m_xyValue;
			m_xyLastIndex = m_xyIndex;
			m_clippedFlagsLast = m_clippedFlags;
			// Connected galleries draw a point's marker while painting the next point, so the
			// previous point's PrePaintMarker answer is kept for them.
			m_markerHandledLast = m_markerHandled;
			m_markerHandled = false;
			int savedFirstPoint = m_firstPoint;

			// Two or more clip points mean the segment left the plot and came back. The extra
			// pieces are painted first, with m_dValue set to double.MaxValue and m_lastPoint moved
			// one step outward, so no piece is taken as the series end.
			if (nClipPoints > 1) {
				double oldY = m_dValue;
				m_dValue = double.MaxValue;
				int tmpLastPoint = m_lastPoint;
				m_lastPoint += m_lastPoint > m_firstPoint ? 1 : -1;
				bool bPaint = m_bPaint;
				m_bPaint = m_bPaint && (m_clippedFlags & Outside.Horizontal) == 0;
				m_xyIndex = p[0].X;
				m_xyValue = p[0].Y;
				GetPointPos();
				PaintGallery(out nTempSeries, out nTempPoint);

				// Moves the first point one step outward so the second piece is not taken as the
				// start of the series. The saved first point is restored after the real point is
				// painted.
				m_firstPoint += m_lastPoint > m_firstPoint ? -1 : 1;
				m_bPaint = bPaint;
				m_clippedFlagsLast = Outside.Up;
				m_hiddenLast = m_hidden;
				if (nClipPoints > 2) {
					m_clippedFlags = Outside.None;
					m_xyIndex = p[1].X;
					m_xyValue = p[1].Y;
					GetPointPos();
					PaintGallery(out nTempSeries, out nTempPoint);
				}
				m_dValue = oldY;
				m_lastPoint = tmpLastPoint;
			}

			// The real point is drawn at the last clip point; a point outside the plot with no
			// clipped piece is not painted.
			if (nClipPoints != 0) {
				m_xyIndex = p[nClipPoints - 1].X;
				m_xyValue = p[nClipPoints - 1].Y;
			}
			else if (o != Outside.None && (m_dwTypeProp & GalleryProp.NoClip) == 0)
				m_bPaint = false;
			m_clippedFlags = o;

			// The marker events fire only while painting, not while detecting, and never for
			// hidden points.
			bool bShowMarker = IsStyle(ChartStyles.PaintMarker) && !m_bDetecting && !m_hidden;
			GetPointPos();
			if (bShowMarker) {
				Point ptPre = m_engine3D.Project(ref m_p3DMarker);
				PaintMarkerEventArgs pmEvArg = new PaintMarkerEventArgs(m_gx.Graphics, m_currentSeries, m_currentPoint, ptPre);
				dataSeries.OnPrePaintMarker(pmEvArg);
				// A handler that sets Handled stops the default marker from being painted. The
				// point's line, area or bar, its label and the post-paint event still run.
				m_markerHandled = pmEvArg.Handled;
			}

			PaintGallery(out nSeries, out nPoint);
			m_firstPoint = savedFirstPoint;
			m_hiddenLast = m_hidden;
			m_xyIndex = m_xyLastIndex;
			m_xyValue = m_xyLastValue;

			Point ptModel = m_engine3D.Project(ref m_p3DMarker);

			// Connected galleries get no label here; for other galleries only shown, painted
			// points get one.
			if (!m_bConnected && !m_hidden && m_bPaint)
				PaintCurrentPointLabel(ptModel, false);

			if (bShowMarker)
				dataSeries.OnPaintMarker(new PaintMarkerEventArgs(m_gx.Graphics, m_currentSeries, m_currentPoint, ptModel));
		}

		private void PaintGallery(out int nSeries, out int nPoint)
		{
			// m_bFirst is cleared after every gallery call, so only the first call in a pass sees
			// it set.
			m_attributesThis.galleryType.Paint(m_attributesThis.galleryIndex, this, out nSeries, out nPoint);
			m_bFirst = false;
		}

		private StringAlignment ReverseAlignment(StringAlignment alignment)
		{
			// Near and Far swap; Center passes through unchanged.
			switch (alignment) {
				case StringAlignment.Near:
					alignment = StringAlignment.Far;
					break;
				case StringAlignment.Far:
					alignment = StringAlignment.Near;
					break;
			}
			return alignment;
		}
	}
}
