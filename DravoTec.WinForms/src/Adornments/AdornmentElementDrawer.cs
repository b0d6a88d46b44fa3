/*
 * Reads an adornment element and its padding from a stream, then asks the host to draw that
 * element in a rectangle built from the caller's rectangle and that padding.
 */
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	internal sealed class AdornmentElementDrawer
	{
		internal System.Drawing.Rectangle padding;
		internal AdornmentElement element;

		/// <summary>
		/// The element value is read first and the padding rectangle second, so the stream must
		/// hold them in that order.
		/// </summary>
		public AdornmentElementDrawer(IStreamReader reader)
		{
			this.element = (AdornmentElement)reader.TakeInt32();
			this.padding = AdornmentPainter.ReadRectangle(reader);
		}

		public void DrawEmpty(IAdornmentHost host)
		{
			System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, 0, 0);
			host.DrawElement(null, this.element, ref r);
		}

		public void RenderInto(IAdornmentHost host, IGraphicsEx gx, ref System.Drawing.Rectangle r)
		{
			System.Drawing.Rectangle rcElement = r;

			rcElement.X += padding.X;
			rcElement.Y += padding.Y;

			// A non-negative padding size replaces the size, and a negative one shrinks it: width
			// 100 with padding -10 gives 90, and with padding 20 gives 20.
			if (padding.Width >= 0)
				rcElement.Width = padding.Width;
			else
				rcElement.Width += padding.Width;

			if (padding.Height >= 0)
				rcElement.Height = padding.Height;
			else
				rcElement.Height += padding.Height;

			host.DrawElement(gx, this.element, ref rcElement);
		} //RenderInto
	} //class AdornmentElementDrawer
}
