/*
 * Drawing surface the chart draws through, implemented by GraphicsEx over a System.Drawing
 * Graphics. Besides plain shape, image and text calls, it carries a current object, capabilities,
 * clip, smoothing flags and rotated text, and it is disposable.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DravoTec.WinForms.Internal
{
	public interface IGraphicsEx : IDisposable
	{
		/// <summary>
		/// GraphicsEx returns a fixed integer cast here, since GraphicsExCaps names no members.
		/// </summary>
		GraphicsExCaps Caps { get; }
		/// <summary>
		/// In GraphicsEx, assigning null resets the clip instead of setting a null region.
		/// </summary>
		Region Clip { get; set; }
		/// <summary>
		/// GraphicsEx only stores and returns this value; nothing in it draws differently because
		/// of it.
		/// </summary>
		object CurrentObject { get; set; }
		void DrawCurve(Pen pen, Point[] points, int offset, int numberOfSegments, float tension);
		void DrawEllipse(Pen pen, Rectangle rect);
		void DrawEllipse(Pen pen, int x, int y, int width, int height);
		void DrawImage(Image image, int x, int y);
		void DrawImage(Image image, int x, int y, Size size);
		/// <summary>
		/// In GraphicsEx, srcRect is read in pixels.
		/// </summary>
		void DrawImage(Image image, int x, int y, Rectangle srcRect);
		void DrawImage(Image image, Rectangle rect);
		void DrawImage(Image image, RectangleF rect);
		void DrawImage(Image image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes);
		void DrawLine(Pen pen, int x1, int y1, int x2, int y2);
		void DrawLine(Pen pen, Point p1, Point p2);
		void DrawLine(Pen pen, float x1, float y1, float x2, float y2);
		void DrawPath(Pen pen, GraphicsPath path);
		void DrawPolygon(Pen pen, Point[] points);
		void DrawRectangle(Pen pen, Rectangle rect);
		void DrawRectangle(Pen pen, int x, int y, int width, int height);
		void DrawString(string text, Font font, Brush brush, float x, float y, StringFormat format);
		void DrawString(string text, Font font, Brush brush, Rectangle rect, StringFormat format);
		void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format);
		/// <summary>
		/// In GraphicsEx, each DrawStringAngle saves the graphics state, translates to the pivot,
		/// rotates, draws and restores, so the transform does not carry over to later calls.
		/// </summary>
		void DrawStringAngle(string text, Font font, Brush brush, Point pt, StringFormat format, float angle);
		/// <summary>
		/// The pivot is the rectangle's middle, found by integer division; for X 10 and Right 15 it
		/// is 12.
		/// </summary>
		void DrawStringAngle(string text, Font font, Brush brush, Rectangle rect, StringFormat format, float angle);
		/// <summary>
		/// The rectangle is shifted by minus the centre before drawing, so it lands in place after
		/// the translate; for rect X 10 and centre X 30, the drawing X is -20.
		/// </summary>
		void DrawStringAngle(string text, Font font, Brush brush, Rectangle rect, StringFormat format, float angle, Point center);
		void FillEllipse(Brush brush, Rectangle rect);
		void FillEllipse(Brush brush, int x, int y, int width, int height);
		void FillPath(Brush brush, GraphicsPath path);
		void FillPie(Brush brush, Rectangle rect, float startAngle, float sweepAngle);
		void FillPie(Brush brush, int x, int y, int width, int height, float startAngle, float sweepAngle);
		void FillPolygon(Brush brush, Point[] points);
		void FillRectangle(Brush brush, Rectangle rect);
		void FillRectangle(Brush brush, int x, int y, int width, int height);
		void FillRectangle(Brush brush, RectangleF rect);
		/// <summary>
		/// GraphicsEx measures the font height against its own graphics.
		/// </summary>
		float GetFontHeight(Font font);
		/// <summary>
		/// Read-only here, though GraphicsEx also lets it be set.
		/// </summary>
		Graphics Graphics { get; }
		SizeF MeasureString(string text, Font font);
		SizeF MeasureString(string text, Font font, int width);
		/// <summary>
		/// GraphicsEx draws the image that its CommandImages delegate returns for the identifier,
		/// and draws nothing when either is null.
		/// </summary>
		void RenderCommand(int id, IUIObject obj, int x, int y);
		/// <summary>
		/// In GraphicsEx, the Fill or Lines flag turns on anti-aliased shapes and the Text flag
		/// turns on anti-aliased text; with no graphics, only the flags are stored.
		/// </summary>
		SmoothFlags Smooth { get; set; }
	}
}
