namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Globalization;
	using DravoTec.WinForms.Internal.Highlight;

	/// <summary>
	/// State shared between the series painter and the galleries while the data points of a chart
	/// are painted: the current series and point, their pixel positions, the active attributes and
	/// the GDI objects built from them.
	/// </summary>
	public abstract class PaintMarkBase
	{
		#region Fields

		public IGraphicsEx m_gx;
		public IGraphicsEx m_gxUtil;
		public ScaleInfoBase m_scaleInfo;
		public IEngine3D m_engine3D;
		public AttributesBase m_attributesThis;
		public IAmbient m_chart;
		public CultureInfo m_culture;

		public Axis m_axisX;
		public Axis m_axisY;
		public AxesStyle m_axesStyle;
		public bool m_bAxis;
		public bool m_rotatedView;

		public PaintMarkFlags m_flags;
		public GalleryProp m_dwTypeProp;
		public MultiFlag m_dwMultiMask;
		public ACCUMFLAG m_nAccumulate;
		public PaintBar m_wPaintBar;

		public int m_currentSeries;
		public int m_currentPoint;
		public int m_previousSeries;
		public int m_previousPoint;
		public int m_firstSeries;
		public int m_lastSeries;
		public int m_firstPoint;
		public int m_lastPoint;
		public int m_seriesSign;
		public int m_pointSign;
		public int m_nValues;
		public int m_hiddenCount;
		public int m_currentSeriesAttributes;

		public int m_nCluster;
		public int m_nThisCluster;
		public int m_nSide;
		public int m_nSideBySide;
		public int m_nDepth;
		public int m_nDepthVal;
		public int m_zDist;
		public int m_zWidth;

		public double m_dValue;
		public double m_dMarkerValue;
		public double m_dXValue;
		public double m_dAcumMin;
		public double m_dAcumMax;
		public double m_dTotalValue;
		public double m_dTotalValueP;
		public double m_dTotalValueN;
		public double m_dTotalSeries;
		public double m_dTotalSeriesP;
		public double m_dTotalSeriesN;
		public double m_minY;
		public double m_maxY;
		public double m_minX;
		public double m_maxX;
		public double m_fZero;

		public int m_xyIndex;
		public int m_xyValue;
		public int m_xyZero;
		public int m_xyWidth;
		public int m_xyDist;
		public int m_xyLastIndex;
		public int m_xyLastValue;
		public int m_minXPix;
		public int m_maxXPix;
		public int m_minYPix;
		public int m_maxYPix;
		public Point3D m_p3DMarker;
		public Rectangle m_rcChart;
		public Rectangle m_rcThisPane;

		public bool m_bPaint;
		public bool m_bFirst;
		public bool m_bDetecting;
		public bool m_bHitMarker;
		public bool m_bConnected;
		public bool m_bConnectedMarkers;
		public bool m_bBorders;
		public bool m_hidden;
		public bool m_hiddenLast;
		public bool m_markerHandled;
		public bool m_markerHandledLast;
		public Outside m_clippedFlags;
		public Outside m_clippedFlagsLast;
		public int m_xDetect;
		public int m_yDetect;
		public System.Drawing.Bitmap m_bitmapDetect;

		public Brush m_brushFill;
		public Brush m_brushClipped;
		public Pen m_penBorder;
		public Pen m_penMarker;
		public Pen m_penMarkerLeft;
		public LineInfo m_lastLine;
		public Region m_regionClip;
		public Region m_regionFull;
		public MarkerShape m_nOriginalMarkerShape;

		public Font m_labelFont;
		public Font m_markerFont;
		public int m_cyLabel;
		public StringAlignment m_labelsAlignment;
		public StringAlignment m_labelsLineAlignment;
		public Point m_labelOffset;
		public Point m_labelOffsetUser;
		public DrawText m_udtLabels;
		public DrawText m_udtLabelsInvert;

		public HighlightModes m_modeHighlight;
		public HighlightState m_highlightState;
		public IHighlightManager m_highlightManager;
		public SeriesPointInfo m_highlightInfo = new SeriesPointInfo();

		#endregion

		#region Loop

		/// <summary>
		/// Loads the values, attributes and pixel position of the current series and point.
		/// </summary>
		public abstract void BeginLoop();

		/// <summary>
		/// Moves to the next series (nZero) or point (nLevel) once the current one was painted.
		/// </summary>
		public abstract void EndLoop(int nZero, int nLevel);

		public abstract int SelectSeries(int series);
		public abstract bool SelectPoint(int series, int point, bool value);
		public abstract int GetReqSeries(int nSeries);
		public abstract int GetMarkerPos(int series, int x, out double fx);
		public abstract void GetPointPos();
		public abstract void CreateGDIObjects(bool onlyChanged);
		public abstract bool DetectCheck();
		public abstract void ResetDetect();

		#endregion

		#region Labels

		public abstract void PaintCurrentPointLabel(Point xyLabel, bool bMoving);
		public abstract void PaintPointLabel(DrawText label, string text, Point org);
		public abstract string GetPointLabelFromEvent(Axis axis, string text, int series, int point);
		public abstract string GetAxisLabelFromEvent(Axis axis, string text);
		public abstract void InitPercentageLabel(out PercLabelInfo info);
		public abstract string GetPercentageLabel(PercLabelInfo info, double value);

		#endregion

		#region Selection

		public abstract void SelectSeriesPointUIObject(int series, int point);
		public abstract void SelectSeriesUIObject(int series);
		public abstract void SelectPointUIObject(int point);

		#endregion

		#region Drawing

		public abstract Pen CreatePen(Line line, ElementColor elementColor);
		public abstract Pen CreatePenWithDimming(Line line, HighlightState state);
		public abstract Pen CreateBorderPen(Color color, BorderEffect effect, out bool hasBorder);
		public abstract void DrawMarker(int x, int y, int z);
		public abstract void DrawMarker(int x, int y, int z, int size);

		/// <summary>
		/// Color of the chart's background.
		/// </summary>
		public abstract Color PrimaryColor { get; }

		/// <summary>
		/// Color of the area outside the plot area.
		/// </summary>
		public abstract Color SecondaryColor { get; }

		/// <summary>
		/// Background behind the chart; the outside color when one is set, else the primary one.
		/// </summary>
		public Color BackColor
		{
			get
			{
				Color color = SecondaryColor;
				return color.IsEmpty ? PrimaryColor : color;
			}
		}

		/// <summary>
		/// Color inside the plot area.
		/// </summary>
		public Color InsideColor
		{
			get { return PrimaryColor; }
		}

		public bool IsFlag(AttributesFlags flag)
		{
			return (m_attributesThis.flags & flag) != 0;
		}

		public bool IsStyle(ChartStyles style)
		{
			return m_scaleInfo.IsStyle(style);
		}

		public bool IsMulti(MultiFlag flag)
		{
			return (m_dwMultiMask & flag) != 0;
		}

		/// <summary>
		/// The given color, or the chart's color for the element when it is empty.
		/// </summary>
		public Color GetElementColor(ElementColor element, Color color)
		{
			if (!color.IsEmpty)
				return color;
			return m_chart.GetElementColor(element);
		}

		/// <summary>
		/// Blends a color two thirds of the way toward the chart's background, the look of the
		/// items that are not highlighted.
		/// </summary>
		public Color DimmedColor(Color color)
		{
			Color back = PrimaryColor;
			if (back.IsEmpty || back.A == 0)
				back = Color.White;
			return Color.FromArgb(color.A,
				(color.R + 2 * back.R) / 3,
				(color.G + 2 * back.G) / 3,
				(color.B + 2 * back.B) / 3);
		}

		/// <summary>
		/// The color as it shows in the given highlight state.
		/// </summary>
		public Color GetHighlightColor(Color color, HighlightState state)
		{
			if (state == HighlightState.Dimmed)
				return DimmedColor(color);
			return color;
		}

		/// <summary>
		/// Changes the current attributes to show the highlight state: dimmed items take the
		/// dimmed colors, highlighted items the highlight attributes of the manager (not the keys
		/// the legend and data grid draw with NoHighlightAttr).
		/// </summary>
		public void ApplyHighlight(HighlightState state)
		{
			if (m_attributesThis == null)
				return;
			if (state == HighlightState.Dimmed)
			{
				m_attributesThis.color = DimmedColor(m_attributesThis.color);
				m_attributesThis.alternateColor = DimmedColor(m_attributesThis.alternateColor);
				m_attributesThis.border.color = DimmedColor(m_attributesThis.border.color);
				m_attributesThis.pointLabels.textColor = DimmedColor(m_attributesThis.pointLabels.textColor);
			}
			else if (state == HighlightState.Highlighted && m_highlightManager != null && (m_flags & PaintMarkFlags.NoHighlightAttr) == 0)
				m_highlightManager.ApplyHighlight(m_attributesThis);
		}

		#endregion
	}
}
