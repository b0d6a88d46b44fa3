/*
 * Draws a radar (polar) chart, where each data value becomes a radius along its own angle around a
 * centre point. Paint reserves room for the X-axis labels and squares the plot area. DrawRadar
 * then paints the background sectors, spokes and angle labels, and DrawValueAxis draws the value
 * rings and their labels. After that Paint walks every series point by point, and DrawRadarPoint
 * draws each link with its marker and, during hit testing, reports the series and point that were
 * hit. The six display options live in one RadarOptions bit set: the boolean properties change
 * bits through SetFlag, which asks the ambient host to repaint, and Serialize stores or loads
 * them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

namespace DravoTec.WinForms.Galleries
{
	/// <summary>
	/// Radar (polar) gallery type.
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.1500.0", typeof(System.ComponentModel.Design.Serialization.CodeDomSerializer))]
	public sealed class Radar : Internal.IGalleryType, Internal.IRequiresAmbient, Internal.IPersistable
	{
		#region Fields (4) 

		/// <summary>
		/// Marker shape and size of the most recent point whose value was not hidden, recorded by
		/// Paint while it plots.
		/// </summary>
		private MarkerShape lastMarkerShape;
		private int lastMarkerSize;
		/// <summary>
		/// Bit set behind the six boolean properties; it starts as RadarOptions.Default2.
		/// </summary>
		private RadarOptions options;
		/// <summary>
		/// Host handed over through SetAmbient; while it is null, DesignHost does nothing.
		/// </summary>
		private Internal.IAmbient iAmbient;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Creates a new instance of the radar gallery.
		/// </summary>
		public Radar()
		{
			// Puts the options into their default state.
			Reset();
		}

		#endregion Constructors 

		#region Methods (15) 

		private void Reset()
		{
			// Default2 is also the fallback value that Serialize passes when the whole bit set is
			// persisted at once.
			options = RadarOptions.Default2;
		}

		void Internal.IPersistable.Serialize(bool saving, Internal.IPersistBase iPersistBase)
		{
			// When the persistence target works with boolean entries, each option is stored under
			// its own name; otherwise the whole bit set is stored as a single value.
			if ((iPersistBase.Flags & PersFlags.Bool) != 0)
			{
				uint bits = (uint) options;
				// Each call returns bits with only that flag updated; the first boolean matches
				// the property's DefaultValue (true for ShowLines, Closed and Clockwise, false for
				// the other three).
				bits = DrawingHelpers.SerializeFlags(iPersistBase, "ShowLines", bits, (uint) RadarOptions.ShowLines, true, true);
				bits = DrawingHelpers.SerializeFlags(iPersistBase, "FillArea", bits, (uint) RadarOptions.FillArea, false, true);
				bits = DrawingHelpers.SerializeFlags(iPersistBase, "Circular", bits, (uint) RadarOptions.Circular, false, true);
				bits = DrawingHelpers.SerializeFlags(iPersistBase, "Closed", bits, (uint) RadarOptions.Closed, true, true);
				bits = DrawingHelpers.SerializeFlags(iPersistBase, "Clockwise", bits, (uint) RadarOptions.Clockwise, true, true);
				bits = DrawingHelpers.SerializeFlags(iPersistBase, "Shadows", bits, (uint) RadarOptions.Shadows, false, true);
				// Written back so that a load takes effect on the options.
				options = (RadarOptions) bits;
			}
			else
				options = (RadarOptions) iPersistBase.Serialize(null, options, RadarOptions.Default2);
		}

		/// <summary>
		/// Left empty; the options are reset through GetAttr with GalleryAttribute.Reset instead.
		/// </summary>
		void Internal.IGalleryType.Reset()
		{
		}

		int Internal.IGalleryType.GetNumSeries(int subGallery)
		{
			return 1;
		}

		Internal.GalleryProp Internal.IGalleryType.GetProperties(int subGallery)
		{
            // Marks the gallery as connected XY lines with markers and a pen, and rules out 3D,
            // clustering and cross-tab.
            return Internal.GalleryProp.NeedPen | Internal.GalleryProp.Connected | Internal.GalleryProp.Marker |
                   Internal.GalleryProp.XY | Internal.GalleryProp.No3D | Internal.GalleryProp.NoCluster | Internal.GalleryProp.NoCrossTab;
		}

		object Internal.IGalleryType.GetAttr(int subGallery, Internal.GalleryAttribute attribute, object parameter, Internal.PaintMarkBase paint)
		{
			switch (attribute)
			{
				// Reset restores the default options, and Highlight reuses the point attributes of
				// the Lines gallery; every other attribute gives null.
				case Internal.GalleryAttribute.Reset:
					Reset();
					break;
                case Internal.GalleryAttribute.Highlight:
                    return Chart.GetPointAttributes(Gallery.Lines, parameter);
			}
			return null;
		}

		void Internal.IGalleryType.Paint(int subGalleryType, Internal.PaintMarkBase paint, out int seriesStep, out int pointStep)
		{
			// Defaults handed back to the caller; the end of this method may overwrite them.
			seriesStep = 1;
			pointStep = 0;

			Internal.IData data = paint.m_scaleInfo.m_data;
			int pts = data.Points;
			Rectangle rcChart = paint.m_rcChart;

			//
			// Leave room for the labels of the X axis
			//
            if (paint.m_axisX.Visible)
            {
                // With no labels in the collection, the text of the point count stands in for the
                // widest label, e.g. 12 points measures "12".
                Internal.ILabelCollection labels = paint.m_axisX.GetActiveLabels();
                Size labelSize;
                if (labels.Count == 0)
                {
                    string szText = string.Format(paint.m_culture, "{0}", pts);
                    labelSize = paint.m_gx.MeasureString(szText, paint.m_axisX.Font).ToSize();
                }
                else
                {
                    bool rotated;
                    labelSize = labels.GetTextExtent(paint.m_gx, paint.m_axisX.Font, false, out rotated);
                }
                // A negative Inflate shrinks every side, so the plot loses twice the label width
                // and twice the label height.
                rcChart.Inflate(-labelSize.Width, -labelSize.Height);
            }

			//
			// Get some variables
			//
			int xClient, yClient, cx, cy;
			// Gives the centre (xClient, yClient) and the half extents cx, cy of a square area; cx
			// is used as the full radius, and the clamp keeps it from being zero.
			DrawingHelpers.SquareAndCenter(ref rcChart, out xClient, out yClient, out cx, out cy, true);
			cx = Math.Max(cx,1);
			cy = Math.Max(cy,1);
			bool useXdata = (paint.m_flags & Internal.PaintMarkFlags.UseXData) != 0;

			// Degrees between consecutive points: a manual axis step is used as given, X data uses
			// 45, and otherwise the circle is split evenly, e.g. 8 points gives 45 and 5 points
			// gives 72.
			double xStep;
			if (!paint.m_axisX.IsAutoStep)
				xStep = paint.m_axisX.Step;
			else if (useXdata)
				xStep = 45d;
			else
				xStep = 360d / pts;

			if (!Clockwise)
				xStep = -xStep;

			// DrawRadar returns the number of spokes; DrawValueAxis returns false when the Y range
			// is empty or inverted, and then no data is plotted.
			int angles = DrawRadar(paint, xClient, yClient, cx, cy, rcChart, xStep);
			if (!DrawValueAxis(paint, xClient, yClient, cx, cy, xStep, angles))
				return;

			// Without X data, the first point sits at -90 degrees, the same direction as the 270
			// used by DrawRadar; with X data, each point's X value is its angle.
			double xAngle = useXdata ? 0d : -90d;
			// During hit testing, detected records a hit, and stop ends the loops unless the
			// painter's InBetween flag is set.
			bool detected = false;
			bool stop = false;
			int detectedSeries = 0, detectedPoint = 0;

			// The painter may hand the series in reverse order (first above last); all of them are drawn.
			for (int series = Math.Min(paint.m_firstSeries, paint.m_lastSeries); series <= Math.Max(paint.m_firstSeries, paint.m_lastSeries); ++series)
			{
				paint.m_currentSeries = series;
				paint.SelectSeries(series);

				if (paint.IsFlag(Internal.AttributesFlags.HideSeries))
					continue;

				bool firstHidden = false;
				int xA = 0, yA = 0, xAPrev = 0, yAPrev = 0, xFirst = 0, yFirst = 0;

				//
				// Get minimum and maximum values
				//
				double dLastValue = 0;
				double yMin = paint.m_minY;
				double yMax = paint.m_maxY;
				// Pixels per value unit; e.g. cx 100 over a range of 0..50 gives 2, so a value of
				// 30 lands at radius 60.
				double yMultiplier = cx / (yMax - yMin);

				//
				// Loop once per data point
				//
				for (int x = 0; x < pts; ++x)
				{
					paint.m_currentPoint = x;
					paint.BeginLoop();
					paint.CreateGDIObjects(true);
					// A hit on an earlier point turns stop on here, which ends the point loop at
					// the next visible point and then ends the series loop.
					stop = detected;
					double dValue = paint.m_dValue;

					//
					// X Values provided: they are the angle of the point
					//
					if (useXdata)
						xAngle = Clockwise ? paint.m_dXValue : -paint.m_dXValue;

					GeometryUtils.NormalizeAngleDouble(ref xAngle);

					// A hidden first point stops the closing link later. After a visible point,
					// only that earlier point's marker is drawn (skipLine true), so no line leads
					// into the gap.
					if (DataValues.IsHiddenValue(dValue))
					{
						if (x == 0)
							firstHidden = true;
						else if (!DataValues.IsHiddenValue(dLastValue) &&
							!DrawRadarPoint(paint, xAPrev, yAPrev, xA, yA, series, x, x - 1, true, xClient, yClient, ref detectedSeries, ref detectedPoint))
						{
							detected = true;
							if ((paint.m_flags & Internal.PaintMarkFlags.InBetween) == 0)
								stop = true;
							if (stop)
								break;
						}
					}
					else
					{
						// An out-of-range value adds no new position, and xA, yA keep the
						// coordinates computed last.
						if (dValue <= yMax && dValue >= yMin)
						{
							dValue -= yMin;
							// Radius is measured from yMin and truncated to whole pixels.
							int radius = (int) (dValue * yMultiplier);
							GeometryUtils.GetEllipsePointRounded(xAngle, radius, radius, xClient, yClient, out xA, out yA);

							//
							// The first time into the loop there is no link as xAPrev, yAPrev are
							// not valid. So we skip the draw and then on the next iteration the
							// draw occurs since xAPrev, yAPrev will be valid
							//
							if (x == 0 || DataValues.IsHiddenValue(dLastValue))
							{
								// The first point is kept as the end of the closing link.
								if (x == 0)
								{
									xFirst = xA;
									yFirst = yA;
								}
							}
							else if (!DrawRadarPoint(paint, xAPrev, yAPrev, xA, yA, series, x, x - 1, false, xClient, yClient, ref detectedSeries, ref detectedPoint))
							{
								detected = true;
								if ((paint.m_flags & Internal.PaintMarkFlags.InBetween) == 0)
									stop = true;
								if (stop)
									break;
							}
						}

						xAPrev = xA;
						yAPrev = yA;
						// Kept after every visible value, whether or not it was in range.
						lastMarkerShape = paint.m_attributesThis.markerShape;
						lastMarkerSize = paint.m_attributesThis.markerSize;
						if (stop)
							break;
					}

					// The raw previous value, hidden or not, decides whether the next point can be
					// linked to it.
					dLastValue = dValue;
					xAngle += xStep;
					paint.EndLoop(0, 0);
				}

				if (stop)
					break;

				// A hidden last point already had its neighbour's marker drawn in the loop, and
				// there is nothing to close from it.
				if (DataValues.IsHiddenValue(dLastValue))
					continue;

				//
				// Draw the marker of the last point and, if closed, the link to the first one
				//
				paint.BeginLoop();
				paint.CreateGDIObjects(true);
				// When the shape is open, the link target is the last point itself, so only its
				// marker is drawn.
				if (!Closed)
				{
					xFirst = xA;
					yFirst = yA;
				}

				// Closing link from the last point to the first, plus the last point's marker;
				// firstHidden suppresses the line. A hit here leaves the series loop.
				if (!DrawRadarPoint(paint, xA, yA, xFirst, yFirst, series, paint.m_currentPoint, paint.m_currentPoint, firstHidden, xClient, yClient, ref detectedSeries, ref detectedPoint))
				{
					detected = true;
					break;
				}

				paint.EndLoop(0, 0);

				// Redraws the first point's marker after the closing link has been drawn over it;
				// markerPoint -1 keeps its point label from being painted a second time, and the
				// step is skipped during hit testing.
				if (!firstHidden && !paint.m_bDetecting && Closed)
				{
					paint.m_currentPoint = 0;
					paint.SelectPoint(series, 0, true);
					paint.BeginLoop();
					paint.CreateGDIObjects(true);
					DrawRadarPoint(paint, xFirst, yFirst, xFirst, yFirst, series, 0, -1, true, xClient, yClient, ref detectedSeries, ref detectedPoint);
					paint.EndLoop(0, 0);
				}
			}

			if (detected)
			{
				// On a hit, the caller reads the detected series and point, and both steps are
				// zero.
				paint.m_currentSeries = detectedSeries;
				paint.m_currentPoint = detectedPoint;
				seriesStep = 0;
				pointStep = 0;
			}
			else
			{
				// Every series was drawn in this one call, so only the value the caller's EndLoop
				// takes is left and the painter's loop ends; skipped when a hit was found, because
				// the caller then reads the detected series and point instead.
				paint.m_nValues = 1;
				paint.m_currentPoint = paint.m_lastPoint;
			}
		}

		private int DrawRadar(Internal.PaintMarkBase paint, int xClient, int yClient, int cx, int cy, Rectangle rcChart, double xStep)
		{
			Axis axis = paint.m_axisX;
			bool monochrome = paint.IsStyle(ChartStyles.Monochrome);
			// Each sector is a triangle: the centre plus two neighbouring rim points.
			Point[] points = new Point[3];
			points[0].X = xClient;
			points[0].Y = yClient;
			bool circular = Circular;
			bool shadows = Shadows;
			Color clrInside = paint.InsideColor;
			// Number of spokes, truncated: a step of 45 gives 8, 72 gives 5, and 50 gives 7; a
			// negative step counts the same.
			int angles = (int) Math.Abs(360d / xStep);
			int add_red = 0;
			int add_green = 0;
			int add_blue = 0;

			// Shading needs an opaque-enough inside colour and no monochrome style. Each channel
			// changes by channel/(angles+1) per sector, e.g. red 200 with 8 spokes changes by 22.
			if (shadows && clrInside.A != 0 && !monochrome)
			{
				add_red = clrInside.R / (angles+1);
				add_green = clrInside.G / (angles+1);
				add_blue = clrInside.B / (angles+1);
			}
			else
				shadows = false;

			SolidBrush cSolid = new SolidBrush(clrInside);
			// The X-axis line pen outlines the sectors and the circle; the Y-axis line pen draws
			// the first spoke.
			Pen cPenInner = paint.m_axisX.Line.CreatePen(Color.Empty);
			Pen cPenOuter = paint.m_axisY.Line.CreatePen(Color.Empty);

			// In circular mode, the outline ellipse fills rcChart; it is filled in one colour only
			// without shading, since shading paints per-sector pies instead.
			if (circular && !paint.m_bDetecting)
			{
				if (!shadows)
					paint.m_gx.FillEllipse(cSolid, rcChart.Left, rcChart.Top, cx * 2, cy * 2);
				paint.m_gx.DrawEllipse(cPenInner, rcChart.Left, rcChart.Top, cx * 2, cy * 2);
			}

			GridLine gl = axis.Grids.Major;
			bool majorGrid = gl.Visible;
			Pen cPen = null;		// Axis grid pen
			if (majorGrid)
				cPen = paint.CreatePen(gl, Internal.ElementColor.Grid);

			Internal.ILabelCollection labels = axis.GetActiveLabels();
			int nElements = labels.Count;
			int elementFirst = axis.FirstLabel;
			Font font = axis.Font;
			Color fontColor = monochrome ? Color.Black : axis.TextColor;
			double xAngle = ((paint.m_flags & Internal.PaintMarkFlags.UseXData) != 0) ? 0d : 270d;
			// A spoke is labelled when (xI + 1 + labelStep - FirstLabel) % labelStep is 0, e.g.
			// step 2 and FirstLabel 1 label spokes 0, 2, 4; an automatic step labels every spoke.
			int labelStep = axis.IsAutoStep ? 1 : (int) axis.Step;
			Color clrSolid = clrInside;
			Brush brush = cSolid;
			paint.m_gx.CurrentObject = null;

			int xA, yA, xB, yB;
			// A is the rim point of the current spoke; the loop advances it to B each time.
			GeometryUtils.GetEllipsePointRounded(xAngle, cx, cy, xClient, yClient, out xA, out yA);

			for (int xI = 0; xI < angles; xI++)
			{
				bool showLabel = !paint.m_bDetecting && axis.Visible &&
					((xI + 1 + (labelStep - elementFirst)) % labelStep == 0);
				// The label goes at the current spoke's rim point, before the angle advances.
				if (showLabel)
					Drawlabels(paint, angles, labels, nElements, font, fontColor, xA, yA, xAngle, xI);

				xAngle += xStep;
				GeometryUtils.NormalizeAngleDouble(ref xAngle);
				GeometryUtils.GetEllipsePointRounded(xAngle, cx, cy, xClient, yClient, out xB, out yB);
				points[1].X = xA;
				points[1].Y = yA;
				points[2].X = xB;
				points[2].Y = yB;
				// Swapping the two rim points reverses the triangle's vertex order when the chart
				// runs clockwise.
				if (Clockwise)
					DrawingHelpers.SwapPoints(ref points[1], ref points[2]);
				xA = xB;
				yA = yB;

				if (!paint.m_bDetecting)
				{
					if (shadows)
						brush = new SolidBrush(clrSolid);

					if (!circular)
					{
						// Polygon mode fills each sector and draws its outer edge, so the edges
						// together form the polygon outline.
						paint.m_gx.FillPolygon(brush, points);
						paint.m_gx.DrawLine(cPenInner, points[1].X, points[1].Y, points[2].X, points[2].Y);
					}
					else if (shadows)
						paint.m_gx.FillPie(brush, rcChart, (float)(xAngle - xStep), (float)xStep);

					if (shadows)
						brush.Dispose();

					// A spoke line is drawn only for labelled spokes: the first one with the
					// Y-axis pen, and the others only when the major grid is visible.
					if ((xI == 0 || majorGrid) && showLabel)
						paint.m_gx.DrawLine((xI == 0) ? cPenOuter : cPen, xClient, yClient, xA, yA);
				}

				if (shadows)
				{
					// The first half of the sectors darken step by step and the rest lighten
					// again, e.g. with 8 spokes, xI 0 to 3 darken and 4 to 7 lighten.
					if (xI < (angles + 1) / 2)
						clrSolid = DrawingHelpers.MakeColor(clrInside.A, clrSolid.R - add_red, clrSolid.G - add_green, clrSolid.B - add_blue);
					else if (xI != angles)
						clrSolid = DrawingHelpers.MakeColor(clrInside.A, clrSolid.R + add_red, clrSolid.G + add_green, clrSolid.B + add_blue);
					else
						clrSolid = clrInside;
				}
			}

			cPenInner.Dispose();
			cPenOuter.Dispose();
			if (cPen != null)
				cPen.Dispose();
			cSolid.Dispose();
			// DrawValueAxis uses this count to build each ring from straight segments.
			return angles;
		}

		private static void Drawlabels(Internal.PaintMarkBase paint, int angles, Internal.ILabelCollection labels, int elementCount, Font font, Color fontcolor, int x, int y, double xAngle, int xI)
		{
			StringAlignment xAlign = StringAlignment.Near;
			StringAlignment yAlign = StringAlignment.Near;
			string sz;

			// Spokes pointing exactly at 90 or 270 degrees are centred, those on the 90–270 side
			// are far-aligned, and the rest are near-aligned.
			if (xAngle == 270d || xAngle == 90d)
				xAlign = StringAlignment.Center;
			else if (xAngle >= 90d && xAngle <= 270d)
				xAlign = StringAlignment.Far;

			yAlign = (xAngle >= 180d) ? StringAlignment.Far : StringAlignment.Near;

			// The label is the collection entry for that spoke, or in degrees with X data (8
			// spokes, xI 2 gives 90°), or otherwise a 1-based spoke number.
			if (elementCount != 0)
				sz = labels[xI];
			else if ((paint.m_flags & Internal.PaintMarkFlags.UseXData) != 0)
				sz = string.Format(paint.m_culture, "{0}°", xI * 360 / angles);
			else
				sz = string.Format(paint.m_culture, "{0}", xI + 1);

			// A label event may replace the text before it is drawn.
			sz = paint.GetAxisLabelFromEvent(paint.m_axisX, sz);
		    Internal.DrawText drawText = new Internal.DrawText(fontcolor, xAlign, yAlign);
			drawText.DrawString(paint.m_gx, font, sz, new Point(x, y));
			drawText.Dispose();
		}

		private bool DrawValueAxis(Internal.PaintMarkBase paint, int xClient, int yClient, int cx, int cy, double xStep, int angles)
		{
			double yMin = paint.m_minY;
			double yMax = paint.m_maxY;
			// False makes Paint skip plotting, so an empty or inverted range draws no data.
			if (yMin >= yMax)
				return false;

			Axis axis = paint.m_axisY;
			// A hidden axis, or hit testing, draws nothing here, yet plotting still goes ahead.
			if ((axis.Style & AxisStyles.Hide) != 0 || paint.m_bDetecting)
				return true;

			double yStep = axis.CurrentStep;
			// When no step has been laid out yet, the labels are laid out over length cy and the
			// step is read again; if it is still not positive, no rings are drawn.
			if (yStep <= 0d)
			{
				axis.LayoutLabels(paint.m_scaleInfo, paint.m_gx, cy, true);
				yStep = axis.CurrentStep;
			}

			if (!(yStep > 0d))
				return true;

			ValueFormat format = axis.LabelsFormat;
			Font font = axis.Font;
			bool monochrome = paint.IsStyle(ChartStyles.Monochrome);
			Internal.ILabelCollection labels = axis.GetActiveLabels();
			int nElements = labels.Count;
			Color textColor = monochrome ? Color.Black : axis.TextColor;
			GridLine gl = axis.Grids.Major;
			bool majorGrid = gl.Visible;
			Pen cPen = paint.CreatePen(gl, Internal.ElementColor.Grid);
			Internal.DrawText drawText = new Internal.DrawText(textColor, StringAlignment.Near, StringAlignment.Near);
			double yMultiplier = cx / (yMax - yMin);
			// Height of the formatted maximum, used to centre each ring label on its ring.
			int iHeight = paint.m_gx.MeasureString(format.FormatNumber(paint.m_maxY), font).ToSize().Height;
			int xPrev = 0, yPrev = 0;

			// Rings run from yMin + yStep up to yMax, with none at the centre; e.g. 0..100 with
			// step 25 gives rings at 25, 50, 75 and 100.
			for (double dValue = yMin + yStep; dValue <= yMax; dValue += yStep)
			{
				double xAngle = 270d;
				int radius = (int) ((dValue - yMin) * yMultiplier);

				// Each ring has angles + 1 corner points and is drawn with straight segments, even
				// in circular mode.
				for (int xI = 0; xI <= angles; xI++)
				{
					int x, y;
					GeometryUtils.GetEllipsePointRounded(xAngle, radius, radius, xClient, yClient, out x, out y);

					// The first corner carries the label and a small tick; later corners draw
					// segments only when the major grid is visible.
					if (xI == 0)
					{
						string sz;
						if (nElements == 0)
							sz = format.FormatNumber(dValue);
						else
							sz = labels[(int) GeometryUtils.RoundDownWithTolerance((dValue - yMin) / axis.LabelValue + 0.1)];

						sz = paint.GetAxisLabelFromEvent(axis, sz);
						drawText.DrawString(paint.m_gx, font, sz, new Point(x + 4, y - iHeight / 2));
						paint.m_gx.DrawLine(cPen, x - 2, y, x + 2, y);
					}
					else
					{
						if (!majorGrid)
							break;
						paint.m_gx.DrawLine(cPen, xPrev, yPrev, x, y);
					}

					xAngle += xStep;
					xPrev = x;
					yPrev = y;
				}
			}

			drawText.Dispose();
			cPen.Dispose();
			return true;
		}

		private bool DrawRadarPoint(Internal.PaintMarkBase paint,
			int x, int y,
			int xNext, int yNext,
			int series, int pt, int markerPoint,
			bool skipLine,
			int xClient, int yClient,
			ref int detectedSeries, ref int detectedPoint)
		{
			// The result is inverted: false means a hit was found, and true means drawing goes on.
			bool retVal = false;
			bool isDetecting = paint.m_bDetecting;

			// The link is a wedge from the segment to the centre when FillArea is set, and a line
			// when ShowLines is set; a hit on it records the series and markerPoint and sets
			// InBetween.
			if (!skipLine)
			{
				paint.SelectSeriesPointUIObject(series, pt);

				if (FillArea)
				{
					Point[] points = new Point[3];
					points[0].X = x;
					points[0].Y = y;
					points[1].X = xNext;
					points[1].Y = yNext;
					points[2].X = xClient;
					points[2].Y = yClient;
					paint.m_gx.FillPolygon(paint.m_brushFill, points);
				}

				if (ShowLines)
					paint.m_gx.DrawLine(paint.m_penBorder, x, y, xNext, yNext);

				if (isDetecting && paint.DetectCheck())
				{
					detectedSeries = series;
					detectedPoint = markerPoint;
					paint.m_flags |= Internal.PaintMarkFlags.InBetween;
					retVal = true;	// detected
					paint.ResetDetect();
				}
			}

			// A positive step marks every n-th point from 0, with 0 counting as 1. A negative step
			// shifts the index, e.g. -3 gives markers on points 1, 4 and 7.
			int index = pt;
			int markerStep;
			if (paint.m_attributesThis.markerStep >= 0)
				markerStep = Math.Max(paint.m_attributesThis.markerStep, (short) 1);
			else
			{
				markerStep = -paint.m_attributesThis.markerStep;
				index += markerStep - 1;
			}

			if (paint.m_attributesThis.markerShape != MarkerShape.None && (index % markerStep) == 0)
			{
				// When highlighting, the point's attributes are selected again and the pens and
				// brushes rebuilt before the marker is drawn.
				if ((paint.m_flags & (Internal.PaintMarkFlags.HighlightPoint | Internal.PaintMarkFlags.HighlightMarker)) != 0 &&
					paint.SelectPoint(paint.m_currentSeries, markerPoint, false))
					paint.CreateGDIObjects(true);

				paint.SelectSeriesPointUIObject(series, markerPoint);
				paint.DrawMarker(x, y, 0);

				if (isDetecting && paint.DetectCheck())
				{
					// A marker hit clears Detect and returns false right away.
					paint.m_flags &= ~Internal.PaintMarkFlags.Detect;
					detectedSeries = series;
					detectedPoint = markerPoint;
					return false;
				}
			}

			// During hit testing, false reports a line hit, and no point labels are drawn.
			if (isDetecting)
				return !retVal;

			paint.m_gx.CurrentObject = null;
			// markerPoint -1 draws no label; the second argument is true when the marker belongs
			// to a point other than pt.
			if (paint.m_attributesThis.pointLabels.visible && markerPoint != -1)
				paint.PaintCurrentPointLabel(new Point(x, y), markerPoint != pt);

			return true;
		}

		void Internal.IRequiresAmbient.SetAmbient(Internal.IAmbient iAmbient)
		{
			this.iAmbient = iAmbient;
		}

		/// <summary>
		/// Sets one of the graph 'flags'.
		/// </summary>
		/// <param name="flag">The flag.</param>
		/// <param name="on">Whether to turn this flag on or off.</param>
		private void SetFlag(RadarOptions flag, bool on)
		{
			// Changes only this bit and then requests a repaint.
			if (on) {
				options |= flag;
			} else {
				options &= ~flag;
			}
			DesignHost();
		}

		/// <summary>
		/// Forces a repaint of the control.
		/// </summary>
		private void DesignHost()
		{
			// Does nothing until an ambient host has been set.
			if ( iAmbient != null )
				iAmbient.Repaint(Internal.RepaintFlags.LegendAndCore);
		}

		/// <summary>
		/// Retrieves a string that represents that radar chart.
		/// </summary>
		/// <returns>The status string.</returns>
		public override string ToString()
		{
			return "Radar / Polar";
		}

		#endregion Methods 

		#region Properties (6) 

		/// <summary>
		/// Specifies whether lines connect the points.
		/// </summary>
		[DefaultValue(true),
		NotifyParentProperty(true),
		Internal.EldevexDescriptionAttribute("Radar.ShowLines")]
		public bool ShowLines
		{
			get
			{
				// Every option property reads its own bit from options; the setters go through
				// SetFlag.
				return (options & RadarOptions.ShowLines) != 0;
			}
			set
			{
				SetFlag(RadarOptions.ShowLines, value);
			}
		}

		/// <summary>
		/// Specifies whether the area enclosed by the points is filled.
		/// </summary>
		[DefaultValue(false),
		NotifyParentProperty(true),
		Internal.EldevexDescriptionAttribute("Radar.FillArea")]
		public bool FillArea
		{
			get
			{
				return (options & RadarOptions.FillArea) != 0;
			}
			set
			{
				SetFlag(RadarOptions.FillArea, value);
			}
		}

		/// <summary>
		/// Specifies whether the polar graph is displayed as a circle or a polygon.
		/// </summary>
		[DefaultValue(false),
		NotifyParentProperty(true)
		]
		public bool Circular
		{
			get
			{
				return (options & RadarOptions.Circular) != 0;
			}
			set
			{
				SetFlag(RadarOptions.Circular, value);
			}
		}

		/// <summary>
		/// Specifies whether the first and last points are connected.
		/// </summary>
		[DefaultValue(true),
		NotifyParentProperty(true)
		]
		public bool Closed
		{
			get
			{
				return (options & RadarOptions.Closed) != 0;
			}
			set
			{
				SetFlag(RadarOptions.Closed, value);
			}
		}

		/// <summary>
		/// Specifies whether the radar background is shaded.
		/// </summary>
		[DefaultValue(false),
		NotifyParentProperty(true)
		]
		public bool Shadows
		{
			get
			{
				return (options & RadarOptions.Shadows) != 0;
			}
			set
			{
				SetFlag(RadarOptions.Shadows, value);
			}
		}

		/// <summary>
		/// Specifies whether the points are plotted clockwise.
		/// </summary>
		[DefaultValue(true),
		NotifyParentProperty(true)
		]
		public bool Clockwise
		{
			get
			{
				return (options & RadarOptions.Clockwise) != 0;
			}
			set
			{
				SetFlag(RadarOptions.Clockwise, value);
			}
		}

		#endregion Properties 
	}
}
