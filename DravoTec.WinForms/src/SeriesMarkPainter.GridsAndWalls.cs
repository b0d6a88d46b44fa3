/*
 * Turns gallery properties into accumulation flags and paints a chart's zero grid lines,
 * value-range bands and a centred message. DrawFrontGrids chooses, for the back or front pass,
 * which axes get a zero line and calls DrawGridLine. DrawGridLine maps the value to a pixel and
 * hands it to DrawHeightLines or DrawDepthLines, which draw once per pane, flat or through
 * m_engine3D. FillAxisRange clamps a value range and passes the pixel band to DrawBackWall or
 * DrawSideWall. All of them share m_scaleInfo, m_gx, m_engine3D and paneOffsets.
 */
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

using RectangleF=System.Drawing.RectangleF;
using FontFamily=System.Drawing.FontFamily;
using PageSettings=System.Drawing.Printing.PageSettings;
using Trace=System.Diagnostics.Trace;
using DockStyle=System.Windows.Forms.DockStyle;

namespace DravoTec.WinForms {
	/// <summary>
	/// Paints grid lines, axis range walls and messages of a chart.
	/// </summary>
	internal sealed partial class SeriesMarkPainter : PaintMarkBase {
		#region paint
		/// <summary>
		/// Sets up the chart according to the specified type.
		/// </summary>
		private void ApplyGalleryProp(GalleryProp typeProp) {
			m_dwTypeProp=typeProp;
			// Connected markers need both the Connected and the Marker bits, so a marker-only
			// gallery leaves them off.
			m_bConnected=(m_dwTypeProp & GalleryProp.Connected)!=0;
			m_bConnectedMarkers=m_bConnected && ((m_dwTypeProp & GalleryProp.Marker)!=0);
			// Stacked and percentage types accumulate per value; Stacked100 additionally replaces
			// values with percentages.
			// GalleryProp.Stacked only says the gallery can stack; values add up only while the
			// series really are stacked.
			AttributesBase stackSource=m_attributesThis!=null ? m_attributesThis : baseAttributes;
			bool stackedNow=stackSource.stacked!=Stacked.No || m_scaleInfo.m_multiStacked;
			// Percentage galleries accumulate per value whether or not the series are stacked.
			m_nAccumulate=((((m_dwTypeProp & GalleryProp.Stacked)!=0 && stackedNow) || (m_dwTypeProp & GalleryProp.Percentage)!=0) ? ACCUMFLAG.PerValue : 0);
			// Unlike stackSource, this checks both the series and the base attributes, so
			// Stacked100 on either one turns on percentage replacement.
			if((m_attributesThis!=null && m_attributesThis.stacked==Stacked.Stacked100) || baseAttributes.stacked==Stacked.Stacked100) {
				m_nAccumulate|=ACCUMFLAG.PerValue | ACCUMFLAG.ReplacePercentage;
			}
			if((m_dwTypeProp & GalleryProp.AcumSeries)!=0) {
				m_nAccumulate|=ACCUMFLAG.PerSeries | ACCUMFLAG.Accumulate;
			}
			// With Normal stacking, cone and pyramid bars still accumulate per value.
			if(m_attributesThis!=null && m_attributesThis.stacked==Stacked.Normal) {
				if(m_attributesThis.barShape==BarShape.Cone || m_attributesThis.barShape==BarShape.Pyramid) {
					m_nAccumulate|=ACCUMFLAG.PerValue;
				}
			}
			// The highlight info is updated only while a highlight mode is active.
			if(m_modeHighlight!=Internal.Highlight.HighlightModes.None) {
				m_highlightInfo.ConnectedMarkers=m_bConnectedMarkers;
			}
		}

