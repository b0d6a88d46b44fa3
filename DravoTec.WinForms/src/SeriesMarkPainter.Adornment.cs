/*
 * Paints a series chart's extras onto the shared graphics m_gx: the background strips or adornment
 * around the plot, series names on the 3D wall, the real-time loop marker and the watermark. It
 * also builds fill and gradient brushes, and does hit testing. HitTest re-runs painting in black
 * inside a BeginPaint/EndPaint pair. It then reads the detect bitmap's first pixel through
 * DetectCheck and clears it with ResetDetect. Most methods read layout from m_scaleInfo and write
 * cursor fields such as m_currentSeries and m_currentPoint, which later calls in the same pass
 * rely on.
 */
namespace DravoTec.WinForms {
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Adornments;

	internal sealed partial class SeriesMarkPainter : PaintMarkBase {
    public void PaintBarAdornment( PaintBar paintBar, IAdornment adornment, bool paintOutside, Point offset ) {
      // Plain outside fill needs all of these: an axis gallery, a non-empty plot rectangle and no
      // adornment.
      bool fillOutside = paintOutside && !IsStyle(ChartStyles.OnlyChart) && ((m_dwTypeProp & GalleryProp.Axis) != 0) && !m_scaleInfo.m_rcChart.IsEmpty() && (adornment == null);

      Color color = BackColor;
      if (color != Color.Transparent) {
        Rectangle r = m_scaleInfo.m_rcControl;
        Color insideColor = InsideColor;

        // Strips are used only when the plot inside is fully opaque, not 3D and a different
        // colour; otherwise the adornment path paints the whole control rectangle, which the plot
        // then covers.
        if (fillOutside && !IsFlag(AttributesFlags.Show3D) && (insideColor.A == 0xFF) && (color != insideColor)) {
          Brush pcb = new SolidBrush(color);

          // The top strip runs from the control top to the chart top inclusive: control top 0 and
          // chart top 40 give a height of 41, overlapping the plot edge by one row. The left strip
          // gets the same +1.
          r.Height = m_scaleInfo.m_rcChart.top - m_scaleInfo.m_rcControl.top + 1; m_gx.FillRectangle(pcb, r);
          r.Y = m_scaleInfo.m_rcChart.bottom; r.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcChart.bottom; m_gx.FillRectangle(pcb, r);
          // The right and left strips span the full control height, so they also cover the
          // corners.
          r.Y = m_scaleInfo.m_rcControl.top; r.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcControl.top;
          r.X = m_scaleInfo.m_rcChart.right; r.Width = m_scaleInfo.m_rcControl.right - m_scaleInfo.m_rcChart.right; m_gx.FillRectangle(pcb, r);
          r.X = m_scaleInfo.m_rcControl.left; r.Width = m_scaleInfo.m_rcChart.left - m_scaleInfo.m_rcControl.left + 1; m_gx.FillRectangle(pcb, r);

          pcb.Dispose();
        } else {
          PaintInfo info = new PaintInfo();

          info.gx = m_gx;
          info.adornmentInfo.ptOffset = offset;
          info.adornmentInfo.host = dataSeries;
          info.paintBar = paintBar;
          DrawingHelpers.PaintAdornment(ref info, ref r, adornment, color);
        }
      }

      // Runs even when the back colour is transparent.
      m_engine3D.EraseBkgnd(m_gx, color);
		}

    private bool IsLegendVisible() {
      return (this.dataSeries.ShouldSerializeLegendBox() && this.dataSeries.LegendBox.Visible);
    }

    /// <summary>
    /// Returns labels only for a clustered chart deeper than one series, with series attributes
    /// present, a non-empty collection and no visible legend box; any other case returns null.
    /// </summary>
    internal ILabelCollection GetSeriesLabels() {
      if (!IsFlag(AttributesFlags.Cluster) || m_scaleInfo.m_nDepth <= 1)
        return null;
      ILabelCollection labels = null;
      if (this.dataSeries.HasSeriesAttributes)
        labels = this.dataSeries.Series;
      if (labels == null || labels.Count == 0 || IsLegendVisible())
        return null;
      return labels;
    }

