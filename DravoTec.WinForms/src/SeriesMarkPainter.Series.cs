/*
 * Paints each chart series and labels its percentages. DrawSeriesLabels either tiles the visible
 * series into a grid of cells, one small chart per cell with its title above, or paints all of
 * them in one area. For each paint it calls ComputeClusterRect to set m_rcChart and the depth
 * values, then runs PaintGallery between Prepare3DEngine and Restore3DEngine.
 * ComputeAccumulatedValue turns each point's Y into a stacked running total held in m_dAcumMin and
 * m_dAcumMax, which ResetAccumulators and SetupPane zero. PrepareSeriesAttributes and
 * ApplySeriesAttributes build a cloned attribute set per series and switch the axes. The
 * percentage helpers build label text such as "name: 25.6%" in one reused StringBuilder.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

using DravoTec.WinForms;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : DravoTec.WinForms.Internal.PaintMarkBase
	{
        /// <summary>
        /// With no accumulate flags m_dValue is the raw Y. Otherwise negative and positive values
        /// stack on separate totals, so values 3, -2, 4 give m_dValue 3, -2, 7. With the Percentage
        /// gallery property every value is made positive and lands on the max side.
        /// </summary>
        void ComputeAccumulatedValue()
		{
			if ((m_flags & Internal.PaintMarkFlags.UseXData) != 0)
			{
			    // X is read only when Prepare3DEngine has set UseXData.
			    m_dXValue = m_scaleInfo.m_data.X[m_currentSeries, m_currentPoint];
			}

			if (m_nAccumulate == 0)
			{
				m_dValue = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
			}
			else
			{
				m_dMarkerValue = DataValues.NormalizeValue(m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint]);
				if ((m_dwTypeProp & Internal.GalleryProp.Percentage) != 0)
				{
					m_dMarkerValue= Math.Abs(m_dMarkerValue);
				}
				if ((m_nAccumulate & Internal.ACCUMFLAG.ReplacePercentage) != 0)
				{
					// A zero total leaves the value unscaled instead of dividing by zero. With a
					// total of 10, a value of 3 becomes 0.3.
					if (m_dTotalValue != 0)
					{
						m_dMarkerValue/= m_dTotalValue;
					}
				}
				if (m_dMarkerValue< 0)
				{
                    m_dAcumMin += m_dMarkerValue;
                    m_dValue = m_dAcumMin;
				}
				else
				{
                    m_dAcumMax += m_dMarkerValue;
                    m_dValue = m_dAcumMax;
				}
			}
		}

        /// <summary>
        /// Must be paired with Restore3DEngine around PaintGallery. For a No3D gallery drawn while
        /// Show3D is set, it swaps in a plain engine and clears Show3D until the restore.
        /// </summary>
        void Prepare3DEngine()
		{
			// Cleared first so a swap from an earlier series is never restored a second time.
			savedEngine3D = null;
			if (m_scaleInfo.m_data.X.HasData && (m_dwTypeProp & Internal.GalleryProp.XY) != 0)
			{
                // use X-Data
				m_flags |= Internal.PaintMarkFlags.UseXData;
			}
			else
			{
				m_flags &= ~Internal.PaintMarkFlags.UseXData;
			}
			if ((m_dwTypeProp & Internal.GalleryProp.No3D) != 0 && IsFlag(Internal.AttributesFlags.Show3D))
			{
                // remove temporarily 3D
				savedEngine3D = m_engine3D;
				m_engine3D = Internal.Engine3D.CreatePlain();
				m_attributesThis.flags &= ~Internal.AttributesFlags.Show3D;
			}
		}

        void Restore3DEngine()
		{
			if (savedEngine3D != null)
			{
                // use 3D
				m_attributesThis.flags |= Internal.AttributesFlags.Show3D;
				m_engine3D = savedEngine3D;
			}
		}

		public void DrawSeriesLabels()
		{
			if (m_scaleInfo.m_visibleSeriesCount == 0)
			{
				return;
			}

			DravoTec.WinForms.Internal.ILabelCollection labels = null;
			if (dataSeries.HasSeriesAttributes)
			{
				labels = dataSeries.Series;
			}

			Color textColor;
			if (IsStyle(ChartStyles.Monochrome))
			{
				textColor = Color.Black;
			}
			else
			{
				textColor = this.GetElementColor(Internal.ElementColor.Grid, Color.Empty);
			}

			DravoTec.WinForms.Internal.DrawText drawText = new DravoTec.WinForms.Internal.DrawText(textColor, StringAlignment.Center, StringAlignment.Center);

			// Grid mode is used only with more than one visible series, and only when the gallery
			// takes one series or the chart is multi-gallery.
			if (m_scaleInfo.m_visibleSeriesCount > 1 &&
				((m_scaleInfo.m_dwTypeProp & Internal.GalleryProp.OneSeries) != 0 || IsMulti(Internal.MultiFlag.Gallery)))
			{
				int columns = CalcColumnCount();
				int cellIndex = 0;
				m_currentSeries = m_scaleInfo.m_firstSeries;

				while (m_currentSeries <= m_scaleInfo.m_lastSeries)
				{
					// Narrowing the first and last series to the current one makes PaintGallery
					// draw just this series into its cell.
					m_lastSeries = m_firstSeries = m_currentSeries;
					SelectSeries(m_currentSeries);

					if (!IsFlag(Internal.AttributesFlags.HideSeries))
					{
						// The returned inflateY is the top margin of the cell, used below as the
						// height of the title band above the cell's chart rectangle.
						int labelHeight = ComputeClusterRect(columns, cellIndex, m_attributesThis.volume);
						Prepare3DEngine();
						int px, py;
						PaintGallery(out px, out py);
						Restore3DEngine();

						if (labels != null && labels.Count != 0)
						{
							string title = labels[m_currentSeries];

							Rectangle titleRect = new Rectangle( 
								m_rcChart.X, 
								m_rcChart.Y - labelHeight,
								m_rcChart.Width,
								labelHeight);

                            drawText.DrawString(m_gx, m_labelFont, title, ref titleRect);
						}

						// Only series that are not hidden take a cell, so a hidden series leaves
						// no gap in the grid.
						cellIndex++;
					}

					// The loop advances by the number of series the gallery consumes, so a gallery
					// that needs several series fills one cell.
					m_currentSeries += m_attributesThis.GetReqSeries();
				}
			}
			else
			{
				m_firstSeries = m_scaleInfo.m_firstSeries;
				m_currentSeries = m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				
				// An index of -1 makes ComputeClusterRect use the whole chart rectangle with no
				// shrinking.
				ComputeClusterRect(1, -1, 100);
				SelectSeries(m_currentSeries);
                Prepare3DEngine();
                int px, py;
				PaintGallery(out px, out py);
                Restore3DEngine();
			}

			// The current UI object is cleared so that later drawing is not tied to the last
			// series.
			m_gx.CurrentObject = null;
			drawText.Dispose();
		}

		/// <summary>
		/// Example: 6 visible series, depth 1, chart 400x200 gives count 6 and aspect 2. Then
		/// ceil(sqrt(12)) = 4 columns and rows = (6+3)/4 = 2. Since 2*3 &gt;= 6 still fits, this
		/// returns 3 columns, a 3x2 grid.
		/// </summary>
		int CalcColumnCount()
		{
			double aspectRatio;
			int count, columns, rows;

			aspectRatio = (double)m_scaleInfo.m_rcChart.Width / m_scaleInfo.m_rcChart.Height;
			count = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
			columns = (int)Math.Ceiling(Math.Sqrt(count * aspectRatio));
			rows = (count + columns - 1) / columns;
			if (rows * (columns - 1) >= count)
			{
				columns--;
			}
			return columns;
		}

        /// <summary>
        /// Cell bounds come from MultiplyDivide. With width 600 and 3 columns, column 1 spans
        /// left+200 to left+400. With volume 80 each side shrinks by 600*20/(200*3) = 20 px.
        /// Returns inflateY, which is 0 for the whole-chart case.
        /// </summary>
        int ComputeClusterRect(int columns, int index, int volume)
		{
			int rows = 0;
			int inflateY = 0;
			Internal.RECT viewRect = new Internal.RECT();

			int count;
			count = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;

			if (index < 0)
			{
				viewRect = m_scaleInfo.m_rcControl;
				m_rcChart = (Rectangle)m_scaleInfo.m_rcChart;
				inflateY = 0;
			}
			else
			{
				rows = (count + columns - 1) / columns;
				// An index past the last cell is clamped into the last cell.
				if (index >= columns * rows)
				{
					index = columns * rows - 1;
				}

				int width;
				int height;
				width = m_scaleInfo.m_rcChart.Width;
				height = m_scaleInfo.m_rcChart.Height;

				int column;
				int row;
				column = index % columns;
				row = index / columns;

				int inflateX;
				inflateX = DrawingHelpers.MultiplyDivide(width, 100 - volume, 200 * columns);
				inflateY = DrawingHelpers.MultiplyDivide(height, 100 - volume, 200 * rows);

				viewRect = new Internal.RECT(
					m_scaleInfo.m_rcChart.left + DrawingHelpers.MultiplyDivide(width, column, columns), m_scaleInfo.m_rcChart.top  + DrawingHelpers.MultiplyDivide(height, row, rows), 
					m_scaleInfo.m_rcChart.left + DrawingHelpers.MultiplyDivide(width, column + 1, columns), m_scaleInfo.m_rcChart.top  + DrawingHelpers.MultiplyDivide(height, row + 1, rows));
				m_rcChart = (Rectangle)viewRect;
				m_rcChart.Inflate(
					-inflateX, 
					-inflateY);
			}

			m_scaleInfo.m_zDesp = 0;
            if (IsFlag(Internal.AttributesFlags.Show3D))
            {
                // Depth is a percentage of the chart width: width 400 and depth value 20 give 80.
                // When not rotated, this becomes 80/1.35355 = 59, and the shift is
                // (int)(59*0.35355) = 20, truncated by the casts.
                m_scaleInfo.m_zMax = DrawingHelpers.MultiplyDivide(m_rcChart.Width, m_nDepthVal, 100);
                if (!m_engine3D.Rotated)
                {
                    m_scaleInfo.m_zMax = (int)(m_scaleInfo.m_zMax / 1.35355);
                    m_scaleInfo.m_zDesp = (int)(m_scaleInfo.m_zMax * 0.35355);
                }
				Internal.RECT chartRect = new Internal.RECT(
                    m_rcChart.Left, m_rcChart.Top, m_rcChart.Right, m_rcChart.Bottom);
				m_engine3D.SelectView(ref viewRect, ref chartRect, 0, m_scaleInfo.m_zMax);
            }
            else
        	{
                m_scaleInfo.m_zMax = 0;
            }

			// The Y range is read again after m_rcChart changes, so scaling matches the new cell.
			m_axisY.GetScaledRange(out m_minY, out m_maxY, true);

			return inflateY;
		}

        /// <summary>
        /// Fills a PercLabelInfo that later calls reuse. Decimals of 1 give format "f1". The sample
        /// width comes from the text for 100% (value 1, no point name). When the legend is hidden,
        /// the width of the widest point name is added to it.
        /// </summary>
        public override void InitPercentageLabel(out Internal.PercLabelInfo info)
        {
            info = new Internal.PercLabelInfo();

            info.m_sb = new System.Text.StringBuilder(128);
            info.m_sFormat = string.Concat("f", m_axisY.GetActiveFormat().Decimals);

            info.m_pLabel = m_axisX.GetActiveLabels();

            info.m_nLabelCount = info.m_pLabel.Count;

			LayoutPointLabels(true);

			if (m_attributesThis.pointLabels.visible)
			{
                info.m_szSizeLabel = m_gx.MeasureString(FormatPercentageText(info, 1, -1), m_labelFont).ToSize();

                if (!IsLegendVisible())
                {
                    Size labelSize = Size.Empty;

				    if (info.m_nLabelCount == 0)
				    {
                        if (m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared)
                        {
                            labelSize = m_axisX.MeasureLabels(m_gx, m_labelFont, true);
                        }
				    }
                    else
                    {
                        bool extent;
                        labelSize = info.m_pLabel.GetTextExtent(m_gx, m_labelFont, false, out extent);
                    }

                    // labelSize stays empty unless point labels or shared X data give the point
                    // names, so in every other case nothing is added.
                    info.m_szSizeLabel.Width += labelSize.Width;
                }
			}
        }

        /// <summary>
        /// A custom point-label format returns early and uses the current series and point, not the
        /// value passed in. Otherwise the shared builder is emptied and reused. A name prefix is
        /// added only for a real point index while the legend is hidden. For example, 0.256 with
        /// "f1" gives "Name: 25.6%".
        /// </summary>
        string FormatPercentageText(Internal.PercLabelInfo info, double value, int pointIndex)
        {
            System.Text.StringBuilder sb;
            if (m_attributesThis.pointLabels.format != null)
			{
				return dataSeries.GetInfoString(m_attributesThis.pointLabels.format, DravoTec.WinForms.HitType.LabelText, m_currentSeries, m_currentPoint, 0);
			}
			else
			{
				sb = info.m_sb;
				sb.Length = 0;
			}

			if (pointIndex >= 0 && !IsLegendVisible())
			{
				if (info.m_nLabelCount != 0)
				{
					sb.Append(info.m_pLabel[pointIndex]);
				}
				else if (m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared)
				{
					sb.Append(m_axisX.GetActiveFormat().FormatNumber(m_scaleInfo.m_data.X[pointIndex]));
				}
			}

			if (m_attributesThis.pointLabels.visible)
			{
				if (sb.Length != 0)
				{
					sb.Append(": ");
				}

				// The value arrives as a fraction and is shown as a percent.
				value*= 100;
				sb.Append(value.ToString(info.m_sFormat, m_culture));
				sb.Append("%");
			}

            return sb.ToString();
        }

        public override string GetPercentageLabel(Internal.PercLabelInfo info, double value)
        {
            return FormatPercentageText(info, value, m_currentPoint);
        }

		void ResetAccumulators()
		{									
			// Only per-series accumulation restarts here. It also caches the series total and its
			// positive and negative parts for percentage scaling.
			if ((m_nAccumulate & Internal.ACCUMFLAG.PerSeries) != 0)
			{
				m_dAcumMin = m_dAcumMax = 0d;

				m_dTotalSeries = m_scaleInfo.m_data.GetSeriesTotal(m_currentSeries, out m_dTotalSeriesP, out m_dTotalSeriesN);
			}
		}

		/// <summary>
		/// m_attributesThis is replaced only when ApplyAttributeAt reports a change. The
		/// accumulators are reset either way.
		/// </summary>
		void ApplySeriesAttributes(int series)
		{
		    if (dataSeries.HasSeriesAttributes)
		    {
				cloneAttributes = baseAttributes.GetClone();
				if (dataSeries.Series.ApplyAttributeAt(series, cloneAttributes))
				{
					m_attributesThis = cloneAttributes;
					ApplyGalleryProp(m_attributesThis.typeProp);
				}
		    }

            ResetAccumulators();
		}

		void PrepareSeriesAttributes(int series)
		{						
			// The mask is captured before cloneAttributes is replaced, so multiMaskCombined ORs
			// the previous series' mask with the new one.
			Internal.MultiFlag previousMask = cloneAttributes.multiMask;
			bool eachSeries = !IsFlag(Internal.AttributesFlags.EachBar);

			if (dataSeries.HasSeriesAttributes)
			{
				cloneAttributes = baseAttributes.GetClone();

				if (eachSeries)
				{
					int position = series;
					if (dataSeries.Series.Count > 0)
					{
						// Colours follow the series' OriginalPosition rather than its current
						// index when positions are known.
						position = dataSeries.GetSeriesAttributes(series).OriginalPosition;
					}
					ApplySeriesColors(cloneAttributes, position);
				}

				dataSeries.Series.ApplyAttributeAt(series, cloneAttributes);
				// Marker size is converted from logical to physical units.
				cloneAttributes.markerSize = (short)m_scaleInfo.LogicalToPhysical(cloneAttributes.markerSize);

				// A gallery that is not stacked forces stacking off, whatever the series
				// attributes said.
				if ((cloneAttributes.typeProp & Internal.GalleryProp.Stacked) == 0)
				{
					cloneAttributes.stacked = Stacked.No;
				}
			}
			else
			{
				// Without series attributes, a fresh clone is taken only when highlighting.
				// Otherwise the existing cloneAttributes object is recoloured in place.
				if ((m_flags & Internal.PaintMarkFlags.HighlightSeries) != 0)
				{
					cloneAttributes = baseAttributes.GetClone();
				}

				if (eachSeries)
				{
					ApplySeriesColors(cloneAttributes, series);
				}
			}

            ApplyMonochrome(cloneAttributes);
            m_attributesThis = cloneAttributes;
            m_attributesThis.seriesIndex = series;

			if ((m_flags & Internal.PaintMarkFlags.HighlightSeries) != 0)
			{
				// DIM unselected series
				this.DimOrHighlight(series, -2, false);
			}

            ApplyGalleryProp(m_attributesThis.typeProp);
			// The axes switch per series, so later scaling uses this series' own X and Y axes.
			m_axisX = m_attributesThis.axisX;
			m_axisY = m_attributesThis.axisY;

			multiMaskCombined = previousMask | cloneAttributes.multiMask;

			m_currentSeriesAttributes = series;
		}

		/// <summary>
		/// Saves the cluster and side counters of lastPane. When this series' Y axis lives in
		/// another pane, it loads that pane's counters, depth and side-by-side (each at least 1), Y
		/// pixel limits, bounds and clip region. It also zeroes the stack totals so stacking never
		/// carries across panes.
		/// </summary>
		void SetupPane(int lastPane)
		{
			if (clusterInfos != null)
			{
				clusterInfos[lastPane].side = m_nSide;
				clusterInfos[lastPane].cluster = m_nCluster;

				int pane = m_axisY.GetPane().Index;
				if (pane != lastPane)
				{
					m_dAcumMin = m_dAcumMax = 0d;
					m_nDepth = Math.Max(
										 m_scaleInfo.m_paneInfo[pane].depth, 
										 1);
					m_nSideBySide = Math.Max(
										 m_scaleInfo.m_paneInfo[pane].sideBySide, 
										 1);
					m_nSide = clusterInfos[pane].side;
					m_nCluster = clusterInfos[pane].cluster;
					// m_ySign flips the pane offsets to match the direction of the Y axis.
					m_minYPix = m_scaleInfo.m_minYPix + m_scaleInfo.m_ySign*paneOffsets[pane].OffsetFromMin;
					m_maxYPix = m_scaleInfo.m_maxYPix - m_scaleInfo.m_ySign*paneOffsets[pane].OffsetFromMax;
					m_rcThisPane = m_scaleInfo.m_paneInfo[pane].bounds;

					SetClipRegion(m_rcThisPane);
				}
			}
		}

        public override void SelectSeriesPointUIObject(int series, int point)
        {
        }


        public override void SelectSeriesUIObject(int series)
        {
			object seriesObject = null;
		    if (dataSeries.HasSeriesAttributes)
		    {
				seriesObject = dataSeries.Series.GetAttributesAt(series);
		    }

		    if (seriesObject != null)
		    {
				m_gx.CurrentObject = seriesObject;
		    }
		    else
		    {
				// The fallback calls SelectSeriesPointUIObject, which does nothing here, so the
				// current object is left unchanged.
				SelectSeriesPointUIObject(series, -1);
		    }
        }

        public override void SelectPointUIObject(int point)
        {
			object pointObject = null;
            // The point index is mapped through GetPointIndex before the point lookup.
            point = m_scaleInfo.m_data.GetPointIndex(point);
		    if (dataSeries.ShouldSerializePoint())
		    {
			    pointObject = dataSeries.Points.Find(-1, point);
		    }

		    if (pointObject != null)
		    {
			    m_gx.CurrentObject = pointObject;
		    }
		    else
		    {
				SelectSeriesPointUIObject(-1, point);
		    }
        }

	}
}