		#region paintAxis
		/// <summary>
		/// Draws the zero lines of the axes that belong to the current pass.
		/// </summary>
		private void DrawFrontGrids(bool bForce,bool bBack) {
			// Comparing the GridFront bit with bBack sends each axis to exactly one pass. With
			// GridFront set, it draws when bBack is false (true!=false); without it, it draws in
			// the back pass. bForce draws in either pass.
			if (bForce || ((m_axisY.Style & AxisStyles.GridFront)!=0)!=bBack) {
				if (m_axisY.HasZeroBreak()) {
					this.DrawGridLine(bBack, 0, m_axisY, m_scaleInfo.m_bHorizontal, m_axisX.Line, true, HighlightState.Always);
				}
			}
			// The X zero line is drawn only when the chart uses X data.
			if (m_scaleInfo.m_bUseXData &&
				(bForce || ((m_axisX.Style & AxisStyles.GridFront)!=0)!=bBack)
				) {
				if (m_axisX.HasZeroBreak()) {
					this.DrawGridLine(bBack, 0, m_axisX,!m_scaleInfo.m_bHorizontal, m_axisY.Line, true, HighlightState.Always);
				}
			}
		}
		/// <summary>
		/// Draws an axis line at the specified value.
		/// </summary>
		public int DrawGridLine(bool bBack, double value, Axis axis, bool bVertical, Line line, bool bDraw, HighlightState state) {
			Pen pen=this.CreatePenWithDimming(line, state);
			// A pixel outside the chart rectangle, edges included, is returned as -1. Callers can
			// pass bDraw=false just to find the position.
			int pos=axis.ValueToPixel(value);
			if (bVertical) {
				if (pos<m_scaleInfo.m_rcChart.left || pos>m_scaleInfo.m_rcChart.right) {
					pos=-1;
				}else if(bDraw) {
					this.DrawHeightLines(pen,pos,bBack);
				}
			}else{
				if (pos<m_scaleInfo.m_rcChart.top || pos>m_scaleInfo.m_rcChart.bottom) {
					pos=-1;
				}else if(bDraw) {
					this.DrawDepthLines(pen,pos,bBack);
				}
			}
			// The pen is disposed whether or not anything was drawn.
			pen.Dispose();
			return pos;
		}
		/// <summary>
		/// Draws horizontal line.
		/// </summary>
		public void DrawDepthLines(Pen pen, int y, bool bBack) {
			// Panes are passed only for horizontal charts; otherwise the enumerator gets null.
			foreach(Rectangle rcPane in new PaneEnumerator(m_scaleInfo.m_bHorizontal ? paneOffsets : null,m_scaleInfo)) {
				if(IsFlag(AttributesFlags.Show3D)) {
					// The back pass draws at wall depth. The front pass draws on the opposite
					// face: 0, or m_zMax when the wall sits at 0.
					int z=bBack ? m_scaleInfo.m_zWall : (m_scaleInfo.m_zWall!=0 ? 0 : m_scaleInfo.m_zMax);
					m_engine3D.DrawLine(m_gx,pen, rcPane.Left, y, z, rcPane.Right-1, y, z);
					bool bRight=bBack;
					// A negative x3D sign flips which pane edge gets the depth connector.
					if(m_scaleInfo.m_x3DSig<0) {
						bRight=!bBack;
					}
					int x=bRight ? rcPane.Right-1 : rcPane.Left;
					m_engine3D.DrawLine(m_gx,pen, x, y, 0, x, y, m_scaleInfo.m_zMax);
					continue;
				}
				// In 2D the line spans the pane to Right, while 3D stops at Right-1.
				m_gx.DrawLine(pen, rcPane.Left, y, rcPane.Right, y);
			}
		}
		/// <summary>
		/// Draws vertical line.
		/// </summary>
		public void DrawHeightLines(Pen pen, int x, bool bBack) {
			foreach(Rectangle rcPane in new PaneEnumerator(m_scaleInfo.m_bHorizontal ? null : paneOffsets,m_scaleInfo)) {
				if(IsFlag(AttributesFlags.Show3D)) {
					int z=bBack ? m_scaleInfo.m_zWall : (m_scaleInfo.m_zWall!=0 ? 0 : m_scaleInfo.m_zMax);
					m_engine3D.DrawLine(m_gx,pen, x, rcPane.Bottom, z, x, rcPane.Top, z);
					bool bBottom=bBack;
					// Without a floor, the depth connector moves to the other pane edge.
					if(!m_scaleInfo.HasFloor) {
						bBottom=!bBack;
					}
					int y=bBottom ? rcPane.Bottom : rcPane.Top;
					m_engine3D.DrawLine(m_gx,pen, x, y, 0, x, y, m_scaleInfo.m_zMax);
					continue;
				}
				m_gx.DrawLine(pen, x, rcPane.Top, x, rcPane.Bottom);
			}
		}
		#endregion
		#region walls
		/// <summary>
		/// Fills the band between two values of the specified axis.
		/// </summary>
		public void FillAxisRange(Brush brush, Color color, double from, double to, Axis axis) {
			double min,max;
			axis.GetScaledRange(out min, out max, true);
			// Clamping to the scaled range means a band lying wholly outside it collapses to
			// from==to and draws nothing.
			from=DrawingHelpers.ClampDouble(from,min,max);
			to=DrawingHelpers.ClampDouble(to,min,max);
			if(from==to) return;
			m_engine3D.SelectColor(m_gx,brush,color,BorderEffect.None);
			// The band runs from the pixel of "to" to one pixel before the pixel of "from".
			int pos=axis.ValueToPixel(to),
				endPos=axis.ValueToPixel(from)-1;
			// A non-horizontal axis gives a horizontal band, so it goes on the back wall.
			if(!axis.IsHorizontal(m_scaleInfo)) {
				this.DrawBackWall(brush,pos,endPos);
				return;
			}
			this.DrawSideWall(brush,pos,endPos);
		}
		/// <summary>
		/// Draws a vertical band between two horizontal positions.
		/// </summary>
		private void DrawSideWall(Brush brush, int left, int right) {
			Point3D[] points=new Point3D[4];
			Point3D[] floor=new Point3D[4];
			// The face lies at wall depth. The floor quad runs along the chart bottom from depth 0
			// to m_zMax.
			points[0].z = points[1].z = points[2].z = points[3].z = m_scaleInfo.m_zWall;
			floor[0].y = floor[1].y = floor[2].y = floor[3].y = m_rcChart.Bottom;
			floor[0].z=floor[1].z=0;
			floor[2].z=floor[3].z=m_scaleInfo.m_zMax;
			floor[0].x=floor[3].x=points[0].x=points[3].x=left;
			floor[1].x=floor[2].x=points[1].x=points[2].x=right;
			using(Pen pen=new Pen(brush)) {
				PaneCollection panes=m_scaleInfo.m_bHorizontal ? null : paneOffsets;
				foreach(Rectangle rcPane in new PaneEnumerator(panes,m_scaleInfo)) {
					// Each pane's band is inset by one pixel at top and bottom.
					points[0].y=points[1].y=rcPane.Top+1;
					points[2].y=points[3].y=rcPane.Bottom-1;
					m_engine3D.Polygon3D(m_gx,points,4,brush,pen);
				}
			}
			// The floor strip is drawn only in 3D charts that have a floor.
			if(IsFlag(AttributesFlags.Show3D) && m_scaleInfo.HasFloor) {
				m_engine3D.Plane(m_gx,floor,4,brush,null);
			}
		}
		/// <summary>
		/// Draws a horizontal band between two vertical positions.
		/// </summary>
		private void DrawBackWall(Brush brush, int top, int bottom) {
			Point3D[] points=new Point3D[4];
			Point3D[] side=new Point3D[4];
			points[0].z = points[1].z = points[2].z = points[3].z = m_scaleInfo.m_zWall;
			// The side plane sits at m_xWall and spans the full depth between the same top and
			// bottom.
			side[0].x = side[1].x = side[2].x = side[3].x = m_scaleInfo.m_xWall;
			side[1].z=side[2].z=0;
			side[0].z=side[3].z=m_scaleInfo.m_zMax;
			side[0].y=side[1].y=points[0].y=points[1].y=top;
			side[2].y=side[3].y=points[2].y=points[3].y=bottom;
			using(Pen pen=new Pen(brush)) {
				PaneCollection panes=m_scaleInfo.m_bHorizontal ? paneOffsets : null;
				foreach(Rectangle rcPane in new PaneEnumerator(panes,m_scaleInfo)) {
					points[0].x=points[3].x=rcPane.Left+1;
					points[1].x=points[2].x=rcPane.Right-1;
					m_engine3D.Polygon3D(m_gx,points,4,brush,pen);
				}
			}
			// The side plane is drawn in 3D only; unlike DrawSideWall, no floor check applies.
			if(IsFlag(AttributesFlags.Show3D)) {
				m_engine3D.Plane(m_gx,side,4,brush,null);
			}
		}
		#endregion
		#endregion

