/*
 * Draws a surface chart as stacked, filled level bands and also provides the matching legend items
 * and design-time sample data. The chart engine calls the IGalleryType Paint for each series and
 * point. It stores each series' last pixel position, and once a previous point and a previous
 * series both exist, the private Paint fills the four-cornered cell between them one band at a
 * time. GetStep sets the band height and a blender or a user color array sets the band colors.
 * BeforeLoop and NextItem use the same step and colors for the legend, and the public properties
 * request repaints through the ambient passed to SetAmbient.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.ComponentModel.Design.Serialization;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Galleries
{
	/// <summary>
	/// This class draws a Surface diagram.
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.1500.0", typeof(CodeDomSerializer))]
	public sealed class Surface: IGalleryType, IRequiresAmbient, IPersistable, ILegendItemCollection 
	{
		/// <summary>
		/// Source of default series colors, the global Y axis and repaints. It is null until
		/// SetAmbient runs, and CountVisible, GetTextExtent and NextColor's fallback read it
		/// directly.
		/// </summary>
		private IAmbient m_ambient;
		/// <summary>
		/// Border pen cloned at the start of a pass when grid or contour lines are on. It is shared
		/// by every band and disposed by Reset after the last point.
		/// </summary>
		private Pen m_penBorder = null;
		/// <summary>
		/// Last pixel position per series index, sized seriesCount + 1. A Y of -1 marks a point
		/// that was not painted.
		/// </summary>
		private Point[] m_points = null;
		/// <summary>
		/// Previous-point Y of the series handled in the preceding call, used as the previous
		/// series' previous-point corner of the cell.
		/// </summary>
		private int m_z = 0;
		private ColorBlender m_colorBlender = null;
		/// <summary>
		/// Number of level bands, computed on the first call of a pass.
		/// </summary>
		private int m_steps = 0;
		private string m_displayName;
		/// <summary>
		/// A positive value is a user-set step. Zero or negative makes GetStep derive a step, which
		/// it stores negated so the Step getter still reports 0.
		/// </summary>
		private double m_step = 0.0;
		/// <summary>
		/// Custom band colors. Null or an empty array selects the color blender instead.
		/// </summary>
		private Color[] m_colors;
		private bool m_showContourLines = false;
		private bool m_showGridLines = false;


		/// <summary>
		/// Initializes a new instance of the DravoTec.WinForms.Galleries.Surface class.
		/// </summary>
		public Surface()
		{
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
		}

		void IPersistable.Serialize(bool bSaving, IPersistBase arPersist) 
		{
			arPersist.Serialize("ShowContourLines", ref m_showContourLines, false);
			arPersist.Serialize("ShowGridLines", ref m_showGridLines, false);
			// The result is assigned back so that loading replaces the array.
			m_colors = (Color []) arPersist.Serialize("Colors", m_colors, null, ObjFlags.NotEmpty | ObjFlags.Persist);
		}
		
		#region IGalleryType Members

		/// <summary>
		/// Releases the pen cloned for the pass. Paint calls this after the last series and point,
		/// and m_points and m_steps are kept for the next pass.
		/// </summary>
		void IGalleryType.Reset()
		{
			if (m_penBorder != null)
			{
				m_penBorder.Dispose();
				m_penBorder = null;
			}

			return;
		}

		int IGalleryType.GetNumSeries(int subGallery)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int subGallery)
		{
			// Only the plain Surface sub-gallery may render in 3D. Every other sub-gallery gets
			// the same flags plus No3D.
			if (subGallery == (int)Gallery.Surface)
			{
				return GalleryProp.MustCluster |
					GalleryProp.NoDetect |
					GalleryProp.XY |
					GalleryProp.Centered |
					GalleryProp.Axis |
					GalleryProp.NoMulti |
					GalleryProp.NoClip |
					GalleryProp.ConnectedZAxis |
					GalleryProp.CustomLegend;
			}
			else
			{
				return GalleryProp.MustCluster |
					GalleryProp.NoDetect |
					GalleryProp.XY |
					GalleryProp.Centered |
					GalleryProp.Axis |
					GalleryProp.No3D |
					GalleryProp.NoMulti |
					GalleryProp.NoClip |
					GalleryProp.ConnectedZAxis |
					GalleryProp.CustomLegend;
			}
		}


		object IGalleryType.GetAttr(int subGallery, GalleryAttribute attrib, object arg, PaintMarkBase pm)
		{
			// Design mode gets wave-shaped sample data, and DesignString stores the name that
			// ToString returns. Every attribute except DesignObject returns null.
			if (attrib == GalleryAttribute.DesignObject)
			{
				return new WaveDataDesign();
			}
			else if (attrib == GalleryAttribute.DesignString)
			{
				m_displayName = arg as String;
				return null;
			}

			return null;
		}

		void IGalleryType.Paint(int subGalleryType, PaintMarkBase pm, out int seriesStep, out int pointStep)
		{
			// On the first call, the position array is reallocated only if the series count
			// changed, and the bands are counted. For example, minY 0, maxY 100 and step 10 give
			// 10 bands, and a range of 95 also gives 10, with a partial top band.
			if (pm.m_bFirst)
			{
				// allocate Points to keep last coordinates
				if (m_points == null || m_points.Length != pm.m_scaleInfo.m_seriesCount + 1)
					m_points = new Point[pm.m_scaleInfo.m_seriesCount+1];
			
				double stepY = GetStep(pm.m_axisY, pm.m_minY, pm.m_maxY);
				m_steps = (int) Math.Abs(Math.Ceiling((pm.m_maxY - pm.m_minY) / stepY));
			}

			// Colors and pen are prepared at the first point of series 0, after m_steps is known,
			// because SetupColors sizes the blender with it.
			if (pm.m_currentSeries == 0 && pm.m_currentPoint == pm.m_firstPoint)
			{
				SetupColors(pm.m_attributesThis.color, pm.m_attributesThis.alternateColor, m_steps);

				// create border pen
				if (m_showGridLines || m_showContourLines)
				{
					m_penBorder = (Pen)pm.m_penBorder.Clone();
				}
				else
				{
					m_penBorder = null;
				}
			}

			int xPix = pm.m_p3DMarker.x;
			// Points that are not painted store -1, so the private Paint skips every cell that
			// touches them.
			int yPix = pm.m_bPaint ? pm.m_xyValue : -1;

			// A cell needs both a previous point and a previous series. seriesSign picks the
			// neighbouring index when series run in descending order.
			if (pm.m_bPaint && pm.m_currentSeries != pm.m_firstSeries && pm.m_currentPoint != pm.m_firstPoint)
			{
				int seriesSign = (pm.m_lastSeries < pm.m_firstSeries) ? -1 : 1;
				Paint(pm, xPix, m_points[pm.m_currentSeries].X, yPix, m_points[pm.m_currentSeries].Y,
					m_z, m_points[pm.m_currentSeries - seriesSign].Y);
			}
			
			// Order matters here. m_z takes this series' old Y before it is overwritten and
			// carries it into the next call, while the previous series' entry read above already
			// holds its current-point Y.
			m_z = m_points[pm.m_currentSeries].Y;
			m_points[pm.m_currentSeries].X = xPix;
			m_points[pm.m_currentSeries].Y = yPix;
	
			// Each call advances one series without moving the point.
			seriesStep = 1;
			pointStep = 0;

			if (pm.m_currentSeries == pm.m_lastSeries && pm.m_currentPoint == pm.m_lastPoint)
				((IGalleryType)this).Reset();
		}

		/// <summary>
		/// Paints the cell between the current and the previous point of the current and the previous series, one level band at a time.
		/// </summary>
		/// <param name="pm"></param>
		/// <param name="xCurr">X of the current point</param>
		/// <param name="xPrev">X of the previous point</param>
		/// <param name="yCurr">Y of the current point in the current series</param>
		/// <param name="yPrev">Y of the previous point in the current series</param>
		/// <param name="yPrevSeriesPrev">Y of the previous point in the previous series</param>
		/// <param name="yPrevSeriesCurr">Y of the current point in the previous series</param>
		private void Paint(PaintMarkBase pm, int xCurr, int xPrev, int yCurr, int yPrev, int yPrevSeriesPrev, int yPrevSeriesCurr)
		{
			// Any unpainted corner (-1) leaves the cell empty.
			if (yCurr == -1 || yPrev == -1 || yPrevSeriesPrev == -1 || yPrevSeriesCurr == -1)
				return;

			IEngine3D _engine3D = pm.m_engine3D;    // helps to abstract 3D math operations 
			Point3D[] p3d    = new Point3D[4];
			Point3D[] workp3d = new Point3D[8];

			int nVertexCount = 0;

			int seriesSign = (pm.m_lastSeries < pm.m_firstSeries) ? -1 : 1;
			// zCurr places the series along the depth in proportion to its index. zNext shifts it
			// toward the neighbouring series, with the sign following series order.
			int zCurr = pm.m_p3DMarker.z + DrawingHelpers.MultiplyDivide(pm.m_zDist, pm.m_currentSeries, pm.m_scaleInfo.m_seriesCount);
			int zNext = zCurr - seriesSign * (pm.m_zDist + pm.m_zDist / pm.m_scaleInfo.m_seriesCount + 1);

			// Corners are in ring order: 0 is previous point/current series, 1 is previous
			// point/previous series, 2 is current point/previous series and 3 is current
			// point/current series.
			p3d[0].x = xPrev;
			p3d[0].y = yPrev;
			p3d[0].z = zCurr;

			p3d[1].x = xPrev;
			p3d[1].y = yPrevSeriesPrev;
			p3d[1].z = zNext;

			p3d[2].x = xCurr;
			p3d[2].y = yPrevSeriesCurr;
			p3d[2].z = zNext;

			p3d[3].x = xCurr;
			p3d[3].y = yCurr;
			p3d[3].z = zCurr;

			// a saddle cell is painted as two triangles
			bool bSaddle = (p3d[0].y > p3d[1].y && p3d[0].y > p3d[3].y && p3d[2].y > p3d[1].y && p3d[2].y > p3d[3].y) ||
				(p3d[0].y < p3d[1].y && p3d[0].y < p3d[3].y && p3d[2].y < p3d[1].y && p3d[2].y < p3d[3].y);

			Axis axisY = pm.m_axisY;
			double minY = pm.m_minY;
			double maxY = pm.m_maxY;
			// This is the same step used to count m_steps, so the bands run from minY to maxY.
			double step = GetStep(axisY, minY, maxY);
			// The lower pixel bound starts at the minimum Y pixel, and each band then starts from
			// the previous band's upper bound.
			int yLevelPix = pm.m_minYPix;
			double yLevel = minY;

			StartColors();
			for (int i=0; i<m_steps; i++)
			{
				// A brush is made per band and disposed at the end of the loop. The pen is either
				// the shared border pen when grid lines are on, which is kept, or one made from
				// the brush, which is disposed.
				Brush brush = new SolidBrush(NextColor(i));
				Pen pen = m_showGridLines ? m_penBorder : new Pen(brush);
				// Contour edges are drawn separately only when contour lines are on without grid
				// lines, since with grid lines the border pen already outlines every polygon.
				Pen penContour = (m_showContourLines && !m_showGridLines) ? m_penBorder : null;

				// Clamping ends the last partial band at maxY. With min 0, max 95 and step 10, the
				// tenth level of 100 becomes 95.
				yLevel += step;
				if (yLevel > maxY)
					yLevel = maxY;

				int yPrevLevelPix = yLevelPix;
				yLevelPix = axisY.ValueToPixel(pm.m_scaleInfo, yLevel);
				// This band's lower pixel bound starts one pixel past the previous band's upper
				// bound.
				yPrevLevelPix++;

				// In a saddle, diagonal corners 0 and 2 are both above or both below corners 1 and
				// 3, for example Y values 50, 10, 50, 10. The cell is then split into triangles
				// (0,1,2) and (0,3,2), each built from the first three entries.
				if (bSaddle)
				{
					// Corner 1 is restored because the second triangle overwrote it during the
					// previous band.
					p3d[1].x = xPrev;
					p3d[1].y = yPrevSeriesPrev;
					p3d[1].z = zNext;

					// OrderCornerPoints fills workp3d for the band between the two pixel bounds,
					// and a count of zero means there is nothing to draw.
					nVertexCount = Engine3D.OrderCornerPoints(p3d, workp3d, yLevelPix, yPrevLevelPix, 3);
					if (nVertexCount != 0)
					{
						_engine3D.Polygon3D(pm.m_gx, workp3d, nVertexCount, brush, pen);
						DrawBorderPolygon(pm.m_gx, _engine3D, workp3d, nVertexCount, yPrevLevelPix, penContour);
					}

					// Replacing corner 1 with the current point of the current series forms the
					// second triangle.
					p3d[1].x = xCurr;
					p3d[1].y = yCurr;
					p3d[1].z = zCurr;

					nVertexCount = Engine3D.OrderCornerPoints(p3d, workp3d, yLevelPix, yPrevLevelPix, 3);
					if (nVertexCount != 0)
					{
						_engine3D.Polygon3D(pm.m_gx, workp3d, nVertexCount, brush, pen);
						DrawBorderPolygon(pm.m_gx, _engine3D, workp3d, nVertexCount, yPrevLevelPix, penContour);
					}
				}
				else
				{
					nVertexCount = Engine3D.OrderCornerPoints(p3d, workp3d, yLevelPix, yPrevLevelPix, 4);
					if (nVertexCount != 0)
					{
						_engine3D.Polygon3D(pm.m_gx, workp3d, nVertexCount, brush, pen);
						DrawBorderPolygon(pm.m_gx, _engine3D, workp3d, nVertexCount, yPrevLevelPix, penContour);
					}
				}

				brush.Dispose();
				if (!m_showGridLines)
					pen.Dispose();
			}
		}

		/// <summary>
		/// Draws only the edges whose two ends both lie on the band's lower pixel bound, which is
		/// the contour at that level. The modulo wraps the last vertex back to the first.
		/// </summary>
		void DrawBorderPolygon(IGraphicsEx gx, IEngine3D engine, Point3D[] p3d, int nCount, int yThres, Pen pen)
		{
			if (!m_showContourLines || m_showGridLines)
				return;

			// draw the contour lines lying on the level
			for (int i = 0; i < nCount; i++)
			{
				int inext = (i+1) % nCount;
				if (p3d[inext].y != p3d[i].y || p3d[i].y != yThres)
					continue;
				engine.DrawLine(gx, pen, p3d[inext].x, p3d[inext].y, p3d[inext].z, p3d[i].x, p3d[i].y, p3d[i].z);
			}
		}

		private bool UseColorBlender
		{
			get{return m_colors == null || m_colors.Length == 0;}
		}

		/// <summary>
		/// With custom colors nothing is prepared. Otherwise it builds a blender of nSeriesCount
		/// steps from fromColor to toColor, and an empty toColor becomes a contrast of fromColor.
		/// </summary>
		private void SetupColors(Color fromColor, Color toColor, int nSeriesCount)
		{
			if (this.UseColorBlender)
			{
				if (toColor.IsEmpty)
					toColor = DrawingHelpers.ContrastColor(fromColor, 0f);
				
				m_colorBlender = new ColorBlender(fromColor, toColor, nSeriesCount);
			}
		}

		private void StartColors()
		{
			if (this.UseColorBlender)
				m_colorBlender.StartBlending();
		}

		/// <summary>
		/// The blender returns colors in call order and ignores index. Custom colors repeat by
		/// index, so with 3 colors band 4 uses colors[1], and empty entries fall back to the
		/// ambient default series color for that slot.
		/// </summary>
		private Color NextColor(int index)
		{
			if (UseColorBlender)
				return m_colorBlender.NextColor();

			Color color = m_colors[index % m_colors.Length];
			if (color.IsEmpty)
			{
				// undefined - take it from chart attributes
				color = m_ambient.GetDefaultSeriesColor(index % m_colors.Length);
			}
			return color;
		}

		/// <summary>
		/// Only a positive m_step persists. Otherwise the step is recomputed on each call from the
		/// axis CurrentStep, or as a tenth of the range when CurrentStep is not positive; for
		/// example, CurrentStep 0 with a range of 0 to 50 gives 5. The result is never negative.
		/// </summary>
		private double GetStep(Axis axisY, double minY, double maxY)
		{
			if (m_step <= 0.0)
			{
				m_step = -axisY.CurrentStep;
				if (m_step >= 0.0)
					m_step = -Math.Abs((maxY - minY) / 10.0);
			}
			return Math.Abs(m_step);
		}
		#endregion
		#region ILegendItemCollection members
		bool ILegendItemCollection.ShowInLegend
		{
			// The legend is shown only when this object is the chart's global gallery type, and
			// never without an ambient.
			get	{return m_ambient == null? false:m_ambient.GlobalAttributes.galleryType == this;}
		}

		int ILegendItemCollection.CountVisible()
		{
			Axis axis = m_ambient.GlobalAttributes.axisY;
			double minY, maxY;
			axis.GetScaledRange(out minY, out maxY, true);
			double stepY = this.GetStep(axis, minY, maxY);

			// With axis Min 0, Max 100 and a step of 20, this gives 5 legend items.
			return (int) Math.Ceiling((axis.Max - axis.Min) / stepY);
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get{return false;}
		}
		
		bool ILegendItemCollection.DrawLine(PaintMarkBase pm)
		{
			return false;
		}
		
		void ILegendItemCollection.BeforeLoop(PaintMarkBase pm, bool reverse, bool visibleOnly, ref bool extra)
		{
			int seriesCount = ((ILegendItemCollection)this).CountVisible();
			// Items are produced from the highest range down unless reverse swaps the order.
			extra = true;

			// By default items run from the highest band index down to 0, and reverse swaps this
			// to ascending order.
			pm.m_firstSeries = seriesCount - 1;
			pm.m_lastSeries = 0;

			if (reverse)
				DrawingHelpers.SwapInts(ref pm.m_firstSeries, ref pm.m_lastSeries);

			// setup loop parameters
			pm.m_seriesSign = (reverse? 1:-1);
			// Starts one step before the first item because NextItem advances before it uses the
			// index.
			pm.m_currentSeries = pm.m_firstSeries - pm.m_seriesSign;

			pm.SelectSeries(0);

			// Paint blends from color to alternateColor from low bands to high. The ascending
			// legend keeps that direction and the descending legend swaps the colors, so each
			// item's color matches its band.
			if (reverse)
			{
				SetupColors(pm.m_attributesThis.color, pm.m_attributesThis.alternateColor, seriesCount);
				return;
			}

			this.SetupColors(pm.m_attributesThis.alternateColor, pm.m_attributesThis.color, seriesCount);
		}

		void ILegendItemCollection.AfterLoop(PaintMarkBase pm)
		{
		}

		bool ILegendItemCollection.NextItem(PaintMarkBase pm, 
			bool bTopDownOrder, out string key, out string text, out ILegendBoxItem item, out int group)
		{
			key = text = null;
			item = null;
			group = -1;

			// Returns false once the last item has been produced.
			if (pm.m_currentSeries == pm.m_lastSeries)
				return false;

			pm.m_currentSeries += pm.m_seriesSign;
			// The band index doubles as the legend group.
			group = pm.m_currentSeries;

			// calculate the range covered by the color
			Axis axis = pm.m_axisY;
			double step = this.GetStep(axis, pm.m_minY, pm.m_maxY);
			ValueFormat vfmt = axis.GetActiveFormat();

			StringBuilder sb = new StringBuilder();
			// Both bounds are padded to the width of the longer of the formatted Max and Min. For
			// example, Min 0, Max 100, step 10 and item 3 give " 30 -  40".
			int labelLength = Math.Max(vfmt.FormatNumber(axis.Max).Length, vfmt.FormatNumber(axis.Min).Length);
			double d = axis.Min + step * pm.m_currentSeries;
			string s = vfmt.FormatNumber(d);
			s = s.PadLeft(labelLength, ' ');
			sb.Append(s);
			sb.Append(" - ");
			d = axis.Min + step * (pm.m_currentSeries + 1);
			s = vfmt.FormatNumber(d);
			s = s.PadLeft(labelLength, ' ');
			sb.Append(s);
			text = sb.ToString();

			pm.m_attributesThis.markerShape = MarkerShape.None;
			// The color is chosen by band index, so custom colors match Paint. With the blender,
			// the order of calls decides the color.
			pm.m_attributesThis.color = NextColor(pm.m_currentSeries);
			
			pm.CreateGDIObjects(true);

			return true;
		}
		
		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool extentFlag, out Size szKeyLegend)
		{
			szKeyLegend = Size.Empty;
			Axis axis = m_ambient.GlobalAttributes.axisY;

			ValueFormat vfmt = axis.GetActiveFormat();
			int labelLength = Math.Max(vfmt.FormatNumber(axis.Max).Length, vfmt.FormatNumber(axis.Min).Length);
			// The item width is measured from twice the label length in nines plus the separator;
			// for example, a label length of 3 gives "999999 - ".
			string s = (string.Empty.PadLeft(labelLength * 2, '9')) + " - ";

			extentFlag = true;
			return gx.MeasureString(s, font).ToSize();
		}
		
		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int nSeriesIndex, HighlightEventArgs args)
		{
			return false;
		}
		
		ILabelCollection ILegendItemCollection.Labels
		{
			get{return null;}
		}
		#endregion
		/// <summary>
		/// Invalidates the chart and re-paints it, while the Update property of Chart is set to false.
		/// </summary>
		private void Revalidate() {Revalidate(RepaintFlags.ChartView);}
		/// <summary>
		/// Repaints only when an ambient is attached, and the flag marks the request as coming from
		/// Revalidate.
		/// </summary>
		private void Revalidate(RepaintFlags repaint) {if (m_ambient != null) m_ambient.Repaint(repaint|RepaintFlags.RepaintFromRevalidateCall);}

		/// <summary>
		/// Returns the name of the gallery. 
		/// </summary>
		/// <returns>The name of gallery.</returns>
		public override string ToString() {return m_displayName == null? "Surface": m_displayName;}

		/// <summary>
		/// Gets or sets if the contour lines should be drawn.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("Surface.ShowContourLines")]
		[DefaultValue(false)]
		public bool ShowContourLines {get{return m_showContourLines;} set{m_showContourLines = value; Revalidate();}}

		/// <summary>
		/// Gets or sets the value indicating whether to draw the grid lines or not.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("Surface.ShowGridLines")]
		[DefaultValue(false)]
		public bool ShowGridLines {get{return m_showGridLines;} set{m_showGridLines = value; Revalidate();}}

		/// <summary>
		/// Gets or sets the array of colors to use for the individual levels.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public Color[] Colors
		{
			get{return m_colors;}
			set
			{
				// The setter copies the input, so later changes to the caller's array do not reach
				// the chart. The scale is also recalculated.
				if (value == null)
					m_colors = null;
				else 
				{
					m_colors = new Color[value.Length];
					value.CopyTo(m_colors, 0);
				}
				Revalidate(RepaintFlags.RecalculateScale|RepaintFlags.ChartView);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the steps in which surface levels are calculated.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("Surface.Step")]
		public double Step
		{
			// A derived step is stored as a negative number and reads as 0.
			get{return m_step < 0.0? 0.0:m_step;}
			set
			{
				// Zero or a negative value hands the step back to GetStep's automatic rule.
				m_step = value;
				Revalidate(RepaintFlags.RecalculateScale|RepaintFlags.ChartView);
			}
		}

		/// <summary>
		/// Determines whether the Step property should be persisted as part of DravoTec.NET object serialization.
		/// </summary>
		/// <returns>true, if the step property should be persisted, otherwise false.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStep() {return m_step > 0.0;}
	}

	/// <summary>
	/// Generates the design-time sample values that GetAttr returns for the Surface gallery.
	/// </summary>
	internal sealed class WaveDataDesign: IGalleryDesign
	{
		/// <summary>
		/// Y range set through SetRange and used to scale the generated values.
		/// </summary>
		private double m_min;
		private double m_max;
		#region IGalleryDesign Members

		public WaveDataDesign()
		{
		}

		void IGalleryDesign.GetRandomData(double[] data, Random rand, int k, int nMaxK, int series, int len)
		{
			// The value is min + (1 + sin × cos) × (max − min) / 2. The product lies between −1
			// and 1, so values stay within min..max; for example, sin = 1 and cos = 1 give max.
			data[0] = m_min + (1.0 + (Math.Sin(k * 2 * Math.PI / (nMaxK - 1))) * Math.Cos((series + 5) * 2 * Math.PI / (nMaxK - 1))) * (m_max - m_min) / 2.0;
		}

		void IGalleryDesign.SetRange(double minY, double maxY)
		{
			m_min = minY;
			m_max = maxY;
		}

		int IGalleryDesign.DesiredSeries
		{
			get{return -1;}
		}

		int IGalleryDesign.DesiredPoints
		{
			get{return -1;}
		}

		string IGalleryDesign.GetLabel(int i)
		{
			return null;
		}
		#endregion
	}
}
