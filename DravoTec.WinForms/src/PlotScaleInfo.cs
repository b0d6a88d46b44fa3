/*
 * Lays out a chart's plot area: it works out the margins around the plot, the pixel rectangle,
 * wall and depth positions for 3D, point spacing, and the order in which series and points are
 * drawn. Work is driven by the shared m_pendingUpdates bits: PaintScale runs CalculateScale only
 * while InitScale is pending, and each helper clears the bit for the step it finishes, so repeated
 * calls redo only what was marked. CalculateScale runs the helpers in a fixed order, because later
 * steps read the rectangle, depth and mark count that earlier ones store in fields. RefreshScale
 * is the separate path that binds and reloads data before any layout.
 */
using System;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using System.Drawing;
using System.Windows.Forms;


namespace DravoTec.WinForms
{
	/// <summary>
	/// Scale information used to lay out the plot area of a chart.
	/// </summary>
	sealed internal class PlotScaleInfo: ScaleInfoBase
	{
		/// <summary>
		/// Chart whose series, axes, panes and settings this scale reads; set once by the
		/// constructor and used by every method below.
		/// </summary>
		Chart chart;
		/// <summary>Margins around the plot area, in logical units, worked out by the layout.</summary>
		RECT plotMargins;

		/// <summary>
		/// PlotScaleInfo class constructor.
		/// </summary>
		/// <param name="chart">Target chart.</param>
		internal PlotScaleInfo (Chart chart)
			: base() 
		{
			this.chart = chart;
			// Every step is marked pending (all four margins, InitScale, Layout), so the first
			// PaintScale computes margins and scale from scratch.
			m_nLogX = m_nLogY = 0;
			m_nScrollPos = 0;
			m_xyDist = 0;
			m_zMax = 0;
			m_nRemainder = 0;
			m_pendingUpdates = DravoTec.WinForms.Internal.RepaintFlags.PlotAreaLeft | DravoTec.WinForms.Internal.RepaintFlags.PlotAreaTop
				| DravoTec.WinForms.Internal.RepaintFlags.PlotAreaRight | DravoTec.WinForms.Internal.RepaintFlags.PlotAreaBottom
				| DravoTec.WinForms.Internal.RepaintFlags.InitScale | DravoTec.WinForms.Internal.RepaintFlags.Layout;
			m_engine3D = new Engine3D(chart.View3D);

			// The screen DPI is read only while LogDivisor is still zero, so later instances reuse
			// the stored value.
			if (LogDivisor == 0)
				DrawingHelpers.GetScreenDpi(out LogDivisor, out reserved);
		}