		#region lbl
		/// <summary>
		/// Returns the number of series required by the specified series.
		/// </summary>
		public override int GetReqSeries(int nSeries) {
			SeriesAttributes s = dataSeries.GetSeriesAttributes(nSeries);
			return s.RequiredSeries;
		}

		/// <summary>
		/// Draws a message in the centre of the chart.
		/// </summary>
		public void DrawCenteredText(Font font,string text) {
			Rectangle region=(Rectangle)m_scaleInfo.m_rcControl;
			// Inflate(-10,10) narrows the region by 10 on each side and grows it by 10 vertically,
			// so 400x300 becomes 380x320.
			region.Inflate(-10,10);
			DrawText t=new DrawText(this.GetElementColor(ElementColor.Text,m_attributesThis.pointLabels.textColor),StringAlignment.Center,StringAlignment.Center,DrawTextStyles.WordBreak);
			t.DrawString(m_gx,font,text,ref region);
			t.Dispose();
		}
		#endregion
		public override Color PrimaryColor { get {
			// In monochrome style both the primary and secondary colours are white.
			if(IsStyle(ChartStyles.Monochrome)) return Color.White;
			return m_chart.GetElementColor(ElementColor.BackgroundElement);
		}}
		public override Color SecondaryColor { get {
			if(IsStyle(ChartStyles.Monochrome)) return Color.White;
			return m_chart.GetElementColor(ElementColor.BackgroundOutsideElement);
		}}
	}
}
