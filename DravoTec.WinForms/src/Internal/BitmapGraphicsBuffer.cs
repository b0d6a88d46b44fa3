/*
 * Buffers painting in one 32bpp ARGB bitmap: RequestBuffer frees the old bitmap and graphics
 * before making new ones, and PaintBuffer flushes pending drawing before returning the bitmap.
 */
namespace DravoTec.WinForms.Internal
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A graphics buffer over a 32-bit bitmap.
	/// </summary>
	internal sealed class BitmapGraphicsBuffer : GraphicsBuffer
	{
		Bitmap bitmap;
		Graphics graphics;

		public override Graphics RequestBuffer(Control control, int width, int height)
		{
			Dispose();
			// Zero or negative sizes become 1, so a 0 by 0 request yields a 1 by 1 bitmap.
			bitmap = new Bitmap(System.Math.Max(width, 1), System.Math.Max(height, 1), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			graphics = Graphics.FromImage(bitmap);
			return graphics;
		}

		public override Bitmap PaintBuffer(bool detach)
		{
			if (graphics != null)
				graphics.Flush();
			Bitmap result = bitmap;
			if (detach)
			{
				if (graphics != null)
					graphics.Dispose();
				graphics = null;
				bitmap = null;
			}
			return result;
		}

		public override void Dispose()
		{
			if (graphics != null)
				graphics.Dispose();
			if (bitmap != null)
				bitmap.Dispose();
			graphics = null;
			bitmap = null;
		}
	}
}
