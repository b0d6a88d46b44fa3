namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// Projects the chart's 3D box (x and y in pixels, z in depth pixels from the front) on the
	/// screen and draws solids in it. Without rotation the depth is drawn obliquely, up and to the
	/// right; with rotation the box is turned by the view angles about its center. With no view
	/// (2D) every z projects on the front plane.
	/// </summary>
	public sealed class Engine3D : IEngine3D
	{
		/// <summary>Screen offset of one depth pixel in the oblique view: half of cos 45°.</summary>
		const double Oblique = 0.35355;

		readonly Attributes3D view;
		RECT viewRect;
		RECT chartRect;
		int zMin;
		int zMax;
		Point current;
		Color faceColor;
		BorderEffect faceEffect;

		internal Engine3D(Attributes3D view)
		{
			this.view = view;
		}

		/// <summary>
		/// An engine that draws everything on the front plane.
		/// </summary>
		internal static Engine3D CreatePlain()
		{
			return new Engine3D(null);
		}

		bool Enabled
		{
			get { return view != null && view.Enabled; }
		}

		public int AngleX
		{
			get { return view == null ? 0 : view.AngleX; }
		}

		public int AngleY
		{
			get { return view == null ? 0 : view.AngleY; }
		}

		public bool Rotated
		{
			get { return Enabled && view.Rotated; }
		}

		/// <summary>
		/// Turns a point of the box into screen space; z then holds its depth from the viewer.
		/// </summary>
		public void Transform(ref Point3D point)
		{
			if (!Enabled)
			{
				point.z = 0;
				return;
			}
			if (!Rotated)
			{
				int depth = point.z;
				point.x += (int) Math.Round(depth * Oblique);
				point.y -= (int) Math.Round(depth * Oblique);
				return;
			}
			double cx = (chartRect.left + chartRect.right) / 2.0;
			double cy = (chartRect.top + chartRect.bottom) / 2.0;
			double cz = (zMin + zMax) / 2.0;
			double x = point.x - cx, y = point.y - cy, z = point.z - cz;
			Rotate(ref x, ref y, ref z);
			point.x = (int) Math.Round(x + cx);
			point.y = (int) Math.Round(y + cy);
			point.z = (int) Math.Round(z + cz);
		}

		/// <summary>
		/// Turns about Y by the horizontal angle, then about X by the vertical angle.
		/// </summary>
		void Rotate(ref double x, ref double y, ref double z)
		{
			double ay = AngleY * Math.PI / 180, ax = AngleX * Math.PI / 180;
			double x1 = x * Math.Cos(ay) + z * Math.Sin(ay);
			double z1 = -x * Math.Sin(ay) + z * Math.Cos(ay);
			double y1 = y * Math.Cos(ax) - z1 * Math.Sin(ax);
			double z2 = y * Math.Sin(ax) + z1 * Math.Cos(ax);
			x = x1;
			y = y1;
			z = z2;
		}

		public Point Project(ref Point3D point)
		{
			Point3D p = point;
			Transform(ref p);
			return new Point(p.x, p.y);
		}

		/// <summary>
		/// Whether a face whose outward normal is (x, y, z) faces the viewer; <paramref name="point"/>
		/// receives the normal turned into screen space.
		/// </summary>
		public bool IsVisible(int x, int y, int z, out Point3D point)
		{
			if (!Enabled)
			{
				point = new Point3D(x, y, z);
				return z < 0;
			}
			if (!Rotated)
			{
				point = new Point3D(x, y, z);
				return -Oblique * x + Oblique * y + z < 0;
			}
			double dx = x, dy = y, dz = z;
			Rotate(ref dx, ref dy, ref dz);
			point = new Point3D((int) Math.Round(dx), (int) Math.Round(dy), (int) Math.Round(dz));
			return dz < 0;
		}

		public void SelectView(ref RECT viewRect, ref RECT chartRect, int zMin, int zMax)
		{
			this.viewRect = viewRect;
			this.chartRect = chartRect;
			this.zMin = zMin;
			this.zMax = zMax;
		}

		/// <summary>
		/// Leaves room in <paramref name="rect"/> for the depth the oblique view adds above and to
		/// the right of the front.
		/// </summary>
		public void Resize(ref RECT rect, int angle, int depth, int depthCount)
		{
			if (!Enabled || Rotated)
				return;
			int offset = (int) Math.Round(depth * Math.Max(1, depthCount) * Oblique / Math.Max(1, depthCount));
			rect.right -= offset;
			rect.top += offset;
		}

		public void EraseBkgnd(IGraphicsEx gx, Color color)
		{
			// Drawn straight on the graphics, with no buffer of its own: the caller has just painted the background.
		}

		public void SelectColor(IGraphicsEx gx, Brush brush, Color color, BorderEffect effect)
		{
			faceColor = color;
			faceEffect = effect;
		}

		public void DrawLine(IGraphicsEx gx, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2)
		{
			Point3D from = new Point3D(x1, y1, z1), to = new Point3D(x2, y2, z2);
			gx.DrawLine(pen, Project(ref from), Project(ref to));
		}

		public void MoveTo3D(IGraphicsEx gx, int x, int y, int z)
		{
			Point3D p = new Point3D(x, y, z);
			current = Project(ref p);
		}

		public void LineTo3D(IGraphicsEx gx, Pen pen, int x, int y, int z)
		{
			Point3D p = new Point3D(x, y, z);
			Point next = Project(ref p);
			gx.DrawLine(pen, current, next);
			current = next;
		}

		Point[] ProjectAll(Point3D[] points, int count)
		{
			Point[] result = new Point[count];
			for (int i = 0; i < count; i++)
				result[i] = Project(ref points[i]);
			return result;
		}

		public void Plane(IGraphicsEx gx, Point3D[] points, int count, Brush brush, Pen pen)
		{
			Point[] pts = ProjectAll(points, count);
			if (brush != null)
				gx.FillPolygon(brush, pts);
			if (pen != null)
				gx.DrawPolygon(pen, pts);
		}

		public void Polygon3D(IGraphicsEx gx, Point3D[] points, int count, Brush brush, Pen pen)
		{
			Plane(gx, points, count, brush, pen);
		}

		/// <summary>
		/// Color of a side of a solid: the selected color, lighter on top and darker on the sides.
		/// </summary>
		Brush ShadeBrush(Brush brush, bool top)
		{
			Color color = faceColor;
			SolidBrush solid = brush as SolidBrush;
			if (solid != null)
				color = solid.Color;
			if (color.IsEmpty)
				return (Brush) brush.Clone();
			if (faceEffect == BorderEffect.None && solid == null)
				return new SolidBrush(color);
			return new SolidBrush(top ? ControlPaint.Light(color) : ControlPaint.Dark(color));
		}

		void Face3D(IGraphicsEx gx, Brush brush, Pen pen, params Point3D[] corners)
		{
			Point[] pts = ProjectAll(corners, corners.Length);
			gx.FillPolygon(brush, pts);
			if (pen != null)
				gx.DrawPolygon(pen, pts);
		}

		/// <summary>
		/// Draws the visible faces of a box; without depth only its front.
		/// </summary>
		public void Cuboid(IGraphicsEx gx, Point3D min, Point3D max, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags)
		{
			int x1 = Math.Min(min.x, max.x), x2 = Math.Max(min.x, max.x);
			int y1 = Math.Min(min.y, max.y), y2 = Math.Max(min.y, max.y);
			int z1 = Math.Min(min.z, max.z), z2 = Math.Max(min.z, max.z);
			if (z1 != z2 && Enabled)
			{
				Point3D normal;
				using (Brush side = ShadeBrush(brush, false))
				{
					if (IsVisible(1, 0, 0, out normal))
						Face3D(gx, side, pen, new Point3D(x2, y1, z1), new Point3D(x2, y1, z2), new Point3D(x2, y2, z2), new Point3D(x2, y2, z1));
					if (IsVisible(-1, 0, 0, out normal))
						Face3D(gx, side, pen, new Point3D(x1, y1, z1), new Point3D(x1, y1, z2), new Point3D(x1, y2, z2), new Point3D(x1, y2, z1));
				}
				using (Brush top = ShadeBrush(brush, true))
				{
					if (IsVisible(0, -1, 0, out normal))
						Face3D(gx, top, pen, new Point3D(x1, y1, z1), new Point3D(x2, y1, z1), new Point3D(x2, y1, z2), new Point3D(x1, y1, z2));
					if (IsVisible(0, 1, 0, out normal))
						Face3D(gx, top, pen, new Point3D(x1, y2, z1), new Point3D(x2, y2, z1), new Point3D(x2, y2, z2), new Point3D(x1, y2, z2));
				}
			}
			Brush front = clippedBrush != null && (faces & Face.Front) == 0 ? clippedBrush : brush;
			Point3D a = new Point3D(x1, y1, z1), b = new Point3D(x2, y2, z1);
			Point p1 = Project(ref a), p2 = Project(ref b);
			Rectangle rect = Rectangle.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
			if (!Rotated)
			{
				gx.FillRectangle(front, rect);
				// A flat box (the open and close ticks of OpenHighLowClose) still draws its border
				// as a line.
				if (pen != null && (rect.Width > 0 || rect.Height > 0))
					gx.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
			}
			else
				Face3D(gx, front, pen, new Point3D(x1, y1, z1), new Point3D(x2, y1, z1), new Point3D(x2, y2, z1), new Point3D(x1, y2, z1));
		}

		/// <summary>
		/// Draws a cylinder standing in the box: its body, and its top as an ellipse seen at the
		/// depth of the view.
		/// </summary>
		public void Cylinder(IGraphicsEx gx, Point3D min, Point3D max, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags)
		{
			int x1 = Math.Min(min.x, max.x), x2 = Math.Max(min.x, max.x);
			int y1 = Math.Min(min.y, max.y), y2 = Math.Max(min.y, max.y);
			int zc = (min.z + max.z) / 2;
			Point3D a = new Point3D(x1, y1, zc), b = new Point3D(x2, y2, zc);
			Point p1 = Project(ref a), p2 = Project(ref b);
			int ellipse = Enabled ? Math.Max(2, Math.Abs(max.z - min.z) / 2) : 0;
			Rectangle body = Rectangle.FromLTRB(p1.X, p1.Y, p2.X, p2.Y);
			gx.FillRectangle(brush, body);
			if (ellipse > 0)
			{
				Rectangle bottom = new Rectangle(body.X, body.Bottom - ellipse / 2, body.Width, ellipse);
				gx.FillEllipse(brush, bottom);
				using (Brush top = ShadeBrush(brush, true))
					gx.FillEllipse(top, new Rectangle(body.X, body.Y - ellipse / 2, body.Width, ellipse));
				if (pen != null)
					gx.DrawEllipse(pen, body.X, body.Y - ellipse / 2, body.Width, ellipse);
			}
			if (pen != null)
			{
				gx.DrawLine(pen, body.Left, body.Top, body.Left, body.Bottom);
				gx.DrawLine(pen, body.Right, body.Top, body.Right, body.Bottom);
			}
		}

		/// <summary>
		/// Draws a cone in the box; <paramref name="value"/> and <paramref name="marker"/> are the
		/// heights where the cut cone of a stacked segment starts and ends, out of the full height.
		/// </summary>
		public void Cone(IGraphicsEx gx, Point3D min, Point3D max, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags, int value, int marker)
		{
			Pyramid(gx, min, max, brush, pen, clippedBrush, faces, flags, value, marker, 0);
		}

		/// <summary>
		/// Draws a pyramid (or, with no sides, a cone) whose apex is at the top of the box.
		/// </summary>
		public void Pyramid(IGraphicsEx gx, Point3D min, Point3D max, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags, int value, int marker, int sides)
		{
			int x1 = Math.Min(min.x, max.x), x2 = Math.Max(min.x, max.x);
			int y1 = Math.Min(min.y, max.y), y2 = Math.Max(min.y, max.y);
			int zc = (min.z + max.z) / 2;
			int height = y2 - y1;
			double full = Math.Max(1, Math.Max(value, marker));
			double cx = (x1 + x2) / 2.0, half = (x2 - x1) / 2.0;
			double bottomHalf = marker > 0 ? half * (full - Math.Min(value, marker)) / full : half;
			double topHalf = marker > 0 ? half * (full - Math.Max(value, marker)) / full : 0;
			Point3D[] points = new Point3D[]
			{
				new Point3D((int) (cx - topHalf), y1, zc),
				new Point3D((int) (cx + topHalf), y1, zc),
				new Point3D((int) (cx + bottomHalf), y1 + height, zc),
				new Point3D((int) (cx - bottomHalf), y1 + height, zc),
			};
			Plane(gx, points, 4, brush, pen);
			if (sides > 0 && Enabled)
			{
				using (Brush side = ShadeBrush(brush, false))
					Plane(gx, new Point3D[] { points[1], new Point3D(points[1].x, y1, max.z), new Point3D(points[2].x, y2, max.z), points[2] }, 4, side, pen);
			}
		}

		/// <summary>
		/// Draws the segment of an area from one point to the next: a quadrilateral whose top runs
		/// from <paramref name="from"/> to <paramref name="heightTo"/> below it at the second point,
		/// and whose base runs from <paramref name="heightFrom"/> below <paramref name="to"/> at
		/// the first point to <paramref name="to"/>.
		/// </summary>
		public void Trapezoid(IGraphicsEx gx, Point3D from, Point3D to, Brush brush, Pen pen, Brush clippedBrush, Face faces, Flag3D flags, int heightFrom, int heightTo)
		{
			// from is the top corner at the start, to the bottom corner at the end; the top at the
			// end lies heightTo below from.y and the bottom at the start heightFrom below to.y.
			int topTo = from.y + heightTo;
			int bottomFrom = to.y + heightFrom;
			Point3D[] front = new Point3D[]
			{
				new Point3D(from.x, from.y, from.z),
				new Point3D(to.x, topTo, from.z),
				new Point3D(to.x, to.y, from.z),
				new Point3D(from.x, bottomFrom, from.z),
			};
			if (Enabled && from.z != to.z)
			{
				Point3D normal;
				using (Brush top = ShadeBrush(brush, true))
				{
					Point3D[] roof = new Point3D[]
					{
						new Point3D(from.x, from.y, from.z), new Point3D(to.x, topTo, from.z),
						new Point3D(to.x, topTo, to.z), new Point3D(from.x, from.y, to.z),
					};
					Plane(gx, roof, 4, top, pen);
				}
				if ((faces & Face.Right) != 0 && IsVisible(1, 0, 0, out normal))
					using (Brush side = ShadeBrush(brush, false))
						Plane(gx, new Point3D[] { new Point3D(to.x, topTo, from.z), new Point3D(to.x, topTo, to.z), new Point3D(to.x, to.y, to.z), new Point3D(to.x, to.y, from.z) }, 4, side, pen);
			}
			Point[] pts = ProjectAll(front, 4);
			gx.FillPolygon(brush, pts);
			if (pen != null)
			{
				if ((flags & Flag3D.CubeExactBorder) != 0)
					gx.DrawPolygon(pen, pts);
				else
					gx.DrawLine(pen, pts[0], pts[1]);
			}
		}

		/// <summary>
		/// Draws a round marker shaded from the color to white, like a marble.
		/// </summary>
		internal static void DrawMarble(IGraphicsEx gx, int x, int y, int width, int height, Brush brush, Pen pen, bool border, Color color)
		{
			Rectangle rect = new Rectangle(x, y, Math.Max(1, width), Math.Max(1, height));
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddEllipse(rect);
				using (PathGradientBrush shade = new PathGradientBrush(path))
				{
					shade.CenterPoint = new PointF(rect.X + rect.Width / 3f, rect.Y + rect.Height / 3f);
					shade.CenterColor = Color.White;
					shade.SurroundColors = new Color[] { color };
					gx.FillEllipse(shade, rect);
				}
			}
			if (border && pen != null)
				gx.DrawEllipse(pen, rect.X, rect.Y, rect.Width, rect.Height);
		}

		/// <summary>
		/// Copies the corners of a surface cell into <paramref name="work"/> clipped to the level band
		/// from <paramref name="level"/> to <paramref name="previousLevel"/> (y in pixels), and
		/// returns how many corners the clipped polygon has.
		/// </summary>
		internal static int OrderCornerPoints(Point3D[] corners, Point3D[] work, int level, int previousLevel, int count)
		{
			int top = Math.Min(level, previousLevel), bottom = Math.Max(level, previousLevel);
			int n = 0;
			for (int i = 0; i < count; i++)
			{
				Point3D a = corners[i], b = corners[(i + 1) % count];
				bool aIn = a.y >= top && a.y <= bottom;
				if (aIn && n < work.Length)
					work[n++] = a;
				// Crossings are added in the order the edge meets them, so the polygon stays simple.
				foreach (int edge in a.y <= b.y ? new int[] { top, bottom } : new int[] { bottom, top })
				{
					if ((a.y < edge && b.y > edge) || (a.y > edge && b.y < edge))
					{
						double t = (double) (edge - a.y) / (b.y - a.y);
						if (n < work.Length)
							work[n++] = new Point3D((int) (a.x + t * (b.x - a.x)), edge, (int) (a.z + t * (b.z - a.z)));
					}
				}
			}
			// A band that only touches the cell at a corner or along an edge has no area to fill.
			return n < 3 ? 0 : n;
		}
	}
}