    private void DrawAxisLabels3D() {
      // series name on 3d wall
      ILabelCollection labels = this.GetSeriesLabels();
      if (labels == null)
        return;

      int wallWidth = this.m_scaleInfo.LogicalToPhysical(m_scaleInfo.m_wallWidth);

      Point3D pt3D = new Point3D();

      // The wall side follows the sign of the 3D x direction: negative puts labels right of the
      // chart, past the wall width.
      pt3D.x = (m_scaleInfo.m_x3DSig < 0) ? (m_scaleInfo.m_rcChart.right + wallWidth) : (m_scaleInfo.m_rcChart.left - wallWidth);
      pt3D.y = m_scaleInfo.m_rcChart.bottom;
      pt3D.z = 0;

      bool at = (m_dwTypeProp & GalleryProp.ConnectedZAxis) != 0;
      // zd is the depth slot for one series. For example, m_zMax 300 with depth 3 gives 100, so
      // unconnected label 1 sits at the slot centre z = 150.
      int zd = m_scaleInfo.m_zMax / m_scaleInfo.m_nDepth;

			StringFormat f = new StringFormat();
      // When the rotated view's z and x signs match, labels are right-aligned so they grow away
      // from the wall.
      f.Alignment = (m_rotatedView && m_scaleInfo.m_zSig == m_scaleInfo.m_x3DSig) ? StringAlignment.Far : StringAlignment.Near;
      f.LineAlignment = (at && m_engine3D.AngleX == 90) ? StringAlignment.Center : StringAlignment.Near;
      Font labelFont = m_axisX.Font;
      Brush fb = new SolidBrush(this.GetElementColor(ElementColor.Label, Color.Empty));

      int length = m_scaleInfo.m_data.Series;

      for (int i = 0; i < length; i++) {
        // Hidden series get no label, but their index still keeps its depth slot.
        if (!dataSeries.GetSeriesAttributes(i).Visible)
					continue;
        string s = labels[i];

        if (at) pt3D.z = zd * i + DrawingHelpers.MultiplyDivide(zd, i, length);
        else pt3D.z = zd * i + zd / 2;

        Point g = m_engine3D.Project(ref pt3D);

        m_gx.DrawString(s, labelFont, fb, g.X, g.Y, f);
      }

      fb.Dispose();
      f.Dispose();
		}

    private void DrawRealTimeMarkers() {
			// Draw real time
			if ( !m_scaleInfo.IsPrinting && dataSeries.RealTime.Mode == RealTimeMode.Loop ) {
				// A head position of 0 wraps to the last point. For example, a head of 10 marks
				// point 9, while a head of 0 with 50 points marks point 49.
				int point = ( m_scaleInfo.m_data.RealTimeHeadPosition != 0 ) ? m_scaleInfo.m_data.RealTimeHeadPosition - 1 : m_scaleInfo.m_pointCount - 1;

				// Only marks inside the scrolled window: scroll 40 and 10 marks cover points
				// 40..49.
				if ( point < m_scaleInfo.m_nScrollPos || point - m_scaleInfo.m_nScrollPos >= m_scaleInfo.m_nNumMark )
					return;

				// Current point
				m_currentPoint = point;
				m_currentSeries = 0;

				// Sets the shared cursor fields to series 0 and this point, because GetMarkerPos
				// and the line drawers read them.
				m_xyIndex = GetMarkerPos( m_currentSeries, m_currentPoint, out m_dXValue );
				// In non-centred galleries the marker moves half a step along the x sign, so the
				// line falls between points.
				if ( (m_scaleInfo.m_dwTypeProp & GalleryProp.Centered) == 0 )
					m_xyIndex += m_scaleInfo.m_xSign * m_scaleInfo.m_xyDist / 2;

				Pen pLoop = CreatePen( dataSeries.RealTime.LoopMarker, ElementColor.EndMark );

				if ( m_scaleInfo.m_bHorizontal )
					this.DrawDepthLines( pLoop, m_xyIndex, false );
				else
					this.DrawHeightLines( pLoop, m_xyIndex, false );

        pLoop.Dispose();
			}

		} // End of DrawRealTime

