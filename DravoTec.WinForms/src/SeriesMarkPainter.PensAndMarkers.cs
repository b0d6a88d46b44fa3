/*
 * Builds and caches the fill brush and the border and marker pens that match the current series
 * attributes, then draws markers with them. PrepareFillBrush and RefreshPens compare the wanted
 * mode, colors and line against the values kept in _fillMode, _color0, _color1 and m_lastLine.
 * They replace and dispose the held brush or pen only when something changed, and set NewBrush or
 * NewPen in m_flags when they do. DrawMarkerAt and DrawMarker then read m_brushFill, m_penBorder,
 * m_penMarker and m_penMarkerLeft. While m_bDetecting is set, the preparation methods return early
 * and the pen factories return clones of the border pen.
 */
namespace DravoTec.WinForms {
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms.Internal;

	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		/// <summary>
		/// Builds a brush only when the mode or colors differ from the cached ones; for example,
		/// Solid mode with _fillMode already Solid and the same color as _color0 leaves l_brush
		/// null, so the method returns and keeps the current brush.
		/// </summary>
		void PrepareFillBrush(ref Rectangle bounds, bool gradientFlag)
		{
			Color l_col0;
			Color l_col1;
			Color l_col2;

			Brush l_brush;
			FillMode l_mode;

			if(m_bDetecting)
				return;

			l_col0 = m_attributesThis.color;
			l_col1 = m_attributesThis.alternateColor;

			// l_col2 is the color handed to the 3D engine: the fill color, except in Monochrome,
			// where it becomes white.
			l_col2 = l_col0;
			l_brush = null;

			l_mode  = m_attributesThis.fillMode;

			switch(l_mode)
			{
				case FillMode.Solid:
					if(_fillMode != FillMode.Solid || l_col0 != _color0)
						l_brush = new SolidBrush(l_col0);
					break;

				case FillMode.Monochrome:
				case FillMode.Pattern:
					if(l_mode == FillMode.Monochrome)
					{
						l_col0 = Color.Black;
						l_col2 = l_col1 = Color.White;
					}

					if(_fillMode != FillMode.Pattern || l_col0 != _color0 || l_col1 != _color1)
						l_brush = CreateFillBrush(l_col0, l_col1);
					break;

				case FillMode.Gradient:
					if(_fillMode != FillMode.Gradient || l_col0 != _color0 || l_col1 != _color1)
						l_brush = CreateGradientBrush(l_col0, l_col1, bounds, gradientFlag);
					break;

				// Unknown fill modes leave l_brush null, so the existing brush and cache stay as
				// they are.
				default:
					l_brush = null;
					break;
			}

			if(l_brush == null)
				return;

			// The 3D engine sees the new brush before it replaces the cached one.
			if(m_engine3D != null)
				m_engine3D.SelectColor(m_gx, l_brush, l_col2, m_attributesThis.borderEffect);

			if(m_brushFill != null)
				m_brushFill.Dispose();

			m_brushFill = l_brush;

			_color0 = l_col0;
			_color1 = l_col1;
			_fillMode = l_mode;

			m_flags |= PaintMarkFlags.NewBrush;
		}

		/// <summary>
		/// The order matters: UpdateBorderPen sets m_bBorders, which UpdateMarkerPens reads.
		/// </summary>
		void RefreshPens()
		{
			if(m_bDetecting)
				return;

			UpdateBorderPen();
			UpdateMarkerPens();
		}

