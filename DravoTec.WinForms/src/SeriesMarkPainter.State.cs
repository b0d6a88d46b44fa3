namespace DravoTec.WinForms
{
	using System.Drawing;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;

	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		/// <summary>
		/// Side and cluster reached in one pane, kept while another pane paints.
		/// </summary>
		private struct ClusterInfo
		{
			public int side;
			public int cluster;
		}

		/// <summary>
		/// Walks the client rectangles of the panes, or yields the chart rectangle once when
		/// there are no panes.
		/// </summary>
		private partial class PaneEnumerator
		{
			PaneCollection panes;
			int paneCount;
			Rectangle chartRect;
			ScaleInfoBase scaleInfo;
			int index;
			Pane currentPane;
		}

		Chart dataSeries;
		AttributesBase baseAttributes;
		AttributesBase cloneAttributes;
		MultiFlag multiMaskCombined;
		IEngine3D savedEngine3D;
		PaneCollection paneOffsets;
		ClusterInfo[] clusterInfos;
		bool usingAxisAttributes;
		bool axisHasAttributes;
		bool isStacked;
		bool uniformDistance;
		bool trackContext;
		FillMode _fillMode;
		Color _color0;
		Color _color1;
		Brush labelBackBrush;
		Pen labelBorderPen;
		PointLabelOrganizer pointLabelPainter;
		static Image watermark;

		/// <summary>
		/// A painter that only draws on the given graphics, such as titles in the frame.
		/// </summary>
		public SeriesMarkPainter(IGraphicsEx gx)
		{
			m_gx = gx;
			m_culture = System.Globalization.CultureInfo.CurrentCulture;
		}

		/// <summary>
		/// A painter bound to a chart that draws on the given graphics, such as legend keys.
		/// </summary>
		public SeriesMarkPainter(Chart chart, IGraphicsEx gx)
			: this(chart, false, false)
		{
			m_gx = gx;
		}

		/// <summary>
		/// A painter bound to a chart. bDetecting makes it a hit-test painter whose drawing is
		/// checked pixel by pixel; bDarken darkens the tracked point when it is selected.
		/// </summary>
		public SeriesMarkPainter(Chart chart, bool bDetecting, bool bDarken)
		{
			dataSeries = chart;
			m_chart = chart;
			m_bDetecting = bDetecting;
			trackContext = bDarken;
			m_culture = System.Globalization.CultureInfo.CurrentCulture;
			if (chart == null)
				return;
			m_culture = ((IAmbient) chart).Culture;
			m_scaleInfo = ((IAmbient) chart).ScaleInfo;
			m_engine3D = m_scaleInfo.m_engine3D;
			// Items drawn without a series pass (legend keys, data grid) are laid out like one
			// series of the chart: at least one depth slot and one side.
			m_nDepth = System.Math.Max(1, m_scaleInfo.m_nDepth);
			m_nSideBySide = System.Math.Max(1, m_scaleInfo.m_nSideBySide);
			baseAttributes = chart.AllSeries.Attributes;
			// Per-series attributes are built on a copy so the chart's own stay untouched.
			cloneAttributes = baseAttributes.GetClone();
			m_attributesThis = baseAttributes;
			m_axisX = chart.AxisX;
			m_axisY = chart.AxisY;
			// What is highlighted is asked of the chart's highlight manager while it is on.
			m_highlightManager = ((IAmbient) chart).HighlightManager;
			m_modeHighlight = m_highlightManager == null || (m_highlightManager.Mode & HighlightModes.On) == 0 ? HighlightModes.None : m_highlightManager.Mode;
			if (m_highlightManager != null)
			{
				// A highlighted series dims the others (SelectSeries).
				if (m_highlightManager.CanHighlight(HighlightType.Series, new SeriesPointInfo()) != Highlightable.No)
					m_flags |= PaintMarkFlags.HighlightSeries;
				// A highlighted point (an X value of all series) or marker (one point of a series)
				// dims the other points (SelectPoint, and the markers of Line and Radar).
				if (m_highlightManager.CanHighlight(HighlightType.Point, new SeriesPointInfo()) != Highlightable.No)
					m_flags |= PaintMarkFlags.HighlightPoint;
				if (m_highlightManager.CanHighlight(HighlightType.SeriesPoint, new SeriesPointInfo()) != Highlightable.No)
					m_flags |= PaintMarkFlags.HighlightMarker;
			}
		}

		/// <summary>
		/// Loads the current point: the series attributes when the series changed, the point's
		/// own attributes, its (accumulated) value and its pixel position on both axes.
		/// </summary>
		public override void BeginLoop()
		{
			if (m_bFirst || m_currentSeries != m_previousSeries)
				SelectSeries(m_currentSeries);
			SelectPoint(m_currentSeries, m_currentPoint, false);

			m_hidden = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint] == Chart.Hidden;
			m_bPaint = !m_hidden;
			if (!m_hidden)
				ComputeAccumulatedValue();

			m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);
			m_xyZero = m_axisY.ValueToPixel(m_fZero);
			m_xyValue = m_hidden ? m_xyZero : m_axisY.ValueToPixel(m_dValue);
			GetPointPos();
			m_p3DMarker.z = m_nCluster * m_zDist + (m_zDist - m_zWidth) / 2;
		}
	}
}