    /// <summary>
    /// Tiles the image over the plot area and writes the assembly and runtime versions bottom-right
    /// and a serial line top-right. The text alpha is opacity times 255, truncated: 0.5 gives 127.
    /// </summary>
    public static void DrawWatermark( IGraphicsEx gx, Chart chart, float opacity ) {
			// Draw water mark
			if ( watermark == null )
				watermark = (Image)Chart.GetInvariantResource( "Watermark.png", true );

      if ( watermark != null ) {
        IAmbient ambient = chart;
        ScaleInfoBase scaleInfo = ambient.ScaleInfo;

        Rectangle r = scaleInfo.m_rcChart;
        DrawingHelpers.DrawImageLayout( gx, ref r, watermark, DrawingHelpers.ImageLayout2.Tile, chart.PlotAreaColor, opacity );

        Version version = DrawingHelpers.GetAssemblyVersion();
        string hello = string.Format( ambient.Culture, "DravoTec {0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision );

        Version frameworkVersion = Environment.Version;
        string framework = string.Format( ambient.Culture, "Framework {0}.{1}.{2}.{3}", frameworkVersion.Major, frameworkVersion.Minor, frameworkVersion.Build, frameworkVersion.Revision );

        r = scaleInfo.m_rcControl;
				using (DrawText txt = new DrawText(DrawingHelpers.MakeColor((int)(opacity * 255f), 0, 0, 0), StringAlignment.Far, StringAlignment.Far)) {
					txt.DrawString( gx, ambient.AmbientFont, framework + " - " + hello, ref r );
				}

        string serial = ambient.GetStringFromTable("Serial");
        // The table string is a format whose {0} receives the computed serial.
        serial = string.Format(ambient.Culture, serial, chart.License.ComputeSerial());

        using (DrawText txt = new DrawText(DrawingHelpers.MakeColor((int)(opacity * 255f), 0, 0, 0), StringAlignment.Far, StringAlignment.Near)) {
					txt.DrawString( gx, ambient.AmbientFont, serial, ref r );
				}
			}
    }
    public override bool DetectCheck() {
      // Any non-white pixel at (0,0) counts as a hit. HitTest paints in black so that drawn marks
      // register.
      Color pix = m_bitmapDetect.GetPixel(0, 0);
      if ((pix.R != 0xFF) || (pix.G != 0xFF) || (pix.B != 0xFF))
        return true;
      return false;
    }

    public override void ResetDetect() {
      m_bitmapDetect.SetPixel(0, 0, Color.White);
    }

    private Brush CreateFillBrush(Color foreColor, Color backColor) {
      if ( m_attributesThis.image != null )
        return new TextureBrush( m_attributesThis.image );
      else {
				// A negative pattern means that the series index chooses the hatch. Modulo 53
				// keeps it within the defined HatchStyle values: series 55 gives style 2.
				int pat = ((int)m_attributesThis.pattern >= 0) ? (int)m_attributesThis.pattern : m_currentSeries;

        pat = pat % 53;

        return new HatchBrush( (HatchStyle)pat, foreColor, backColor );
			}
		}

    private Brush CreateGradientBrush(Color color, Color alternateColor, Rectangle rect, bool fitBar) {
      if ( fitBar ) {
				// Prepare for a gradient brush which will fit this bar
        rect.Inflate( 1, 1 );

        if ( IsFlag( AttributesFlags.Show3D ) ) {
          if ( !m_rotatedView ) {
						Point3D pt = new Point3D();
						pt.x = 0;
						pt.y = 0;
						// In an unrotated 3D view, the rectangle is shifted by this cluster's
						// projected depth. It is then grown right and up to cover the side and top
						// faces.
						pt.z = m_nCluster * m_zDist;

            Point winPoint = m_engine3D.Project( ref pt );

            rect.Offset( winPoint.X, winPoint.Y );
            // For example, m_zWidth 40 gives 14 extra pixels of width and height.
            int totalWidth = (int)(m_zWidth * 0.35355);
            rect.Width += totalWidth; rect.Y -= totalWidth;
            rect.Height += totalWidth;
					}
				}
			}

			alternateColor = m_attributesThis.alternateColor;

      // The gradient runs along the bar's length: horizontal for horizontal charts, vertical
      // otherwise.
      return new LinearGradientBrush( rect, color, alternateColor, m_scaleInfo.m_bHorizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical );
		}

    /// <summary>
    /// Returns null with hitType Chart when no layout exists. EndPaint always runs, even when
    /// BeginPaint fails.
    /// </summary>
    public IUIObject HitTest(int xPos, int yPos, Rectangle bounds, out HitType hitType) {
      hitType = HitType.Chart;

      if (!this.HasLayout())
        return null;

      Point pt = new Point(xPos, yPos);
      // The test rectangle is grown right and upward by the 3D depth offset, so the projected back
      // faces count as inside.
      Rectangle rc = new Rectangle(m_scaleInfo.m_rcChart.left, m_scaleInfo.m_rcChart.top, m_scaleInfo.m_rcChart.Width, m_scaleInfo.m_rcChart.Height);
      rc.Width += m_scaleInfo.m_zDesp;
      rc.Height += m_scaleInfo.m_zDesp;
      rc.Y -= m_scaleInfo.m_zDesp;
      bool inside = rc.Contains(pt.X, pt.Y);

      this.CreateDetectGraphics(xPos, yPos);

      if (inside && (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0)
        hitType = HitType.PlotArea;

      IUIObject located = null;

      if (this.BeginPaint(true)) {
        // The border pen is at least 3 pixels wide, which widens the target for thin borders.
        m_penBorder = DrawingHelpers.CreatePen(Color.Black, Math.Max(3, (int)baseAttributes.border.width));
        m_brushFill = Brushes.Black;
        m_penMarker = Pens.Black;
        m_penMarkerLeft = Pens.Black;

        if ((m_dwTypeProp & GalleryProp.Axis) != 0)
          located = this.FindHitObject(inside, xPos, yPos, ref pt);
        else
          located = this.HitTestSeries(inside, xPos, yPos);

        m_penBorder.Dispose();
      }

      this.EndPaint();
      return located;
    }

    private IUIObject HitTestSeries(bool inside, int xPos, int yPos) {
      IUIObject located = this.CreateLayoutObject(inside, xPos, yPos, false);

      if (located != null)
        return located;
      if (!inside)
        return null;

      int seriesCount = m_scaleInfo.m_seriesCount;

      // With at most one visible series, or a gallery that takes no single-series grid, the whole
      // range goes into one cluster rectangle. Otherwise the plot is split into a grid with one
      // cell per visible sample.
      if (m_scaleInfo.m_visibleSeriesCount <= 1 || ((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) == 0 && !IsMulti(MultiFlag.Gallery))) {
        m_currentSeries = m_firstSeries = m_scaleInfo.m_firstSeries;
        m_lastSeries = m_scaleInfo.m_lastSeries;
        this.ComputeClusterRect(1, -1, 100);
      } else {
        int samples = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;

        // For example, 5 samples in 3 columns give 2 rows. On a 300-pixel-wide plot, x 150 past
        // the left edge is column 1, so row 1 maps to cell 4.
        int nCols = this.CalcColumnCount(), nRows = (samples + nCols - 1) / nCols;
        int rectWidth = (m_scaleInfo.m_rcChart.right - m_scaleInfo.m_rcChart.left) / nCols;
        int rectHeight = (m_scaleInfo.m_rcChart.bottom - m_scaleInfo.m_rcChart.top) / nRows;

        int c = (xPos - m_scaleInfo.m_rcChart.left) / rectWidth;
        int r = (yPos - m_scaleInfo.m_rcChart.top) / rectHeight;

        int seriesToDisplay = r * nCols + c;

        // When every series is visible and no multi-gallery is used, cells map to series by a
        // fixed stride of required series.
        if (!IsMulti(MultiFlag.Gallery) && m_scaleInfo.m_visibleSeriesCount == seriesCount)
          m_currentSeries = seriesToDisplay * cloneAttributes.GetReqSeries();
        else {
          int x = 0;
          // This walks groups of RequiredSeries and stops at the cell's visible group. For
          // example, with single-series groups and series 1 hidden, cell 2 ends at series 3.
          for (int i = 0; x < seriesCount; ) {
            SeriesAttributes attributes = dataSeries.GetSeriesAttributes(x);

            if (attributes.Visible) {
              if (i >= seriesToDisplay)
                break;

              i++;
            }

            x += attributes.RequiredSeries;
          }

          m_currentSeries = x;
        }

        m_firstSeries = m_lastSeries = m_currentSeries;

        // A cell past the last series has no chart.
        if (m_currentSeries >= seriesCount)
          return null;

        this.ComputeClusterRect(nCols, seriesToDisplay, cloneAttributes.volume);
      }

      this.ApplySeriesAttributes(m_currentSeries);
      this.LayoutPointLabels(true);

      int galleryIndex = cloneAttributes.galleryIndex;
      IGalleryType gallery = cloneAttributes.galleryType;
      bool realTime = false;
      IGalleryTypeHitTest ht = gallery as IGalleryTypeHitTest;
      IUIObject retObject = null;

      if (ht != null) {
        // A gallery with its own hit test decides directly. Otherwise the gallery is painted in
        // detect mode, and firstResult and lastResult of zero count as a point hit.
        if (ht.HitTest(galleryIndex, this, xPos, yPos, out retObject))
          realTime = true;
      } else {
        int firstResult, lastResult;

        m_bAxis = false;
        this.Prepare3DEngine();
        gallery.Paint(galleryIndex, this, out firstResult, out lastResult);
        this.Restore3DEngine();

        if (firstResult == 0 && lastResult == 0)
          realTime = true;
      }

      if (!realTime || retObject != null)
        return retObject;
      // A point hit with no object from the gallery becomes a tracker for the cursor's current
      // series and point. It is flagged in-between when InBetween is clear.
      return new PointTrackObject(dataSeries, m_currentSeries, m_currentPoint, (m_flags & PaintMarkFlags.InBetween) == 0, trackContext);
    }
  }
}