		// if the colors are updated then the edges : lines & pens will need to be
		// regenerated.
		void UpdateBorderPen()
		{
			// Gallery types flagged NeedPen stroke with the series line settings; the others use
			// the border settings, and only when borders are on.
			Boolean l_bUsePen = ((m_dwTypeProp & GalleryProp.NeedPen) != 0);
			LineInfo l_line;

			Pen l_pen = null;

			m_bBorders = !IsFlag(AttributesFlags.NoBorders);

			if(l_bUsePen || m_bBorders)
			{
				if(l_bUsePen)
					l_line = m_attributesThis.line;
				else
					l_line = m_attributesThis.border;

				// For pen types without UseBorderForLines, the line takes the fill color;
				// m_lastLine keeps this resolved color, so a color change alone forces a new pen.
				l_line.color = GetBorderColor(l_bUsePen && !IsFlag(AttributesFlags.UseBorderForLines));

				if(!l_line.Equals(ref m_lastLine) || m_penBorder == null)
				{
					l_pen = l_line.CreatePen();
					l_pen.Alignment = PenAlignment.Right;
					m_lastLine = l_line;
				}
			}
			else if(m_penBorder == null || m_penBorder.Color.A != 0)
			{
				// With neither a line pen nor borders, a transparent pen is used; it is created
				// once and then skipped while the held pen already has zero alpha.
				l_pen = new Pen(Color.Transparent);
			}

			if(l_pen != null)
			{
				if(m_penBorder != null)
					m_penBorder.Dispose();

				m_penBorder = l_pen;

				m_flags |= PaintMarkFlags.NewPen;
			}
		}

		void UpdateMarkerPens()
		{
			Color l_color;

			// Marker pens matter only for marker gallery types.
			if((m_dwTypeProp & GalleryProp.Marker) == 0)
				return;

			// Keeps the current marker pen when the multi mask shows no varying colors, there is
			// no border effect and borders are on.
			if(m_penMarker != null &&
			   (m_dwMultiMask & (MultiFlag.BorderColor | MultiFlag.Color)) == 0 &&
			   m_attributesThis.borderEffect == BorderEffect.None &&
			   m_bBorders)
				return;

			if(m_penMarker != null && !m_bDetecting)
				m_penMarker.Dispose();

			// With borders off, the marker outline takes the fill color so it blends with the
			// fill.
			l_color = GetBorderColor(!m_bBorders);

			m_penMarker = DrawingHelpers.CreatePen(l_color, m_attributesThis.border.width);

			// For Raised, the top and left edges are drawn white. Otherwise both pens are the same
			// object, which makes DrawMarkerShape take its single-outline paths.
			if(m_attributesThis.borderEffect == BorderEffect.Raised)
				m_penMarkerLeft = Pens.White;
			else
				m_penMarkerLeft = m_penMarker;
		}

		/// <summary>
		/// Monochrome wins and gives black; otherwise useFillColor gives the fill color, a border
		/// effect derives a color from the fill color, and failing both the border color is used.
		/// </summary>
		private Color GetBorderColor(Boolean useFillColor)
		{
			Color l_col;

			if(m_attributesThis.fillMode == FillMode.Monochrome || IsStyle(ChartStyles.Monochrome))
				return Color.Black;

			l_col = m_attributesThis.border.color;

			if(useFillColor)
				l_col = m_attributesThis.color;
			else if(m_attributesThis.borderEffect != BorderEffect.None)
				l_col = DrawingHelpers.GetBorderColor(m_attributesThis.borderEffect, m_attributesThis.color);

			return l_col;
		}

		/// <summary>
		/// Creates a Pen object for this Cluster
		/// </summary>
		public override Pen CreatePen(Line line, ElementColor elementColor)
		{
			if(m_bDetecting)
				return DrawingHelpers.ClonePen(m_penBorder);

			Color l_col = Color.Empty;

			if(IsStyle(ChartStyles.Monochrome))
				l_col = Color.Black;

			// Without a Line, the pen color comes from the element color.
			if(line == null)
				return new Pen(GetElementColor(elementColor, Color.Empty));

			return line.CreatePen(l_col);
		}

		/// <summary>
		/// Creates a Pen object for this Cluster
		/// </summary>
		public override Pen CreatePenWithDimming(Line line, HighlightState state)
		{
			if(m_bDetecting)
				return DrawingHelpers.ClonePen(m_penBorder);

			Color l_col = line.Color;

			if(IsStyle(ChartStyles.Monochrome))
				l_col = Color.Black;

			// The highlight state adjusts the color; a Highlighted pen is also drawn one pixel
			// wider.
			l_col = GetHighlightColor(l_col, state);

			Pen l_pen = line.CreatePen(l_col);

			if(state == HighlightState.Highlighted)
				l_pen.Width += 1f;

			return l_pen;
		}

