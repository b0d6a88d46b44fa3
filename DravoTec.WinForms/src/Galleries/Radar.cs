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

		private MarkerShape lastMarkerShape;
		private int lastMarkerSize;
		private RadarOptions options;
		private Internal.IAmbient iAmbient;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Creates a new instance of the radar gallery.
		/// </summary>
		public Radar()
		{
			Reset();
		}

		#endregion Constructors 

		#region Methods (15) 

		private void Reset()
		{
			options = RadarOptions.Default2;
		}

		void Internal.IPersistable.Serialize(bool saving, Internal.IPersistBase iPersistBase)
		{
			// Boolean persistence stores each option as a separate named flag bit, and the bit
			// values here must match the RadarOptions bits. Other formats store the whole enum
			// against the Default2 default.
			if ((iPersistBase.Flags & PersFlags.Bool) != 0)
			{
				uint padw = (uint) options;
				padw = DrawingHelpers.SerializeFlags(iPersistBase, "ShowLines", padw, 1, true, true);
				padw = DrawingHelpers.SerializeFlags(iPersistBase, "FillArea", padw, 2, false, true);
				padw = DrawingHelpers.SerializeFlags(iPersistBase, "Circular", padw, 4, false, true);
				padw = DrawingHelpers.SerializeFlags(iPersistBase, "Closed", padw, 8, true, true);
				padw = DrawingHelpers.SerializeFlags(iPersistBase, "Clockwise", padw, 32, true, true);
				padw = DrawingHelpers.SerializeFlags(iPersistBase, "Shadows", padw, 16, false, true);
				options = (RadarOptions) padw;
			}
			else
				options = (RadarOptions) iPersistBase.Serialize(null, options, RadarOptions.Default2);
		}

		void Internal.IGalleryType.Reset()
		{
		}

		int Internal.IGalleryType.GetNumSeries(int nPoints)
		{
			return 1;
		}

		Internal.GalleryProp Internal.IGalleryType.GetProperties(int nSeries)
		{
            return Internal.GalleryProp.NeedPen | Internal.GalleryProp.Connected | Internal.GalleryProp.Marker |
                   Internal.GalleryProp.XY | Internal.GalleryProp.No3D | Internal.GalleryProp.NoCluster | Internal.GalleryProp.NoCrossTab;
		}

		object Internal.IGalleryType.GetAttr(int nSeries, Internal.GalleryAttribute a, object p, Internal.PaintMarkBase pj)
		{
			switch (a)
			{
				case Internal.GalleryAttribute.Reset:
					Reset();
					break;
                case Internal.GalleryAttribute.Highlight:
                    return Chart.GetPointAttributes(Gallery.Lines, p);
			}
			return null;
		}

		void Internal.IGalleryType.Paint(int nSeries, Internal.PaintMarkBase pj, out int nPriority, out int nTickFlags)
		{
			nPriority = 1;
			nTickFlags = 0;

			Internal.IData data = pj.m_scaleInfo.m_data;
			int pts = data.Points;
			Rectangle rcChart = pj.m_rcChart;

			//
			// Leave room for the labels of the X axis
			//
            if (pj.m_axisX.Visible)
            {
                Internal.ILabelCollection labels = pj.m_axisX.GetActiveLabels();
                Size labelSize;
                if (labels.Count == 0)
                {
                    string szText = string.Format(pj.m_culture, "{0}", pts);
                    labelSize = pj.m_gx.MeasureString(szText, pj.m_axisX.Font).ToSize();
                }
                else
                {
                    bool rotated;
                    labelSize = labels.GetTextExtent(pj.m_gx, pj.m_axisX.Font, false, out rotated);
                }
                // The rectangle shrinks by one label extent on each side so the angle labels drawn
                // at the rim stay inside the chart.
                rcChart.Inflate(-labelSize.Width, -labelSize.Height);
            }

			//
			// Get some variables
			//
			int xClient, yClient, cx, cy;
			DrawingHelpers.SquareAndCenter(ref rcChart, out xClient, out yClient, out cx, out cy, true);
			cx = Math.Max(cx,1);
			cy = Math.Max(cy,1);
			bool useXdata = (pj.m_flags & Internal.PaintMarkFlags.UseXData) != 0;

			double xStep;
			// A fixed axis step is taken as degrees per point. X data with an auto step defaults
			// to 45°. Otherwise the points split the full circle evenly.
			if (!pj.m_axisX.IsAutoStep)
				xStep = pj.m_axisX.Step;
			else if (useXdata)
				xStep = 45d;
			else
				xStep = 360d / pts;

			if (!Clockwise)
				xStep = -xStep;

			int angles = DrawRadar(pj, xClient, yClient, cx, cy, rcChart, xStep);
			if (!DrawValueAxis(pj, xClient, yClient, cx, cy, xStep, angles))
				return;

			// Without X data the first point sits at the top (-90°). With X data, the X value
			// itself is the angle from the right.
			double xAngle = useXdata ? 0d : -90d;
			bool detected = false;
			bool stop = false;
			int detectedSeries = 0, detectedPoint = 0;

			// The painter may hand the series in reverse order (first above last); all of them are drawn.
			for (int series = Math.Min(pj.m_firstSeries, pj.m_lastSeries); series <= Math.Max(pj.m_firstSeries, pj.m_lastSeries); ++series)
			{
				pj.m_currentSeries = series;
				pj.SelectSeries(series);

				if (pj.IsFlag(Internal.AttributesFlags.HideSeries))
					continue;

				bool firstHidden = false;
				int xA = 0, yA = 0, xAPrev = 0, yAPrev = 0, xFirst = 0, yFirst = 0;

				//
				// Get minimum and maximum values
				//
				double dLastValue = 0;
				double yMin = pj.m_minY;
				double yMax = pj.m_maxY;
				// Radius scale in pixels per data unit, where cx is the half-size after squaring.
				// For example, with cx = 100 and a range of 0..50, the value 25 maps to radius 50.
				// DrawValueAxis returns false first when yMin >= yMax, so this division never
				// reaches zero.
				double yMultiplier = cx / (yMax - yMin);

				//
				// Loop once per data point
				//
				for (int x = 0; x < pts; ++x)
				{
					pj.m_currentPoint = x;
					pj.BeginLoop();
					pj.CreateGDIObjects(true);
					// Once a hit is found, the next point stops the loop even in InBetween mode.
					// This gives one extra point to let a marker hit on the same point override a
					// segment hit.
					stop = detected;
					double dValue = pj.m_dValue;

					//
					// X Values provided: they are the angle of the point
					//
					if (useXdata)
						xAngle = Clockwise ? pj.m_dXValue : -pj.m_dXValue;

					GeometryUtils.NormalizeAngleDouble(ref xAngle);

					if (DataValues.IsHiddenValue(dValue))
					{
						if (x == 0)
							firstHidden = true;
						else if (!DataValues.IsHiddenValue(dLastValue) &&
							!DrawRadarPoint(pj, xAPrev, yAPrev, xA, yA, series, x, x - 1, true, xClient, yClient, ref detectedSeries, ref detectedPoint))
						{
							detected = true;
							if ((pj.m_flags & Internal.PaintMarkFlags.InBetween) == 0)
								stop = true;
							if (stop)
								break;
						}
					}
					else
					{
						// Values outside [yMin, yMax] are not plotted, but they still update
						// xAPrev/yAPrev below with the last computed position.
						if (dValue <= yMax && dValue >= yMin)
						{
							dValue -= yMin;
							int radius = (int) (dValue * yMultiplier);
							GeometryUtils.GetEllipsePointRounded(xAngle, radius, radius, xClient, yClient, out xA, out yA);

							//
							// The first time into the loop there is no link as xAPrev, yAPrev are
							// not valid. So we skip the draw and then on the next iteration the
							// draw occurs since xAPrev, yAPrev will be valid
							//
							if (x == 0 || DataValues.IsHiddenValue(dLastValue))
							{
								if (x == 0)
								{
									xFirst = xA;
									yFirst = yA;
								}
							}
							else if (!DrawRadarPoint(pj, xAPrev, yAPrev, xA, yA, series, x, x - 1, false, xClient, yClient, ref detectedSeries, ref detectedPoint))
							{
								detected = true;
								if ((pj.m_flags & Internal.PaintMarkFlags.InBetween) == 0)
									stop = true;
								if (stop)
									break;
							}
						}

						xAPrev = xA;
						yAPrev = yA;
						lastMarkerShape = pj.m_attributesThis.markerShape;
						lastMarkerSize = pj.m_attributesThis.markerSize;
						if (stop)
							break;
					}

					dLastValue = dValue;
					xAngle += xStep;
					pj.EndLoop(0, 0);
				}

				if (stop)
					break;

				// A series ending on a hidden value gets no closing segment and no last marker.
				if (DataValues.IsHiddenValue(dLastValue))
					continue;

				//
				// Draw the marker of the last point and, if closed, the link to the first one
				//
				pj.BeginLoop();
				pj.CreateGDIObjects(true);
				if (!Closed)
				{
					xFirst = xA;
					yFirst = yA;
				}

				// Draws the last point's marker and, when Closed, the link from the last point
				// back to the first. When the first value was hidden, firstHidden is true, so only
				// the marker is drawn.
				if (!DrawRadarPoint(pj, xA, yA, xFirst, yFirst, series, pj.m_currentPoint, pj.m_currentPoint, firstHidden, xClient, yClient, ref detectedSeries, ref detectedPoint))
				{
					detected = true;
					break;
				}

				pj.EndLoop(0, 0);

				// Point 0 never got its marker inside the loop, because its iteration only records
				// xFirst/yFirst. It is drawn here with markerPoint -1, which also suppresses its
				// point label. This is skipped when detecting or when the first value was hidden.
				if (!firstHidden && !pj.m_bDetecting && Closed)
				{
					pj.m_currentPoint = 0;
					pj.SelectPoint(series, 0, true);
					pj.BeginLoop();
					pj.CreateGDIObjects(true);
					DrawRadarPoint(pj, xFirst, yFirst, xFirst, yFirst, series, 0, -1, true, xClient, yClient, ref detectedSeries, ref detectedPoint);
					pj.EndLoop(0, 0);
				}
			}

			if (detected)
			{
				pj.m_currentSeries = detectedSeries;
				pj.m_currentPoint = detectedPoint;
				nPriority = 0;
				nTickFlags = 0;
			}
			else
			{
				// Every series was drawn in this one call, so only the value the caller's EndLoop
				// takes is left and the painter's loop ends; skipped when a hit was found, because
				// the caller then reads the detected series and point instead.
				pj.m_nValues = 1;
				pj.m_currentPoint = pj.m_lastPoint;
			}
		}

		private int DrawRadar(Internal.PaintMarkBase pj, int xClient, int yClient, int cx, int cy, Rectangle rcChart, double xStep)
		{
			Axis axis = pj.m_axisX;
			bool monochrome = pj.IsStyle(ChartStyles.Monochrome);
			Point[] points = new Point[3];
			points[0].X = xClient;
			points[0].Y = yClient;
			bool circular = Circular;
			bool shadows = Shadows;
			Color clrInside = pj.InsideColor;
			// This is the number of grid spokes. For example, 8 points with an auto step gives
			// 360/8 = 45 degrees and 8 angles. A user step that does not divide 360 evenly
			// truncates, so the last sector falls short of a full turn.
			int angles = (int) Math.Abs(360d / xStep);
			int add_red = 0;
			int add_green = 0;
			int add_blue = 0;

			// The shading divides each colour channel into angles+1 slices. The colour darkens
			// over the first half of the sectors and lightens back over the rest, so the ring is
			// symmetric. Fully transparent or monochrome charts drop the shading.
			if (shadows && clrInside.A != 0 && !monochrome)
			{
				add_red = clrInside.R / (angles+1);
				add_green = clrInside.G / (angles+1);
				add_blue = clrInside.B / (angles+1);
			}
			else
				shadows = false;

			SolidBrush cSolid = new SolidBrush(clrInside);
			Pen cPenInner = pj.m_axisX.Line.CreatePen(Color.Empty);
			Pen cPenOuter = pj.m_axisY.Line.CreatePen(Color.Empty);

			if (circular && !pj.m_bDetecting)
			{
				if (!shadows)
					pj.m_gx.FillEllipse(cSolid, rcChart.Left, rcChart.Top, cx * 2, cy * 2);
				pj.m_gx.DrawEllipse(cPenInner, rcChart.Left, rcChart.Top, cx * 2, cy * 2);
			}

			GridLine gl = axis.Grids.Major;
			bool majorGrid = gl.Visible;
			Pen cPen = null;		// Axis grid pen
			if (majorGrid)
				cPen = pj.CreatePen(gl, Internal.ElementColor.Grid);

			Internal.ILabelCollection labels = axis.GetActiveLabels();
			int nElements = labels.Count;
			int elementFirst = axis.FirstLabel;
			Font font = axis.Font;
			Color fontColor = monochrome ? Color.Black : axis.TextColor;
			double xAngle = ((pj.m_flags & Internal.PaintMarkFlags.UseXData) != 0) ? 0d : 270d;
			int labelStep = axis.IsAutoStep ? 1 : (int) axis.Step;
			Color clrSolid = clrInside;
			Brush brush = cSolid;
			pj.m_gx.CurrentObject = null;

			int xA, yA, xB, yB;
			GeometryUtils.GetEllipsePointRounded(xAngle, cx, cy, xClient, yClient, out xA, out yA);

			for (int xI = 0; xI < angles; xI++)
			{
				bool showLabel = !pj.m_bDetecting && axis.Visible &&
					((xI + 1 + (labelStep - elementFirst)) % labelStep == 0);
				if (showLabel)
					Drawlabels(pj, angles, labels, nElements, font, fontColor, xA, yA, xAngle, xI);

				xAngle += xStep;
				GeometryUtils.NormalizeAngleDouble(ref xAngle);
				GeometryUtils.GetEllipsePointRounded(xAngle, cx, cy, xClient, yClient, out xB, out yB);
				points[1].X = xA;
				points[1].Y = yA;
				points[2].X = xB;
				points[2].Y = yB;
				// Counter-clockwise drawing walks the angles in the opposite direction. Swapping
				// keeps the triangle vertex order consistent with the drawing direction.
				if (Clockwise)
					DrawingHelpers.SwapPoints(ref points[1], ref points[2]);
				xA = xB;
				yA = yB;

				if (!pj.m_bDetecting)
				{
					if (shadows)
						brush = new SolidBrush(clrSolid);

					if (!circular)
					{
						pj.m_gx.FillPolygon(brush, points);
						pj.m_gx.DrawLine(cPenInner, points[1].X, points[1].Y, points[2].X, points[2].Y);
					}
					else if (shadows)
						pj.m_gx.FillPie(brush, rcChart, (float)(xAngle - xStep), (float)xStep);

					if (shadows)
						brush.Dispose();

					// The first spoke uses the Y axis line pen, and the others use the grid pen.
					// Spokes are drawn only at labelled angles.
					if ((xI == 0 || majorGrid) && showLabel)
						pj.m_gx.DrawLine((xI == 0) ? cPenOuter : cPen, xClient, yClient, xA, yA);
				}

				if (shadows)
				{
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
			return angles;
		}

		private static void Drawlabels(Internal.PaintMarkBase pj, int angles, Internal.ILabelCollection labels, int elementCount, Font font, Color fontcolor, int x, int y, double xAngle, int xI)
		{
			StringAlignment xAlign = StringAlignment.Near;
			StringAlignment yAlign = StringAlignment.Near;
			string sz;

			// Labels at the top and bottom are centred, and labels on the left half are
			// right-aligned, so the text sits outside the grid. Labels in the lower half (angle >=
			// 180) hang above their anchor point.
			if (xAngle == 270d || xAngle == 90d)
				xAlign = StringAlignment.Center;
			else if (xAngle >= 90d && xAngle <= 270d)
				xAlign = StringAlignment.Far;

			yAlign = (xAngle >= 180d) ? StringAlignment.Far : StringAlignment.Near;

			if (elementCount != 0)
				sz = labels[xI];
			else if ((pj.m_flags & Internal.PaintMarkFlags.UseXData) != 0)
				sz = string.Format(pj.m_culture, "{0}°", xI * 360 / angles);
			else
				sz = string.Format(pj.m_culture, "{0}", xI + 1);

			sz = pj.GetAxisLabelFromEvent(pj.m_axisX, sz);
		    Internal.DrawText drawText = new Internal.DrawText(fontcolor, xAlign, yAlign);
			drawText.DrawString(pj.m_gx, font, sz, new Point(x, y));
			drawText.Dispose();
		}

		private bool DrawValueAxis(Internal.PaintMarkBase pj, int xClient, int yClient, int cx, int cy, double xStep, int angles)
		{
			double yMin = pj.m_minY;
			double yMax = pj.m_maxY;
			// An empty or inverted value range leaves nothing to scale, and Paint skips plotting
			// entirely.
			if (yMin >= yMax)
				return false;

			Axis axis = pj.m_axisY;
			if ((axis.Style & AxisStyles.Hide) != 0 || pj.m_bDetecting)
				return true;

			double yStep = axis.CurrentStep;
			// If no step has been laid out yet, it is computed against the radius cy. If the step
			// is still not positive (this also covers NaN), the rings are skipped but series are
			// still plotted.
			if (yStep <= 0d)
			{
				axis.LayoutLabels(pj.m_scaleInfo, pj.m_gx, cy, true);
				yStep = axis.CurrentStep;
			}

			if (!(yStep > 0d))
				return true;

			ValueFormat format = axis.LabelsFormat;
			Font font = axis.Font;
			bool monochrome = pj.IsStyle(ChartStyles.Monochrome);
			Internal.ILabelCollection labels = axis.GetActiveLabels();
			int nElements = labels.Count;
			Color textColor = monochrome ? Color.Black : axis.TextColor;
			GridLine gl = axis.Grids.Major;
			bool majorGrid = gl.Visible;
			Pen cPen = pj.CreatePen(gl, Internal.ElementColor.Grid);
			Internal.DrawText drawText = new Internal.DrawText(textColor, StringAlignment.Near, StringAlignment.Near);
			double yMultiplier = cx / (yMax - yMin);
			int iHeight = pj.m_gx.MeasureString(format.FormatNumber(pj.m_maxY), font).ToSize().Height;
			int xPrev = 0, yPrev = 0;

			for (double dValue = yMin + yStep; dValue <= yMax; dValue += yStep)
			{
				double xAngle = 270d;
				int radius = (int) ((dValue - yMin) * yMultiplier);

				// This runs to angles inclusive so the ring polygon closes back on its starting
				// spoke. Without the major grid only the tick at the first spoke is drawn.
				for (int xI = 0; xI <= angles; xI++)
				{
					int x, y;
					GeometryUtils.GetEllipsePointRounded(xAngle, radius, radius, xClient, yClient, out x, out y);

					if (xI == 0)
					{
						string sz;
						if (nElements == 0)
							sz = format.FormatNumber(dValue);
						else
							sz = labels[(int) GeometryUtils.RoundDownWithTolerance((dValue - yMin) / axis.LabelValue + 0.1)];

						sz = pj.GetAxisLabelFromEvent(axis, sz);
						drawText.DrawString(pj.m_gx, font, sz, new Point(x + 4, y - iHeight / 2));
						pj.m_gx.DrawLine(cPen, x - 2, y, x + 2, y);
					}
					else
					{
						if (!majorGrid)
							break;
						pj.m_gx.DrawLine(cPen, xPrev, yPrev, x, y);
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

		private bool DrawRadarPoint(Internal.PaintMarkBase pj,
			int x, int y,
			int xNext, int yNext,
			int series, int pt, int markerPoint,
			bool skipLine,
			int xClient, int yClient,
			ref int detectedSeries, ref int detectedPoint)
		{
			bool retVal = false;
			bool isDetecting = pj.m_bDetecting;

			if (!skipLine)
			{
				pj.SelectSeriesPointUIObject(series, pt);

				if (FillArea)
				{
					Point[] points = new Point[3];
					points[0].X = x;
					points[0].Y = y;
					points[1].X = xNext;
					points[1].Y = yNext;
					points[2].X = xClient;
					points[2].Y = yClient;
					pj.m_gx.FillPolygon(pj.m_brushFill, points);
				}

				if (ShowLines)
					pj.m_gx.DrawLine(pj.m_penBorder, x, y, xNext, yNext);

				// A line or fill hit switches on InBetween mode and reports the segment under the
				// earlier point.
				if (isDetecting && pj.DetectCheck())
				{
					detectedSeries = series;
					detectedPoint = markerPoint;
					pj.m_flags |= Internal.PaintMarkFlags.InBetween;
					retVal = true;	// detected
					pj.ResetDetect();
				}
			}

			int index = pt;
			int markerStep;
			// A positive marker step draws every nth marker, with a minimum of 1. A negative step
			// shifts the index by step-1, so the first drawn marker is at point |step|-1 instead
			// of 0.
			if (pj.m_attributesThis.markerStep >= 0)
				markerStep = Math.Max(pj.m_attributesThis.markerStep, (short) 1);
			else
			{
				markerStep = -pj.m_attributesThis.markerStep;
				index += markerStep - 1;
			}

			if (pj.m_attributesThis.markerShape != MarkerShape.None && (index % markerStep) == 0)
			{
				if ((pj.m_flags & (Internal.PaintMarkFlags.HighlightPoint | Internal.PaintMarkFlags.HighlightMarker)) != 0 &&
					pj.SelectPoint(pj.m_currentSeries, markerPoint, false))
					pj.CreateGDIObjects(true);

				pj.SelectSeriesPointUIObject(series, markerPoint);
				pj.DrawMarker(x, y, 0);

				// A marker hit clears the Detect flag and returns false so the caller stops. It
				// takes priority over any segment hit recorded above.
				if (isDetecting && pj.DetectCheck())
				{
					pj.m_flags &= ~Internal.PaintMarkFlags.Detect;
					detectedSeries = series;
					detectedPoint = markerPoint;
					return false;
				}
			}

			// While detecting, the method returns false when a segment was hit so the caller
			// records it. Point labels are never painted during detection.
			if (isDetecting)
				return !retVal;

			pj.m_gx.CurrentObject = null;
			if (pj.m_attributesThis.pointLabels.visible && markerPoint != -1)
				pj.PaintCurrentPointLabel(new Point(x, y), markerPoint != pt);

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
