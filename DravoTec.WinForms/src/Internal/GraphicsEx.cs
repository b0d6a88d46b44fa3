namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;

	/// <summary>
	/// The chart's drawing surface over a System.Drawing Graphics. It keeps the object being drawn
	/// (for hit testing) and the smoothing mode, and adds rotated text.
	/// </summary>
	public class GraphicsEx : IGraphicsEx, IDisposable
	{
		Graphics graphics;
		Bitmap screenBitmap;
		object currentObject;
		bool ownsGraphics;
		System.Windows.Forms.Control control;
		SmoothFlags smooth;

		public GraphicsEx(Graphics g)
		{
			graphics = g;
		}

		/// <summary>
		/// Graphics for drawing the control; with <paramref name="ownsGraphics"/> it is disposed
		/// with this object.
		/// </summary>
		public GraphicsEx(Graphics g, bool ownsGraphics, System.Windows.Forms.Control control) : this(g)
		{
			this.ownsGraphics = ownsGraphics;
			this.control = control;
		}

		/// <summary>The control drawn on, or null.</summary>
		public System.Windows.Forms.Control Control
		{
			get { return control; }
		}

		/// <summary>
		/// A surface with screen metrics for measuring text when no control graphics is at hand.
		/// </summary>
		public static IGraphicsEx FromScreen()
		{
			Bitmap bitmap = new Bitmap(1, 1);
			GraphicsEx gx = new GraphicsEx(Graphics.FromImage(bitmap));
			gx.screenBitmap = bitmap;
			return gx;
		}

		public Graphics Graphics
		{
			get { return graphics; }
			set { graphics = value; }
		}

		/// <summary>
		/// Object that the following drawing belongs to.
		/// </summary>
		public object CurrentObject
		{
			get { return currentObject; }
			set { currentObject = value; }
		}

		/// <summary>
		/// Native curves and curve paths are both drawn by GDI+.
		/// </summary>
		public GraphicsExCaps Caps
		{
			get { return (GraphicsExCaps) 3; }
		}

		public SmoothFlags Smooth
		{
			get { return smooth; }
			set
			{
				smooth = value;
				if (graphics == null)
					return;
				graphics.SmoothingMode = (value & SmoothFlags.Fill) != 0 || (value & SmoothFlags.Lines) != 0 ? SmoothingMode.AntiAlias : SmoothingMode.Default;
				graphics.TextRenderingHint = (value & SmoothFlags.Text) != 0 ? System.Drawing.Text.TextRenderingHint.AntiAlias : System.Drawing.Text.TextRenderingHint.SystemDefault;
			}
		}

		public Region Clip
		{
			get { return graphics.Clip; }
			set
			{
				if (value == null)
					graphics.ResetClip();
				else
					graphics.Clip = value;
			}
		}

		public void Dispose()
		{
			// Only the graphics this class created itself is released; a caller's graphics stays
			// with the caller.
			if (screenBitmap != null)
			{
				graphics.Dispose();
				screenBitmap.Dispose();
				screenBitmap = null;
			}
			else if (ownsGraphics && graphics != null)
			{
				graphics.Dispose();
				graphics = null;
			}
		}

		#region Lines and shapes

		public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
		{
			graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		public void DrawLine(Pen pen, Point p1, Point p2)
		{
			graphics.DrawLine(pen, p1, p2);
		}

		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		public void DrawRectangle(Pen pen, Rectangle rect)
		{
			graphics.DrawRectangle(pen, rect);
		}

		public void DrawRectangle(Pen pen, int x, int y, int width, int height)
		{
			graphics.DrawRectangle(pen, x, y, width, height);
		}

		public void FillRectangle(Brush brush, Rectangle rect)
		{
			graphics.FillRectangle(brush, rect);
		}

		public void FillRectangle(Brush brush, int x, int y, int width, int height)
		{
			graphics.FillRectangle(brush, x, y, width, height);
		}

		public void FillRectangle(Brush brush, RectangleF rect)
		{
			graphics.FillRectangle(brush, rect);
		}

		public void DrawPolygon(Pen pen, Point[] points)
		{
			graphics.DrawPolygon(pen, points);
		}

		public void FillPolygon(Brush brush, Point[] points)
		{
			graphics.FillPolygon(brush, points);
		}

		public void DrawEllipse(Pen pen, Rectangle rect)
		{
			graphics.DrawEllipse(pen, rect);
		}

		public void DrawEllipse(Pen pen, int x, int y, int width, int height)
		{
			graphics.DrawEllipse(pen, x, y, width, height);
		}

		public void FillEllipse(Brush brush, Rectangle rect)
		{
			graphics.FillEllipse(brush, rect);
		}

		public void FillEllipse(Brush brush, int x, int y, int width, int height)
		{
			graphics.FillEllipse(brush, x, y, width, height);
		}

		public void FillPie(Brush brush, Rectangle rect, float startAngle, float sweepAngle)
		{
			graphics.FillPie(brush, rect, startAngle, sweepAngle);
		}

		public void FillPie(Brush brush, int x, int y, int width, int height, float startAngle, float sweepAngle)
		{
			graphics.FillPie(brush, x, y, width, height, startAngle, sweepAngle);
		}

		public void DrawPie(Pen pen, Rectangle rect, float startAngle, float sweepAngle)
		{
			graphics.DrawPie(pen, rect, startAngle, sweepAngle);
		}

		public void DrawPath(Pen pen, GraphicsPath path)
		{
			graphics.DrawPath(pen, path);
		}

		public void FillPath(Brush brush, GraphicsPath path)
		{
			graphics.FillPath(brush, path);
		}

		public void DrawCurve(Pen pen, Point[] points, int offset, int numberOfSegments, float tension)
		{
			graphics.DrawCurve(pen, points, offset, numberOfSegments, tension);
		}

		#endregion

		#region Images

		public void DrawImage(Image image, int x, int y)
		{
			graphics.DrawImage(image, x, y);
		}

		public void DrawImage(Image image, int x, int y, Size size)
		{
			graphics.DrawImage(image, x, y, size.Width, size.Height);
		}

		/// <summary>
		/// Draws the part <paramref name="srcRect"/> of the image with its top left corner at (x, y).
		/// </summary>
		public void DrawImage(Image image, int x, int y, Rectangle srcRect)
		{
			graphics.DrawImage(image, x, y, srcRect, GraphicsUnit.Pixel);
		}

		public void DrawImage(Image image, Rectangle rect)
		{
			graphics.DrawImage(image, rect);
		}

		public void DrawImage(Image image, RectangleF rect)
		{
			graphics.DrawImage(image, rect);
		}

		public void DrawImage(Image image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes)
		{
			graphics.DrawImage(image, destRect, srcX, srcY, srcWidth, srcHeight, unit, attributes);
		}

		#endregion

		#region Text

		public SizeF MeasureString(string text, Font font)
		{
			return graphics.MeasureString(text, font);
		}

		public SizeF MeasureString(string text, Font font, int width)
		{
			return graphics.MeasureString(text, font, width);
		}

		public Region[] MeasureCharacterRanges(string text, Font font, RectangleF layoutRect, StringFormat format)
		{
			return graphics.MeasureCharacterRanges(text, font, layoutRect, format);
		}

		public float GetFontHeight(Font font)
		{
			return font.GetHeight(graphics);
		}

		public void DrawString(string text, Font font, Brush brush, float x, float y, StringFormat format)
		{
			graphics.DrawString(text, font, brush, x, y, format);
		}

		public void DrawString(string text, Font font, Brush brush, Rectangle rect, StringFormat format)
		{
			graphics.DrawString(text, font, brush, rect, format);
		}

		public void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format)
		{
			graphics.DrawString(text, font, brush, rect, format);
		}

		/// <summary>
		/// Draws text turned by angle degrees about pt, aligned on pt by the format.
		/// </summary>
		public void DrawStringAngle(string text, Font font, Brush brush, Point pt, StringFormat format, float angle)
		{
			GraphicsState state = graphics.Save();
			graphics.TranslateTransform(pt.X, pt.Y);
			graphics.RotateTransform(angle);
			graphics.DrawString(text, font, brush, 0, 0, format);
			graphics.Restore(state);
		}

		/// <summary>
		/// Draws text in rect turned by angle degrees about the rectangle's centre.
		/// </summary>
		public void DrawStringAngle(string text, Font font, Brush brush, Rectangle rect, StringFormat format, float angle)
		{
			DrawStringAngle(text, font, brush, rect, format, angle, new Point((rect.X + rect.Right) / 2, (rect.Y + rect.Bottom) / 2));
		}

		/// <summary>
		/// Draws text in rect turned by angle degrees about center.
		/// </summary>
		public void DrawStringAngle(string text, Font font, Brush brush, Rectangle rect, StringFormat format, float angle, Point center)
		{
			GraphicsState state = graphics.Save();
			graphics.TranslateTransform(center.X, center.Y);
			graphics.RotateTransform(angle);
			RectangleF r = new RectangleF(rect.X - center.X, rect.Y - center.Y, rect.Width, rect.Height);
			graphics.DrawString(text, font, brush, r, format);
			graphics.Restore(state);
		}

		#endregion

		/// <summary>
		/// Draws the image of a command at x, y, taken from the command's owner when the object
		/// given can resolve it.
		/// </summary>
		public void RenderCommand(int id, IUIObject obj, int x, int y)
		{
			Image image = CommandImages != null ? CommandImages(id) : null;
			if (image != null)
				graphics.DrawImage(image, x, y);
		}

		/// <summary>
		/// Resolves a command identifier to its image for RenderCommand.
		/// </summary>
		public Func<int, Image> CommandImages;
	}
}