		/// <summary>
		/// Creates a Pen object for this Cluster
		/// </summary>
		public override Pen CreateBorderPen(Color color, BorderEffect effect, out bool hasBorder)
		{
			Pen l_pen;

			// This branch returns the shared system pen and the other a new pen; hasBorder tells
			// the caller which one it got.
			if(IsFlag(AttributesFlags.NoBorders))
			{
				l_pen = Pens.Transparent;
				hasBorder = false;
			}
			else
			{
				l_pen = new Pen(DrawingHelpers.GetBorderColor(effect, color));
				hasBorder = true;
			}

			return l_pen;
		}

		public void DrawMarkerAt(int x, int y, int width, int height, bool drawLine)
		{
			MarkerShape l_shape = ResolveMarkerShape(m_currentSeries, m_attributesThis.markerShape, m_attributesThis.fillMode);
			// For non-marker galleries the border pen stands in for both outline pens, so pen
			// equals penLeft.
			bool l_bMark = (m_dwTypeProp & GalleryProp.Marker) != 0;

			DrawSizedMarker(m_gx,
			  l_shape,
			  x,
			  y,
			  width,
			  height,
			  drawLine ? m_penBorder : null,
			  m_brushFill != null ? m_brushFill : Brushes.Transparent,
			  l_bMark ? m_penMarker : m_penBorder,
			  l_bMark ? m_penMarkerLeft : m_penBorder,
			  m_markerFont,
			  l_bMark ? IsStyle(ChartStyles.Monochrome) : false,
			  m_attributesThis.image,
			  m_attributesThis.color);
		}

		public static void DrawSizedMarker(IGraphicsEx gx, MarkerShape shape, int x, int y, int width, int height, Pen linePen, Brush brush, Pen pen, Pen penLeft, Font font, bool monochrome, Image image, Color color)
		{
			// A non-zero height draws a bar, not a marker: x=50, y=20, width=6, height=4 fills a
			// 12 by 4 rectangle at (44,18).
			if(height != 0)
			{
				gx.FillRectangle(brush, x - width, y - height / 2, width * 2, height);
				return;
			}

			// Draws a legend-style line through the marker; width 6 spans 41 to 59 around x=50,
			// and the marker size is then halved to 3. Negative shapes are characters and get no
			// line.
			if(shape != MarkerShape.Picture && linePen != null && shape >= 0)
			{
				gx.DrawLine(linePen, x - width * 3 / 2, y, x + width * 3 / 2, y);

				width /= 2;
			}

			if(shape != MarkerShape.None)
				DrawMarkerShape(gx, x, y, width, shape, brush, pen, penLeft, monochrome, font, image, color);
		}

