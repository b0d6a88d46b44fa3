using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries {
	/// <summary>
	/// <para>Paints Pie and Doughnut Charts: each series is a circle in its own cell of the plot
	/// area, and each point a slice whose angle is its share of the series total. A doughnut
	/// leaves the middle of the circle empty.</para></summary>
	[Serializable()]
	public sealed class Pie : IGalleryType, IPersistable {
		const int DefaultDoughnutThickness = 50;
		int doughnutThickness;
		int cell;
		float angle;
		double total;
		Rectangle bounds;

		public Pie() {
			doughnutThickness = DefaultDoughnutThickness;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist) {
			persist.Serialize("DoughnutThickness", ref doughnutThickness, DefaultDoughnutThickness);
		}

		/// <summary>Width of the doughnut ring, in percent of the radius.</summary>
		public int DoughnutThickness {
			get { return doughnutThickness; }
			set { doughnutThickness = Math.Max(1, Math.Min(100, value)); }
		}

		void IGalleryType.Reset() {
			cell = 0;
		}

		int IGalleryType.GetNumSeries(int subGallery) {
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int subGallery) {
			return GalleryProp.OneSeries | GalleryProp.NoMulti | GalleryProp.NoClip | GalleryProp.No3DView | GalleryProp.NoCluster;
		}

		object IGalleryType.GetAttr(int subGallery, GalleryAttribute attribute, object parameter, PaintMarkBase paint) {
			switch (attribute) {
				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes((Gallery) subGallery, parameter);
				default:
					return null;
			}
		}

		/// <summary>
		/// The cell of a series: the plot area split in a near-square grid, one cell per visible
		/// series, with the circle centered in it.
		/// </summary>
		internal static Rectangle GetCell(ScaleInfoBase scaleInfo, int index, int count) {
			Rectangle area = (Rectangle) scaleInfo.m_rcChart;
			count = Math.Max(1, count);
			double ratio = area.Height > 0 ? (double) area.Width / area.Height : 1;
			int columns = Math.Max(1, (int) Math.Ceiling(Math.Sqrt(count * ratio)));
			int rows = (count + columns - 1) / columns;
			if (rows * (columns - 1) >= count)
				columns--;
			rows = (count + columns - 1) / columns;
			index = Math.Min(index, columns * rows - 1);
			Rectangle rect = new Rectangle(
				area.Left + area.Width * (index % columns) / columns,
				area.Top + area.Height * (index / columns) / rows,
				area.Width / columns, area.Height / rows);
			int size = Math.Min(rect.Width, rect.Height) * 9 / 10;
			return new Rectangle(rect.X + (rect.Width - size) / 2, rect.Y + (rect.Height - size) / 2, size, size);
		}

		/// <summary>
		/// Sum of the magnitudes of the series' visible values.
		/// </summary>
		internal static double GetTotal(PaintMarkBase paint) {
			double sum = 0;
			int first = Math.Min(paint.m_firstPoint, paint.m_lastPoint), last = Math.Max(paint.m_firstPoint, paint.m_lastPoint);
			for (int i = first; i <= last; i++) {
				double value = paint.m_scaleInfo.m_data.Y[paint.m_currentSeries, i];
				if (!DataValues.IsHiddenValue(value))
					sum += Math.Abs(value);
			}
			return sum;
		}

		void IGalleryType.Paint(int subGalleryType, PaintMarkBase paint, out int seriesStep, out int pointStep) {
			PaintPoints(paint, PaintSlice, out seriesStep, out pointStep);
		}

		/// <summary>
		/// Paints a point of one series; the points are painted one after another. A hit test makes
		/// one call for the series: each point is drawn and the detect pixel checked; a hit leaves
		/// its point current and returns 0/0.
		/// </summary>
		internal static void PaintPoints(PaintMarkBase paint, Action<PaintMarkBase> paintPoint, out int seriesStep, out int pointStep) {
			seriesStep = 0;
			pointStep = 1;
			if (!paint.m_bDetecting) {
				paintPoint(paint);
				return;
			}
			for (int point = paint.m_firstPoint; ; point += paint.m_lastPoint > paint.m_firstPoint ? 1 : -1) {
				paint.m_currentPoint = point;
				paint.BeginLoop();
				paintPoint(paint);
				if (paint.DetectCheck()) {
					pointStep = 0;
					return;
				}
				if (point == paint.m_lastPoint)
					return;
			}
		}

		/// <summary>
		/// The cell of the current series: the number of visible series before it, as the hit test
		/// numbers the cells.
		/// </summary>
		internal static int CellOf(PaintMarkBase paint) {
			int cell = 0;
			for (int i = 0; i < paint.m_currentSeries; i++)
				if (paint.m_chart.IsSeriesVisible(i))
					cell++;
			return cell;
		}

		void PaintSlice(PaintMarkBase paint) {
			if (paint.m_currentPoint == paint.m_firstPoint) {
				// A series starts a new circle in its cell.
				cell = CellOf(paint);
				bounds = GetCell(paint.m_scaleInfo, cell, paint.m_scaleInfo.m_visibleSeriesCount);
				total = GetTotal(paint);
				angle = -90f;
			}

			double value = paint.m_scaleInfo.m_data.Y[paint.m_currentSeries, paint.m_currentPoint];
			if (!paint.m_hidden && total > 0 && !DataValues.IsHiddenValue(value)) {
				float sweep = (float) (Math.Abs(value) / total * 360.0);
				float middle = (angle + sweep / 2) * (float) Math.PI / 180f;
				int radius = bounds.Width / 2;
				Rectangle slice = bounds;
				// A separated slice moves out along its middle by its share of the radius.
				int separation = paint.m_attributesThis.separateSlice * radius / 100;
				slice.Offset((int) (Math.Cos(middle) * separation), (int) (Math.Sin(middle) * separation));
				if (paint.m_bPaint && slice.Width > 0) {
					paint.SelectSeriesPointUIObject(paint.m_currentSeries, paint.m_currentPoint);
					if (paint.m_attributesThis.gallery == Gallery.Doughnut)
						DrawRing(paint, slice, angle, sweep);
					else {
						paint.m_gx.FillPie(paint.m_brushFill, slice, angle, sweep);
						if (paint.m_penBorder != null)
							paint.m_gx.DrawPath(paint.m_penBorder, PiePath(slice, angle, sweep));
					}
				}
				// Point labels go inside the slice, at two thirds of the radius.
				int labelRadius = radius * 2 / 3 + separation;
				paint.m_p3DMarker.x = slice.X + slice.Width / 2 - separation + (int) (Math.Cos(middle) * (labelRadius));
				paint.m_p3DMarker.y = slice.Y + slice.Height / 2 - (int) (Math.Sin(middle) * separation) + (int) (Math.Sin(middle) * labelRadius);
				paint.m_p3DMarker.z = 0;
				angle += sweep;
			}
		}

		static GraphicsPath PiePath(Rectangle rect, float start, float sweep) {
			GraphicsPath path = new GraphicsPath();
			path.AddPie(rect, start, sweep);
			return path;
		}

		void DrawRing(PaintMarkBase paint, Rectangle rect, float start, float sweep) {
			int inset = rect.Width / 2 * (100 - doughnutThickness) / 100;
			Rectangle inner = Rectangle.Inflate(rect, -inset, -inset);
			using (GraphicsPath path = new GraphicsPath()) {
				path.AddArc(rect, start, sweep);
				if (inner.Width > 0)
					path.AddArc(inner, start + sweep, -sweep);
				path.CloseFigure();
				paint.m_gx.FillPath(paint.m_brushFill, path);
				if (paint.m_penBorder != null)
					paint.m_gx.DrawPath(paint.m_penBorder, path);
			}
		}

		public override string ToString() {
			return "Pie";
		}
	}
}