		/// <summary>
		/// Recalculates the scale when it is pending.
		/// </summary>
		internal void PaintScale(DravoTec.WinForms.Internal.IGraphicsEx gx, bool fCanHide, ref Rectangle rect, int wMargin)
		{
			// Each check runs CalculateScale only while InitScale is set; the second check gives
			// one more pass if the flag is set again during the first.
			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.InitScale) != 0)
				this.CalculateScale(gx, ref rect, fCanHide);
			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.InitScale) != 0)
				this.CalculateScale(gx, ref rect, fCanHide);
		}

		
		/// <summary>
		/// Calculates the scale of the plot area.
		/// </summary>
		private bool CalculateScale(DravoTec.WinForms.Internal.IGraphicsEx gx, ref Rectangle rect, bool fCanHide)
		{
			SeriesMarkPainter tx;

			// The flag is cleared first, so calls made during this pass see the scale as already
			// in progress and do not ask for it again.
			m_pendingUpdates &= ~DravoTec.WinForms.Internal.RepaintFlags.InitScale;
			GlobalAttributes ga = chart.AllSeries;
			m_dwTypeProp = ga.TypeProp;
			m_attributesFlags = ga.Attributes.flags;
			m_bUseXData = this.UseXData;
			m_chartAllowChanges = chart.AllowChanges;
			m_wallWidth = chart.View3D.BoxThickness;
			m_seriesCount = m_data.Series;
			m_pointCount = m_data.Points;
			this.UpdateVolumeAttributes();
			this.UpdateSeriesOrder(); 
			m_flags &= ~ScaleFlags.FastScroll;
			// Until a changed gallery's series groups pass the check, no series are selected: the
			// draw order at hand is the old gallery's.
			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.Gallery) != 0)
				m_flags |= ScaleFlags.InvalidGallery;
			this.ApplyExtensions(gx, ref rect, fCanHide);

			PaneCollection panes;
			// Pane bookkeeping exists only for galleries with axes whose panes are serialized;
			// m_paneInfo has one entry per pane.
			if ((m_dwTypeProp & GalleryProp.Axis) != 0 && chart.ShouldSerializePanes())
				panes = chart.Panes;
			else
				panes = null;

			if (panes != null)
				m_paneInfo = new PaneScaleInfo[panes.Count];
			else
				m_paneInfo = null;

			// Each pass rebuilds the layout from the rect given; the loop repeats only when the
			// gallery extension's ScaleResize asks for another pass, and every other path returns.
			while (true)
			{
				// Pane entries are cleared each pass because ComputeSeriesLayout adds to their
				// counts rather than assigning them.
				if (m_paneInfo != null)
					Array.Clear(m_paneInfo, 0, m_paneInfo.Length);

				if (fCanHide)
					m_flags |= ScaleFlags.Print;
				else
					m_flags &= ~ScaleFlags.Print;

				m_rcControl = new RECT(rect.Left, rect.Top, rect.Right, rect.Bottom);
				bool fDisposeGx = false;
				m_nNumMark = m_pointCount;
				m_visibleSeriesCount = m_seriesCount;
				tx = new SeriesMarkPainter(chart, false, false);
				tx.m_gx = gx;
				tx.BeginPaint(false);
				m_rotatedView = tx.m_rotatedView;
				// Order matters: the view signs feed the wall and margin values in
				// ComputeChartRectangle, and the chart rectangle must exist before the series
				// layout and the spacing below.
				this.ComputeViewSigns(tx);
				this.ComputeChartRectangle(tx);
				this.ComputeSeriesLayout(tx);

				// With no Y data or a gallery without axes, both axes are auto-scaled over index
				// 0, points are spread evenly across the whole chart width, the 3D engine is sized
				// from the chart width and the painter's depth value, and the pass ends here.
				if (!m_data.Y.HasData || (m_dwTypeProp & GalleryProp.Axis) == 0)
				{
					chart.AxisX.ApplyAutoScale(this);
					chart.AxisX.Recalculate(this, 0, true);
					chart.AxisY.ApplyAutoScale(this);
					chart.AxisY.Recalculate(this, 0, true);
					if (m_pointCount != 0)
						m_xyDist = m_rcChart.Width / m_pointCount;
					m_engine3D.Resize(ref m_rcControl, 0, DrawingHelpers.MultiplyDivide(m_rcChart.Width, tx.m_nDepthVal, 100), m_nDepth);
					// Galleries without axes (pie, pyramid) still paint every series and point.
					if (m_data.Y.HasData)
						this.ComputeDrawOrder(tx, m_firstSeries, m_lastSeries);
					tx.EndPaint();
					return false;
				}

				if ((m_dwTypeProp & GalleryProp.OneSeries) != 0)
					m_visibleSeriesCount = 1;

				double perspective = 0d;
				double depthFactor = 1d;
				// depthFactor turns the depth percentage into a fraction. Example: depth value 20
				// gives 0.2; with one depth row, two series side by side and volume 99, it becomes
				// 0.2 / (2 * 100/100) = 0.1, and in a view that is not rotated the perspective is
				// 0.1 * 0.35355 * 1 ≈ 0.035.
				if (tx.IsFlag(AttributesFlags.Show3D))
				{
					depthFactor = tx.m_nDepthVal / 100d;
					if (m_nDepth == 1)
						depthFactor /= m_nSideBySide * (100d / (ga.Attributes.volume + 1));
					if (!tx.m_rotatedView)
						perspective = depthFactor * (0.35355 * m_nDepth);
				}

				int chartWidth = m_rcChart.Width;
				int chartHeight = m_rcChart.Height;
				// In a horizontal chart the X axis runs vertically, so the width and height used
				// for spacing are swapped.
				if (m_bHorizontal)
					DrawingHelpers.SwapInts(ref chartWidth, ref chartHeight);

				bool autoScroll = chart.AxisX.AutoScroll;
				// How many marks fit: either the X axis scaled range, or, with auto scroll, the
				// chart width divided by the axis pixels per unit, less the perspective share.
				// That second count is clamped to at least 1 and then to the point count, so zero
				// points still gives zero.
				if (chart.AxisX.CalculateScrollFromMinMax && !m_bUseXData)
				{
					double viewMin, viewMax;
					chart.AxisX.GetScaledRange(out viewMin, out viewMax, true);
					m_nNumMark = Math.Abs((int)(viewMax - viewMin));
				}
				else if (autoScroll && !m_bUseXData)
				{
					double pixelsPerUnit = this.LogicalToPhysical(chart.AxisX.PixelsPerUnit);
					m_nNumMark = (int)(chartWidth / pixelsPerUnit - perspective);
					m_nNumMark = Math.Max (m_nNumMark, 1);
					m_nNumMark = Math.Min (m_nNumMark, m_pointCount);
				}

				// wallDist is the space per mark, fixed for XY data. Example: width 600, 10 marks
				// and perspective 0.159 give 600 / 10.159 = 59, and the depth shift is (int)(59 *
				// 0.159) = 9.
				int wallDist;
				if (m_bUseXData)
					wallDist = LogicalToPhysical(40);
				else
					wallDist = (int)(chartWidth / (m_nNumMark + perspective));

				int depthDesp = (int)(wallDist * perspective);
				int maxDesp = 9 * chartHeight / 10;
				// The depth shift may not exceed 90% of the chart height. When it would, wallDist
				// is recomputed so the shift comes out close to that limit: totalDist / (marks +
				// perspective) is about maxDesp / perspective.
				if (depthDesp != 0 && depthDesp > maxDesp)
				{
					int totalDist = (int)(maxDesp * (m_nNumMark + perspective) / perspective);
					wallDist = (int)(totalDist / (m_nNumMark + perspective));
					depthDesp = (int)(wallDist * perspective);
				}

				// The depth shift is taken from the top and the right so the projected back of the
				// chart still fits in the rectangle.
				m_rcChart.top += depthDesp;
				m_rcChart.right -= depthDesp;
				m_zDesp = depthDesp;
				chartHeight -= depthDesp;
				chartWidth -= depthDesp;
				this.ComputeWalls(tx, depthFactor, wallDist);

				// Layout needs a graphics object. One is created here only when none was passed
				// in, and that one is disposed at the end of the pass.
				if (gx == null)
				{
					fDisposeGx = true;
					gx = DrawingHelpers.CreateGraphicsEx(chart);
					tx.m_gx = gx;
				}

				tx.SelectView3D();
				chart.AxesX.LayoutAxes(this, gx, chartWidth - 1, chartHeight - 1);
				chart.Panes.LayoutPanes(this, gx, chartWidth - 1, chartHeight - 1);

				// Laying out the axes can change the X axis range, so with auto scroll the mark
				// count is read again. Example: a scaled range of 0 to 25 gives 25 marks.
				if (!m_bUseXData && autoScroll)
				{
					double scrollMin, scrollMax;
					chart.AxisX.GetScaledRange(out scrollMin, out scrollMax, true);
					m_nNumMark = Math.Abs((int)(scrollMax - scrollMin));
				}

				// Integer spacing per mark, with the leftover pixels kept apart. Example: width
				// 605 and 10 marks give 60 with remainder 5.
				if (m_nNumMark != 0)
				{
					m_xyDist = chartWidth / m_nNumMark;
					m_nRemainder = (short)(chartWidth % m_nNumMark);
				}

				this.ComputeEvenSpacing(tx, chartWidth);
				this.SetPixelRange();

				// Draw order is computed only for a non-empty plot. The extension can then claim a
				// resize, which ends this painter and restarts the loop.
				if (chartHeight > 0 && chartWidth > 0)
				{
					this.ComputeDrawOrder(tx, m_firstSeries, m_lastSeries);
					if (ga.GalleryTypeEx != null && ga.GalleryTypeEx.ScaleResize(ga.GalleryIndex, gx, ref rect, fCanHide))
					{
						tx.EndPaint();
						continue;
					}
				}

				if (fDisposeGx)
					gx.Dispose();

				tx.EndPaint();
				return false;
			}
		}

		/// <summary>
		/// Refreshes data, personalization and the data scale.
		/// </summary>
		internal void RefreshScale()
		{
			this.UpdateData();
			this.AutoLoadPersonalization();
			this.RecalculateData();
		}

		/// <summary>
		/// Computes the visible series range, the depth and the side by side count.
		/// </summary>
		private void ComputeSeriesLayout(SeriesMarkPainter tx)
		{
			// m_seriesCount, m_paneInfo and m_pendingUpdates must already be set by
			// CalculateScale. This fills the visible series range, m_nDepth and m_nSideBySide, and
			// decides whether a pending gallery change is valid.
			GlobalAttributes ga = chart.AllSeries;
			m_multiStacked = tx.IsMulti(MultiFlag.Stacked);
			m_bHorizontal = ga.ComputeHorizontal();
			int firstSeries = 0;
			int lastSeries = m_seriesCount - 1;
			bool fValid = true;

			// Per-series walk, used when series differ in gallery, stacking or visibility, or when
			// panes exist; otherwise all series are taken as one uniform group.
			if (m_multiStacked || tx.IsMulti(MultiFlag.Gallery | MultiFlag.Visible) || m_paneInfo != null)
			{
				int depth = 0;
				int sideBySide = 0;
				Gallery prevGallery = Gallery.None;

				if (!m_multiStacked)
				{
					if (tx.IsMulti(MultiFlag.Gallery))
						m_multiStacked = tx.m_attributesThis.stacked != Stacked.No;
					else
						m_multiStacked = false;
				}

				firstSeries = -1;
				int requiredSeries = 0;
				// Series are visited in groups of RequiredSeries. When a gallery change is
				// pending, each group must fit inside the series count and share one gallery, or
				// the change is marked invalid.
				for (int i = 0; i < m_seriesCount; i += requiredSeries)
				{
					SeriesAttributes sa = chart.GetSeriesAttributes(i);
					Gallery gallery = sa.Gallery;
					GalleryProp typeProp = sa.TypeProp;
					requiredSeries = sa.RequiredSeries;

					if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.Gallery) != 0)
					{
						int end = i + requiredSeries;
						if (end > m_seriesCount)
						{
							fValid = false;
							break;
						}

						for (int j = i + 1; j < end; j++)
						{
							if (chart.GetSeriesAttributes(j).Gallery != gallery)
							{
								fValid = false;
								break;
							}
						}
					}

					// Hidden groups count against the visible series and add nothing to depth or
					// side-by-side slots.
					if (!sa.Visible)
					{
						m_visibleSeriesCount -= requiredSeries;
						continue;
					}

					if (firstSeries == -1)
						firstSeries = i;
					lastSeries = i + requiredSeries - 1;

					bool stacked = chart.GetSeriesAttributes(i).Stacked && (typeProp & GalleryProp.Stacked) != 0;
					// A new depth row or side-by-side slot starts only for an unstacked series or
					// a change of gallery. Example: three visible unstacked series in a
					// side-by-side gallery without cluster give sideBySide 3 and depth 1.
					if (!stacked || gallery != prevGallery)
					{
						if (tx.IsFlag(AttributesFlags.Cluster))
							depth++;
						if (tx.IsStyle(ChartStyles.SideBySide)
							|| (!tx.IsFlag(AttributesFlags.Cluster) && (typeProp & GalleryProp.SideBySide) != 0))
							sideBySide++;
					}

					prevGallery = gallery;

					// With panes, the counts go to the pane of the series' Y axis and then reset,
					// so each pane totals its own series.
					if (m_paneInfo != null)
					{
						AxisY axisY = chart.GetSeriesAttributes(i).AxisY;
						int paneIndex = axisY.Pane.Index;
						m_paneInfo[paneIndex].count++;
						m_paneInfo[paneIndex].depth += depth;
						m_paneInfo[paneIndex].sideBySide += sideBySide;
						m_paneInfo[paneIndex].bounds = axisY.Pane.GetClientArea(this);
						depth = 0;
						sideBySide = 0;
					}
				}

				lastSeries = Math.Min(lastSeries, m_seriesCount - 1);

				// The overall depth and side-by-side counts are the largest of any pane, and each
				// pane's depth is at least 1.
				if (m_paneInfo != null)
				{
					m_nSideBySide = m_nDepth = 1;
					for (int paneIndex = 0; paneIndex < m_paneInfo.Length; paneIndex++)
					{
						m_paneInfo[paneIndex].depth = Math.Max(m_paneInfo[paneIndex].depth, 1);
						m_nDepth = Math.Max(m_nDepth, m_paneInfo[paneIndex].depth);
						m_nSideBySide = Math.Max(m_nSideBySide, m_paneInfo[paneIndex].sideBySide);
					}
				}
				else
				{
					m_nDepth = Math.Max(depth, 1);
					m_nSideBySide = Math.Max(sideBySide, 1);
				}
			}
			else
			{
				int required = ga.RequiredSeries;
				if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.Gallery) != 0)
				{
					int count = m_seriesCount;
					if (required > count || count % required != 0)
						fValid = false;
				}

				// Rounds the group count up. Example: 5 series with 2 required per group give 3
				// groups, which become depth rows when clustered and unstacked, or side-by-side
				// slots for an unstacked side-by-side gallery.
				required = (m_seriesCount + required - 1) / required;

				if (tx.IsFlag(AttributesFlags.Cluster) && tx.m_attributesThis.stacked == Stacked.No)
				{
					m_nDepth = required;
					m_nSideBySide = 1;
				}
				else
				{
					m_nDepth = 1;
					if (tx.m_attributesThis.stacked == Stacked.No && (m_dwTypeProp & GalleryProp.SideBySide) != 0)
						m_nSideBySide = required;
					else
						m_nSideBySide = 1;
				}
			}

			m_firstSeries = firstSeries;
			m_lastSeries = lastSeries;

			// With no points the gallery check leaves both the pending Gallery bit and
			// InvalidGallery as they were.
			if (m_pointCount == 0)
				return;

			if (fValid)
			{
				m_pendingUpdates &= ~DravoTec.WinForms.Internal.RepaintFlags.Gallery;
				m_flags &= ~ScaleFlags.InvalidGallery;
			}
			else
			{
				tx.EndPaint();
				m_flags |= ScaleFlags.InvalidGallery;
			}
		}

		/// <summary>
		/// Computes the 3D signs and the floor flag from the view angles.
		/// </summary>
		private void ComputeViewSigns(SeriesMarkPainter tx)
		{
			// Only a rotated 3D view can flip the signs. A Y angle strictly between 90 and 270
			// puts the Z wall at the front (zSig -1), and a Y angle above 180 moves the X wall to
			// the right (x3DSig 1). The floor is dropped when the X angle is above 180.
			if (tx.IsFlag(AttributesFlags.Show3D))
			{
				int angleY = m_engine3D.AngleY;
				if (tx.m_rotatedView && angleY > 90 && angleY < 270)
					m_zSig = -1;
				else
					m_zSig = 1;

				if (tx.m_rotatedView && angleY > 180)
					m_x3DSig = 1;
				else
					m_x3DSig = -1;
			}
			else
			{
				m_zSig = 1;
				m_x3DSig = -1;
			}

			int angleX = m_engine3D.AngleX;
			if (tx.m_rotatedView && angleX > 180)
				m_flags &= ~ScaleFlags.Floor;
			else
				m_flags |= ScaleFlags.Floor;
		}

		/// <summary>
		/// Computes the wall positions.
		/// </summary>
		private void ComputeWalls(SeriesMarkPainter tx, double depthFactor, int dwDist)
		{
			// A flat chart has no depth. Its wall sits at the chart's left edge and zWall is 1.
			if (!tx.IsFlag(AttributesFlags.Show3D))
			{
				this.m_zMax = 0;
				m_xWall = m_rcChart.left;
				m_zWall = 1;
				return;
			}

			// Total depth in pixels. Example: wallDist 59, depthFactor 0.15 and 3 depth rows give
			// (int)26.55 = 26.
			m_zMax = (int)(dwDist * depthFactor * m_nDepth);

			if (m_zSig >= 0)
				m_zWall = Math.Max(m_zMax, 1);
			else
				m_zWall = 0;

			if (m_x3DSig >= 0)
				m_xWall = m_rcChart.right;
			else
				m_xWall = m_rcChart.left;
		}

		
		/// <summary>
		/// Sets the pixel range and signs of both axes.
		/// </summary>
		private void SetPixelRange()
		{
			// Vertical chart: Y pixels run from bottom to top (sign -1) and X from left to right.
			// A horizontal chart swaps the two, with X running from bottom to top.
			if (m_bHorizontal)
			{
				m_ySign = 1;
				m_xSign = -1;
				m_minYPix = m_rcChart.left;
				m_maxYPix = m_rcChart.right;
				m_minXPix = m_rcChart.bottom;
				m_maxXPix = m_rcChart.top;
			}
			else
			{
				m_ySign = -1;
				m_xSign = 1;
				m_minYPix = m_rcChart.bottom;
				m_maxYPix = m_rcChart.top;
				m_minXPix = m_rcChart.left;
				m_maxXPix = m_rcChart.right;
			}
		} 

		/// <summary>
		/// Applies even spacing of the points when fast scrolling is on.
		/// </summary>
		private void ComputeEvenSpacing(SeriesMarkPainter tx, int width)
		{
			// Even spacing follows the real-time fast scroll setting, and it is re-evaluated each
			// pass.
			if (chart.RealTime.FastScroll)
				m_flags |= ScaleFlags.EvenSpacing;
			else
				m_flags &= ~ScaleFlags.EvenSpacing;

			if ((m_flags & ScaleFlags.EvenSpacing) == 0 || m_nNumMark == 0)
				return;

			// Shrinks the chart so all marks get equal whole spacing, anchored at the side the
			// inverted axis starts from. Example: width 605 and 10 marks give 60, so the X extent
			// becomes 600 and the remainder 0.
			m_xyDist = (width - 1) / m_nNumMark;
			chart.AxisX.RoundStep();

			if (m_bHorizontal)
			{
				if (chart.AxisX.Inverted)
					m_rcChart.top = m_rcChart.bottom - m_nNumMark * m_xyDist;
				else
					m_rcChart.bottom = m_rcChart.top + m_nNumMark * m_xyDist;
			}
			else
			{
				if (chart.AxisX.Inverted)
					m_rcChart.left = m_rcChart.right - m_nNumMark * m_xyDist;
				else
					m_rcChart.right = m_rcChart.left + m_nNumMark * m_xyDist;
			}

			m_nRemainder = 0;
		}

		/// <summary>
		/// Binds the chart data to this scale.
		/// </summary>
		/// <returns>The raw data.</returns>
		internal IDataEx BindData()
		{
			// Keeps both the raw data and the processed data; m_data is what the rest of this
			// class reads counts and series from.
			IDualData idual = this.chart;

			IDataEx raw = idual.RawData;
			m_dataRaw = raw;
			m_data = idual.Data;
			return raw;
		}

		/// <summary>
		/// Computes the wall values and the chart rectangle.
		/// </summary>
		private void ComputeChartRectangle(SeriesMarkPainter tx)
		{
			int angleY = m_engine3D.AngleY;

			// Margins are recomputed only when a side is pending. The Z wall and depth get
			// provisional values first because the margin code reads them.
			if ((m_pendingUpdates & (DravoTec.WinForms.Internal.RepaintFlags.PlotAreaLeft | DravoTec.WinForms.Internal.RepaintFlags.PlotAreaTop
				| DravoTec.WinForms.Internal.RepaintFlags.PlotAreaRight | DravoTec.WinForms.Internal.RepaintFlags.PlotAreaBottom)) != 0)
			{
				if (!tx.IsFlag(AttributesFlags.Show3D))
				{
					m_zWall = 1;
					this.m_zMax = 0;
				}
				else
				{
					this.m_zMax = 1;
					if (tx.m_rotatedView && angleY > 90 && angleY < 270)
						m_zWall = 0;
					else
						m_zWall = 1;
				}

				// Print is cleared for the margin pass so CalculatePlotMargins reuses the
				// painter's graphics rather than creating its own, and then it is restored.
				bool fPrinting = IsPrinting;
				m_flags &= ~ScaleFlags.Print;
				this.CalculatePlotMargins(tx);
				if (fPrinting)
					m_flags |= ScaleFlags.Print;
			}

			// Margins are kept in logical units and turned into pixels inside the control
			// rectangle on every pass, even when they were not recomputed.
			m_rcChart.left = m_rcControl.left + LogicalToPhysical(plotMargins.left);
			m_rcChart.top = m_rcControl.top + LogicalToPhysical(plotMargins.top);
			m_rcChart.right = m_rcControl.right - LogicalToPhysical(plotMargins.right);
			m_rcChart.bottom = m_rcControl.bottom - LogicalToPhysical(plotMargins.bottom);
		}

		/// <summary>
		/// Fills random values or reloads the data source when needed.
		/// </summary>
		private bool UpdateData()
		{
			bool fChanged=false;
			IDataEx data = this.BindData();

			// If RandomValues is not pending, random values are filled only where needed and the
			// change is committed. If it is pending, the flag is cleared and the data source is
			// reloaded, which always counts as a change.
			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.RandomValues) == 0)
			{
				data.RandomIfNeeded(RandomFlags.None);
				fChanged = data.CommitChanges();
			}
			else
			{
				m_pendingUpdates &= ~DravoTec.WinForms.Internal.RepaintFlags.RandomValues;
				chart.DataSourceSettings.DoLoadData();
				fChanged = true;
			}

			m_seriesCount = m_data.Series;
			m_pointCount = m_data.Points;
			return fChanged;
		}

		/// <summary>
		/// Loads the personalized settings once when auto load is on.
		/// </summary>
		/// <returns>True if the settings were loaded.</returns>
		internal bool AutoLoadPersonalization()
		{
			// Runs once per instance and never in design mode. AutoLoaded stops repeats, and
			// PersLoading is set only while Load runs.
			if ((chart.IsDesignMode == false)
				&& ((m_flags&ScaleFlags.AutoLoaded) == 0 && chart.Personalize.AutoLoad))
			{
				if (chart.Personalize.AutoLoad)
				{
					this.chart.Personalize.SetAsDefault();
					this.m_flags |= (ScaleFlags.AutoLoaded | ScaleFlags.PersLoading);
					this.chart.Personalize.Load();
					this.m_flags &= ~ScaleFlags.PersLoading;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Lets the extensions recalculate the plot rectangle.
		/// </summary>
		private bool ApplyExtensions(DravoTec.WinForms.Internal.IGraphicsEx gx, ref Rectangle rectangle, bool fCanHide)
		{
			if (!chart.ShouldSerializeExtensions ())
				return false;

			// IgnoreInvalDraw is set only while the extensions are dispatched. If an extension
			// handles the recalc, the rectangle is replaced by the frame's inside rectangle.
			m_flags |= ScaleFlags.IgnoreInvalDraw;
			if (chart.Extensions.Dispatch(ExtensionId.PaintX, IPaintXMethod.PaintRecalc, new object[] { gx, rectangle, fCanHide }))
			{
				Rectangle tr = chart.Frame.InsideRectangle;
				DrawingHelpers.CopyRectangle(out rectangle, ref tr);
			}
			m_flags &= ~ScaleFlags.IgnoreInvalDraw;
			return false;
		}

		/// <summary>
		/// Recalculates the data scale when pending.
		/// </summary>
		private bool RecalculateData()
		{
			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.RecalcData) != 0)
			{
				// The flag is cleared before the scale is recalculated, so each request runs once.
				m_pendingUpdates &= ~DravoTec.WinForms.Internal.RepaintFlags.RecalcData;
				((IDataEx)m_data).RecalculateScale();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applies the 3D and cluster settings to the attributes.
		/// </summary>
		private void UpdateVolumeAttributes()
		{
			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.VolumeAttrib) != 0)
			{
				AttributesBase at = chart.AllSeries.Attributes;
				at.SetFlag(AttributesFlags.Show3D, chart.View3D.Enabled);
				at.SetFlag(AttributesFlags.Cluster, chart.View3D.Cluster);
				this.m_attributesFlags = at.flags;
				m_pendingUpdates &= ~DravoTec.WinForms.Internal.RepaintFlags.VolumeAttrib;
			}
		}

		/// <summary>
		/// Reorders the series data to match the series order.
		/// </summary>
		private void UpdateSeriesOrder()
		{
			// Series entries get positions 0, 1, 2 in list order, and nOrder maps each new
			// position to the old series index. Example: indexes 1, 0, 2 give nOrder {1, 0, 2}. If
			// every index already matched its position, the SeriesOrder mask is cleared and the
			// data is left in place.
			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.SeriesOrder) != 0)
			{
				m_pendingUpdates &= ~DravoTec.WinForms.Internal.RepaintFlags.SeriesOrder;
				// The series list follows the data's series count first, as the legend does, so
				// there is one entry per series below.
				chart.Series.SyncWithData(m_data);
				int[] nOrder = new int[m_seriesCount];
				int nPos = 0;
				bool fRnd = true;

				foreach (SeriesAttributes sa in chart.Series)
				{
					int s = sa.Series;

					if (s!=nPos)
					{
						sa.Series = nPos;
						fRnd = false;
					}

					nOrder[nPos++] = s;
				}

				if (fRnd==false)
				{
					chart.AllSeries.Attributes.multiMask |= MultiFlag.SeriesOrder;
					((IDataEx)m_data).ReorderSeries(nOrder);
				}
				else
					chart.AllSeries.Attributes.multiMask &= ~MultiFlag.SeriesOrder;
			}
		}

		/// <summary>
		/// Gets whether the chart is plotted as an XY gallery.
		/// </summary>
		public override bool UseXData
		{
			get
			{
				// The ForceDataDriven style wins. Otherwise the chart counts as XY only when X
				// data exists and the gallery has the XY property.
				if ((chart.ExtraStyle & ChartStyles.ForceDataDriven)!=0)
					return false;
				else if (m_data.X.HasData)
					return (chart.AllSeries.TypeProp & GalleryProp.XY)!=0;
				else
					return false;
			}
		}

		/// <summary>
		/// Retrieves the console margins.
		/// </summary>
		/// <returns>The margins.</returns>
		public override Rectangle[] GetMarginsArray() 
		{		
            // Builds the frame rectangles between the control and the plot rectangle, including
            // room for the nag message height.
            return DrawingHelpers.CreateFrameRectangles(ref m_rcControl, ref m_rcChart, chart.NagMessageHeight);
		}

		/// <summary>
		/// Gets the range of series related to a series.
		/// </summary>
		public override void GetSeriesRange(int nSerie, out int firstSeries, out int lastSeries)
		{
			chart.GetSeriesGroup (nSerie, out firstSeries, out lastSeries);
		}

		/// <summary>
		/// Calculates the margins of the plot area.
		/// </summary>
		private void CalculatePlotMargins(SeriesMarkPainter tx)
		{
			// Called with null from GetPlotMargins, in which case it makes its own painter. It
			// also creates its own graphics when the painter has none or when printing.
			if (tx == null)
				tx = new SeriesMarkPainter(chart, false, false);

			DravoTec.WinForms.Internal.IGraphicsEx gx = tx.m_gx;
			bool fDisposeGx = false;
			if (gx == null || (m_flags & ScaleFlags.Print) != 0)
			{
				gx = DrawingHelpers.CreateGraphicsEx(chart);
				fDisposeGx = true;
			}

			// rd collects the space that content needs on each side: X is left, Y top, Width right
			// and Height bottom. Panes, axes, 3D walls, series labels and titles each add to it.
			Rectangle rd = new Rectangle (0, 0, 0, 0);
			bool fAxis = (chart.AllSeries.TypeProp & GalleryProp.Axis) != 0;

			if (fAxis)
			{
				chart.Panes.CalculateBounds(this, gx, m_pendingUpdates, ref rd);
				chart.AxesX.LayoutAxes(this, gx, m_pendingUpdates, ref rd);

				if (tx.IsFlag(AttributesFlags.Show3D))
				{
					// 3D walls add their thickness on the wall side and under the floor. With
					// scroll bars, a side whose axis auto scrolls gets at least 8. Views that are
					// not rotated also add the 0.35355 share at the top and right.
					int wMargin = this.LogicalToPhysical(m_wallWidth);
					int wMarginFin = wMargin;
					if (IsStyle(ChartStyles.ScrollBars))
						wMarginFin = Math.Max(wMargin, 8);
					if (m_x3DSig < 0)
						rd.X += chart.AxisY.AutoScroll ? wMarginFin : wMargin;
					else
						rd.Width += chart.AxisY.AutoScroll ? wMarginFin : wMargin;

					if (this.HasFloor)
						rd.Height += chart.AxisX.AutoScroll ? wMarginFin : wMargin;

					if (!tx.m_rotatedView)
					{
						int mm = (int)(wMargin * 0.35355);
						rd.Y += mm;
						rd.Width += mm;
					}

					ILabelCollection labels = tx.GetSeriesLabels();
					if (labels!=null)
					{
						bool autoScrollWidth;
						Size size = labels.GetTextExtent(gx, chart.AxisX.Font, false, out autoScrollWidth);

						if (autoScrollWidth==false)
						{
							size.Width = LogicalToPhysical(size.Width);
						}
						rd.Width += size.Width;
					}
				}
			}

			if (chart.ShouldSerializeTitles ())
			{
				chart.Titles.CountLayoutItems(gx, m_pendingUpdates, ref rd);
			}

			RECT rtGaps = chart.Frame.Gaps;
			RECT rtDefault;
			if (fAxis)
			{
				rtDefault = new RECT (35, 30, 30, 30);
			}
			else
			{
				rtDefault = new RECT (30, 30, 30, 30);
			}

			// Each pending side uses an explicit plot margin if it is nonzero; otherwise the frame
			// gap plus rd, or the default when the gap is zero. It never goes below rd. Example:
			// with axes, no margin and no gap, left is max(35, rd.X); with gap 10 and rd.X 50 it
			// is 60.
			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.PlotAreaLeft)!=0)
			{
				int gap = chart.PlotAreaMargin.Left;
				if (gap==0)
				{
					gap = rtGaps.left;
					if (gap==0)
						gap = rtDefault.left;
					else
						gap += rd.X;
				}

				plotMargins.left = Math.Max (gap, rd.X);
			}

			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.PlotAreaTop)!=0)
			{
				int gap = chart.PlotAreaMargin.Top;
				if (gap==0)
				{
					gap = rtGaps.top;
					if (gap==0)
						gap = rtDefault.top;
					else
						gap += rd.Y;
				}

				plotMargins.top = Math.Max (gap, rd.Y);
			}

			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.PlotAreaRight)!=0)
			{
				int gap = chart.PlotAreaMargin.Right;
				if (gap==0)
				{
					gap = rtGaps.right;
					if (gap==0)
						gap = rtDefault.right;
					else
						gap += rd.Width;
				}

				plotMargins.right = Math.Max (gap, rd.Width);
			}

			if ((m_pendingUpdates & DravoTec.WinForms.Internal.RepaintFlags.PlotAreaBottom)!=0)
			{
				rd.Height +=chart.NagMessageHeight;
				int gap = chart.PlotAreaMargin.Bottom;
				if (gap==0)
				{
					gap = rtGaps.bottom;
					if (gap==0)
						gap = rtDefault.bottom;
					else
						gap += rd.Height;
				}

				plotMargins.bottom = Math.Max (gap, rd.Height);
			}

			if (fDisposeGx)
				gx.Dispose();

			// All four side flags are cleared even if only some were pending.
			m_pendingUpdates &= ~(DravoTec.WinForms.Internal.RepaintFlags.PlotAreaLeft | DravoTec.WinForms.Internal.RepaintFlags.PlotAreaTop
				| DravoTec.WinForms.Internal.RepaintFlags.PlotAreaRight | DravoTec.WinForms.Internal.RepaintFlags.PlotAreaBottom);
		}

		/// <summary>
		/// Gets the plot area margins.
		/// </summary>
		internal void GetPlotMargins (ref Size leftTop, ref Size rightBottom)
		{
			// If any side is pending, the margins are recomputed without a painter before they are
			// copied out.
			if ((m_pendingUpdates & (DravoTec.WinForms.Internal.RepaintFlags.PlotAreaLeft | DravoTec.WinForms.Internal.RepaintFlags.PlotAreaTop
				| DravoTec.WinForms.Internal.RepaintFlags.PlotAreaRight | DravoTec.WinForms.Internal.RepaintFlags.PlotAreaBottom)) != 0)
				this.CalculatePlotMargins(null);
			leftTop.Width = plotMargins.left;
			leftTop.Height = plotMargins.top;
			rightBottom.Width = plotMargins.right;
			rightBottom.Height = plotMargins.bottom;
		}

		
		/// <summary>
		/// Computes the order in which series and points are drawn.
		/// </summary>
		private void ComputeDrawOrder(SeriesMarkPainter tx, int firstSeries, int lastSeries)
		{
			Point3D pt;

			// Signs decide the walk direction. A negative series sign swaps the first and last
			// series, and a negative point sign walks from the last mark to the first. Example: 10
			// marks reversed give first 9 and last 0.
			m_pointSign = m_seriesSign = 1;

			if (tx.m_rotatedView)
			{
				if (m_bHorizontal)
				{
					if (m_engine3D.IsVisible(0, -100, 0, out pt))
						m_pointSign = -1;
				}
				else if (m_engine3D.IsVisible(-100, 0, 0, out pt))
				{
					m_pointSign = -1;
				}

				if (m_nDepth > 1 && !m_engine3D.IsVisible(0, 0, 100, out pt))
				{
					m_seriesSign = -1;
				}
				else if (m_nDepth == 1 && m_nSideBySide > 1)
				{
					m_seriesSign = m_pointSign;
				}
			}
			else if (m_nDepth > 1
				|| (!tx.IsFlag(AttributesFlags.Show3D) && tx.m_attributesThis.stacked == Stacked.No && !m_multiStacked))
			{
				m_seriesSign = -1;
			}

			if (m_seriesSign >= 0)
			{
				m_firstSeries = firstSeries;
				m_lastSeries = lastSeries;
			}
			else
			{
				m_firstSeries = lastSeries;
				m_lastSeries = firstSeries;
			}

			// An inverted X axis flips the point direction whatever the view gave.
			if (chart.AxisX.Inverted)
				m_pointSign = (short)(-m_pointSign);

			if (m_pointSign >= 0)
			{
				m_firstPoint = 0;
				m_lastPoint = m_nNumMark - 1;
			}
			else
			{
				m_firstPoint = m_nNumMark - 1;
				m_lastPoint = 0;
			}
		}

		/// <summary>
		/// Scrolls the data to the specified offset.
		/// </summary>
		/// <param name="nOffset">The new offset.</param>
		public override void ScrollDataTo(int nOffset)
		{
			// With XY data the stored position stays 0. The data grid receives the absolute
			// offset, and the legend repaints only when it is serialized and the X axis shows
			// items in it.
			if (nOffset == m_nScrollPos)
				return;

			if (m_bUseXData)
				m_nScrollPos = 0;
			else
				m_nScrollPos = nOffset;

			if (nOffset < 0)
				nOffset = -nOffset;

			if (this.chart.ShouldSerializeDataGrid() && this.chart.DataGrid.UseChartSize)
			{
				this.chart.DataGrid.ScrollPosition = nOffset;
			}

			if (this.chart.ShouldSerializeLegendBox()==false)
				return;

			if (((ILegendItemCollection)this.chart.AxisX).ShowInLegend)
			{
				this.chart.LegendBox.Repaint();
			}
		}
	}
}