		public static void DrawMarkerShape(IGraphicsEx gx, int x, int y, int size, MarkerShape shape, Brush brush, Pen pen, Pen penLeft, bool monochrome, Font font, Image image, Color color)
		{
			Brush l_brush;
			// A marker is a square 2*size+1 pixels wide. With size 3 and x=10, l_x is 6, l_border
			// is 7 and l_x2 is 13.
			int l_border = 2 * size + 1;
			int l_x;
			int l_y;
			int l_x2;
			int l_y2;
			Pen l_pen;

			if(monochrome)
				l_brush = Brushes.Black;
			else
				l_brush = brush;

			l_x = x - size - 1;
			l_y = y - size - 1;
			l_x2 = l_x + l_border;
			l_y2 = l_y + l_border;

			switch(shape)
			{
				case MarkerShape.None:
					break;

				case MarkerShape.Rect:
				case MarkerShape.Picture:
					// Picture without an image falls back to a filled rectangle.
					if(shape == MarkerShape.Picture && image != null)
						gx.DrawImage(image, new RectangleF(x - size, y - size, size * 2 + 1, size * 2 + 1));
					else
					{
						gx.FillRectangle(l_brush, l_x, l_y, l_border, l_border);

						// Raised look: two inner lines in penLeft along the top and left, and
						// lines in pen along the bottom and right.
						if(pen != penLeft)
						{
							gx.DrawLine(penLeft, l_x + 1, l_y + 1, l_x + 1, l_y2);
							gx.DrawLine(penLeft, l_x + 1, l_y + 1, l_x2, l_y + 1);
							gx.DrawLine(pen, l_x, l_y2, l_x2, l_y2);
							gx.DrawLine(pen, l_x2, l_y, l_x2, l_y2);
						}
						else
							gx.DrawRectangle(pen, l_x, l_y, l_border, l_border);
					}
					break;

				case MarkerShape.Circle:
					gx.FillEllipse(l_brush, l_x, l_y, l_border, l_border);
					gx.DrawEllipse(pen, l_x, l_y, l_border, l_border);
					break;

				case MarkerShape.Triangle:
					// The apex is at the top and the base at y+size.
					Point[] l_triangle = new Point[3];
					l_triangle[0].X = x;
					l_triangle[0].Y = y - size;
					l_triangle[1].X = x - size;
					l_triangle[1].Y = y + size;
					l_triangle[2].X = x + size;
					l_triangle[2].Y = y + size;

					gx.FillPolygon(l_brush, l_triangle);
					gx.DrawPolygon(pen, l_triangle);

					if(pen != penLeft)
						gx.DrawLine(penLeft, l_triangle[0].X, l_triangle[0].Y, l_triangle[1].X, l_triangle[1].Y);
					break;

				case MarkerShape.Diamond:
					Point[] l_diamond = new Point[4];
					l_diamond[0].X = x;
					l_diamond[0].Y = y - size;
					l_diamond[1].X = x + size;
					l_diamond[1].Y = y;
					l_diamond[2].X = x;
					l_diamond[2].Y = y + size;
					l_diamond[3].X = x - size;
					l_diamond[3].Y = y;

					gx.FillPolygon(l_brush, l_diamond);
					gx.DrawPolygon(pen, l_diamond);

					// Highlights the upper-left edge of the diamond.
					if(pen != penLeft)
						gx.DrawLine(penLeft, l_diamond[0].X, l_diamond[0].Y + 1,
							l_diamond[3].X + 1, l_diamond[3].Y);
					break;

				case MarkerShape.HorizontalLine:
					// A one-pixel fill row inside a two-pixel-high outline.
					gx.FillRectangle(l_brush, l_x, y, l_border + 1, 1);
					gx.DrawRectangle(pen, l_x - 1, y - 1, l_border + 2, 2);
					break;

				case MarkerShape.VerticalLine:
					gx.FillRectangle(l_brush, x, l_y, 1, l_border + 1);
					gx.DrawRectangle(pen, x - 1, l_y - 1, 2, l_border + 2);
					break;

				case MarkerShape.Cross:
					// Outlines are drawn before the fills, so the fills cover the outline strokes
					// where the two bars cross.
					gx.DrawRectangle(pen, l_x - 1, y - 1, l_border + 2, 2);
					gx.DrawRectangle(pen, x - 1, l_y - 1, 2, l_border + 2);
					gx.FillRectangle(l_brush, l_x, y, l_border + 1, 1);
					gx.FillRectangle(l_brush, x, l_y, 1, l_border + 1);
					break;

				case MarkerShape.X:
					// The pen is made from the fill brush for the middle stroke of each diagonal;
					// the outline pen draws the strokes on each side, and it is disposed after
					// use.
					l_pen = DrawingHelpers.CreatePenFromBrush(l_brush);

					// The last four lines cap the four ends of the X with short horizontal
					// strokes.
					gx.DrawLine(pen, l_x - 1, l_y,   l_x2 - 1, l_y2);
					gx.DrawLine(l_pen, l_x,   l_y,   l_x2, l_y2);
					gx.DrawLine(pen, l_x + 1, l_y,   l_x2 + 1, l_y2);

					gx.DrawLine(pen, l_x2 - 1, l_y,   l_x - 1, l_y2);
					gx.DrawLine(l_pen, l_x2,   l_y,   l_x, l_y2);
					gx.DrawLine(pen, l_x2 + 1, l_y,   l_x + 1, l_y2);

					gx.DrawLine(pen, l_x - 1, l_y, l_x + 1, l_y);
					gx.DrawLine(pen, l_x - 1, l_y2, l_x + 1, l_y2);
					gx.DrawLine(pen, l_x2 - 1, l_y, l_x2 + 1, l_y);
					gx.DrawLine(pen, l_x2 - 1, l_y2, l_x2 + 1, l_y2);
					l_pen.Dispose();
					break;

				case MarkerShape.Marble:
					Engine3D.DrawMarble(gx, l_x, l_y, l_border, l_border, l_brush, pen, true, color);
					break;

				case MarkerShape.InvertedTriangle:
					Point[] l_invertedTriangle = new Point[3];
					l_invertedTriangle[0].X = x;
					l_invertedTriangle[0].Y = y + size;
					// The top-left corner uses the box corner l_x, l_y, and the apex points down
					// at y+size.
					l_invertedTriangle[1].X = l_x;
					l_invertedTriangle[1].Y = l_y;
					l_invertedTriangle[2].X = x + size;
					l_invertedTriangle[2].Y = l_y;

					gx.FillPolygon(l_brush, l_invertedTriangle);
					gx.DrawPolygon(pen, l_invertedTriangle);

					if(pen != penLeft)
						gx.DrawLine(penLeft, l_x + 1, l_y + 1, l_invertedTriangle[2].X - 1, l_y + 1);
					break;

				case MarkerShape.Many:
					// Draws three overlapping smaller shapes; the first two use fixed gray and
					// black.
					DrawMarkerShape(gx, x - 1, y - 1, size - 1, MarkerShape.Rect, Brushes.Gray, Pens.Black, penLeft, monochrome, font, image, color);
					DrawMarkerShape(gx, x + 1, y + 1, size - 1, MarkerShape.Circle, Brushes.Gray, Pens.Black, penLeft, monochrome, font, image, color);
					DrawMarkerShape(gx, x, y + 2, size - 1, MarkerShape.Triangle, brush, pen, penLeft, monochrome, font, image, color);
					break;

				default:
					// A negative shape value -N draws the character with code N, centered on x, y
					// in the marker font.
					if(shape < 0)
					{
						string l_string = new String((Char)Math.Abs((int)shape), 1);
						StringFormat l_format = new StringFormat();

						l_format.Alignment = StringAlignment.Center;
						l_format.LineAlignment = StringAlignment.Center;
						gx.DrawString(l_string, font, l_brush, x, y, l_format);
						l_format.Dispose();
					}
                    break;
			}
		}

