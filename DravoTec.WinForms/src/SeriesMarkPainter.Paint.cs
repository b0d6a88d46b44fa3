namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;

	/// <summary>
	/// Start and end of a paint pass of the series painter.
	/// </summary>
	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		/// <summary>
		/// Sets up a pass over the visible series and points in the drawing order worked out by
		/// the scale. False when there is nothing to paint.
		/// </summary>
		internal bool BeginPaint(bool detecting)
		{
			if (m_scaleInfo == null || dataSeries == null)
				return false;
			baseAttributes = dataSeries.AllSeries.Attributes;
			// What the series set for themselves (gallery, visibility, stacking ...) is in the chart's mask.
			m_dwMultiMask = baseAttributes.multiMask;
			cloneAttributes = baseAttributes.GetClone();
			m_attributesThis = cloneAttributes;
			ScaleInfoBase si = m_scaleInfo;
			m_rcChart = (Rectangle) si.m_rcChart;
			m_engine3D = si.m_engine3D;
			m_nDepthVal = dataSeries.View3D.Depth;
			m_nDepth = Math.Max(1, si.m_nDepth);
			m_nSideBySide = Math.Max(1, si.m_nSideBySide);
			m_firstSeries = si.m_firstSeries;
			m_lastSeries = si.m_lastSeries;
			m_seriesSign = si.m_seriesSign < 0 ? -1 : 1;
			m_firstPoint = si.m_firstPoint;
			m_lastPoint = si.m_lastPoint;
			m_pointSign = si.m_pointSign < 0 ? -1 : 1;
			// Until a series is selected the painter has the chart's gallery properties; Prepare3DEngine
			// reads them (X data, no 3D).
			m_dwTypeProp = si.m_dwTypeProp;
			// Galleries with axes map values through the axes' scaled ranges (LayoutMarks).
			m_bAxis = (si.m_dwTypeProp & GalleryProp.Axis) != 0;
			// Galleries without axes (radar, pie) still read the value range of the scale.
			if (!m_bAxis && m_axisY != null && m_axisX != null)
			{
				m_axisY.GetScaledRange(out m_minY, out m_maxY, true);
				m_axisX.GetScaledRange(out m_minX, out m_maxX, true);
			}
			m_minYPix = si.m_minYPix;
			m_maxYPix = si.m_maxYPix;
			m_minXPix = si.m_minXPix;
			m_maxXPix = si.m_maxXPix;
			if (ShouldUsePanes())
			{
				paneOffsets = dataSeries.Panes;
				// Each pane keeps its own side and cluster position while others paint.
				clusterInfos = new ClusterInfo[paneOffsets.Count];
			}

			int points = si.m_pointCount == 0 ? 0 : Math.Abs(m_lastPoint - m_firstPoint) + 1;
			int series = si.m_seriesCount == 0 ? 0 : Math.Abs(m_lastSeries - m_firstSeries) + 1;
			// A gallery whose series groups the scale found invalid paints no series.
			m_nValues = (si.m_flags & ScaleFlags.InvalidGallery) != 0 ? 0 : points * series;
			m_currentSeries = m_firstSeries;
			m_currentPoint = m_firstPoint;
			m_previousSeries = -1;
			m_previousPoint = -1;
			m_nCluster = m_seriesSign > 0 ? 0 : m_nDepth - 1;
			m_nSide = m_seriesSign > 0 ? 0 : m_nSideBySide - 1;
			m_dAcumMin = m_dAcumMax = 0;
			m_bFirst = true;
			Prepare3DEngine();
			if (m_nValues == 0)
				return false;
			SelectSeries(m_currentSeries);
			m_nThisCluster = GetReqSeries(m_currentSeries);
			return true;
		}

		bool ShouldUsePanes()
		{
			return (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0 && dataSeries.ShouldSerializePanes() && dataSeries.Panes.Count > 1;
		}

		/// <summary>
		/// Chooses the part of the 3D box the series are drawn in: the chart rectangle, from the
		/// front to the depth the scale worked out.
		/// </summary>
		internal void SelectView3D()
		{
			m_rcChart = (Rectangle) m_scaleInfo.m_rcChart;
			RECT view = m_scaleInfo.m_rcControl;
			RECT chart = m_scaleInfo.m_rcChart;
			m_engine3D.SelectView(ref view, ref chart, 0, m_scaleInfo.m_zMax);
		}

		/// <summary>
		/// Whether the scale has laid out a plot area to paint in.
		/// </summary>
		internal bool HasLayout()
		{
			return m_scaleInfo != null && m_scaleInfo.m_rcChart.Width > 0 && m_scaleInfo.m_rcChart.Height > 0 && m_scaleInfo.m_seriesCount > 0;
		}

		/// <summary>
		/// Ends a paint pass: puts back the 3D engine and releases the pens and brushes.
		/// </summary>
		internal void EndPaint()
		{
			Restore3DEngine();
			Release();
		}

		/// <summary>
		/// Prepares the painter to draw single items outside the series pass, such as legend keys;
		/// with <paramref name="use3D"/> false the items are drawn flat.
		/// </summary>
		internal void Prepare(bool use3D)
		{
			if (m_scaleInfo == null)
				return;
			m_rcChart = (Rectangle) m_scaleInfo.m_rcChart;
			m_engine3D = use3D ? m_scaleInfo.m_engine3D : Engine3D.CreatePlain();
			// The item is laid out like a series of the chart: one depth slot at least.
			m_nDepth = Math.Max(1, m_scaleInfo.m_nDepth);
			m_nSideBySide = Math.Max(1, m_scaleInfo.m_nSideBySide);
			m_bAxis = (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0;
			if (baseAttributes != null)
			{
				cloneAttributes = baseAttributes.GetClone();
				m_attributesThis = cloneAttributes;
				if (!use3D)
					m_attributesThis.flags &= ~AttributesFlags.Show3D;
				// The items take the gallery's properties (markers, one color per point).
				ApplyGalleryProp(m_attributesThis.typeProp);
			}
			m_bFirst = true;
		}

		/// <summary>
		/// Prepares the pass that paints the chart area. <paramref name="result"/> is 1 when there
		/// are series to paint, 0 otherwise.
		/// </summary>
		internal void Prepare(IFrame frame, ref Rectangle rc, out int result)
		{
			if (rc.IsEmpty)
				rc = (Rectangle) m_scaleInfo.m_rcControl;
			result = BeginPaint(false) ? 1 : 0;
		}

		static void DisposeObject(ref Pen pen)
		{
			if (pen != null && pen != Pens.Black)
				pen.Dispose();
			pen = null;
		}

		static void DisposeObject(ref Brush brush)
		{
			if (brush != null && brush != Brushes.Black)
				brush.Dispose();
			brush = null;
		}

		/// <summary>
		/// Releases the pens, brushes and texts created for the items drawn.
		/// </summary>
		internal void Release()
		{
			DisposeObject(ref m_penBorder);
			DisposeObject(ref m_penMarker);
			DisposeObject(ref m_penMarkerLeft);
			DisposeObject(ref m_brushFill);
			DisposeObject(ref m_brushClipped);
			if (m_udtLabels != null)
			{
				m_udtLabels.Dispose();
				m_udtLabels = null;
			}
		}

		/// <summary>
		/// Whether the painter asks the chart's highlight manager for the state of what it draws.
		/// </summary>
		internal void SetSelectHighlightManager(bool select)
		{
			m_highlightManager = select && dataSeries != null ? ((IAmbient) dataSeries).HighlightManager : null;
			if (!select)
				m_modeHighlight = HighlightModes.None;
		}

		/// <summary>
		/// Dims or highlights the current attributes by the state the highlight manager gives the
		/// point (-2 for the whole series). True when they changed.
		/// </summary>
		bool DimOrHighlight(int series, int point, bool value)
		{
			if (m_highlightManager == null)
				return false;
			SeriesPointInfo info = new SeriesPointInfo();
			info.Series = series;
			info.Point = point;
			HighlightState state = m_highlightManager.GetState(point == -2 ? HighlightType.Series : HighlightType.SeriesPoint, info);
			// The legend dims the text of a dimmed item by it.
			m_highlightState = state;
			if (state != HighlightState.Dimmed && state != HighlightState.Highlighted)
				return false;
			ApplyHighlight(state);
			return true;
		}
	}
}