		public override void DrawMarker(int x, int y, int z)
		{
			// Uses the marker size from the series attributes.
			DrawMarker(x, y, z, m_attributesThis.markerSize);
		}

		public override void DrawMarker(int x, int y, int z, int size)
		{
			bool l_bShow3D;

			if(m_attributesThis.markerShape == MarkerShape.None)
				return;

			l_bShow3D = IsFlag(AttributesFlags.Show3D);

			Point3D l_visible;

			// When the engine reports this point as visible, z is pushed back by m_zWidth before
			// projection.
			if(m_engine3D.IsVisible(0, 0, 100, out l_visible))
				z += m_zWidth;

			// With Show3D set, the 3D point is projected to screen coordinates.
			if(l_bShow3D)
			{
				Point3D p = new Point3D();

				p.x = x; p.y = y; p.z = z;

				Point l_pt = m_engine3D.Project(ref p);
				x = l_pt.X; y = l_pt.Y;
			}

			MarkerShape l_shape = ResolveMarkerShape(m_currentSeries, m_attributesThis.markerShape, m_attributesThis.fillMode);

			DrawMarkerShape(m_gx,
			  x,
			  y,
			  size,
			  l_shape,
			  m_brushFill,
			  m_penMarker,
			  m_penMarkerLeft,
			  IsStyle(ChartStyles.Monochrome),
			  m_markerFont,
			  m_attributesThis.image,
			  m_attributesThis.color);
		}

		public static MarkerShape ResolveMarkerShape(int series, MarkerShape shape, FillMode fillMode)
		{
			// Many cycles the shape per series through values 1 to 11; for example, series 13
			// gives 1 + 13 % 11 = 3.
			if(shape == MarkerShape.Many)
				shape = (MarkerShape)(1 + series % 11);

			// Marble is drawn only with a solid fill; any other fill mode gives a circle.
			if(shape == MarkerShape.Marble && fillMode != FillMode.Solid)
				shape = MarkerShape.Circle;

			return shape;
		}
	}
}
