namespace DravoTec.WinForms.Adornments
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Draws a border from its pieces: the corners, the edges (stretched or tiled), and an
	/// optional simple border inside it.
	/// </summary>
	internal abstract class BorderRenderer : IDisposable
	{
		/// <summary>The color of the border images that shows the color outside the border.</summary>
		internal static readonly Color KeyColor = Color.Magenta;

		readonly AdornmentPainter source;
		SimpleBorder innerBorder;

		/// <summary>Draws the images with the key color mapped to nothing.</summary>
		protected ImageAttributes colorMap;

		protected BorderRenderer(AdornmentPainter source)
		{
			this.source = source;
			colorMap = new ImageAttributes();
			colorMap.SetColorKey(KeyColor, KeyColor);
		}

		/// <summary>
		/// Attributes that draw the key color of the images in <paramref name="external"/>.
		/// </summary>
		internal static ImageAttributes CreateColorMap(Color external)
		{
			ImageAttributes attributes = new ImageAttributes();
			ColorMap map = new ColorMap();
			map.OldColor = KeyColor;
			map.NewColor = external.IsEmpty ? Color.Transparent : external;
			attributes.SetRemapTable(new ColorMap[] { map });
			return attributes;
		}

		/// <summary>
		/// Draws a simple border of the type inside the image border.
		/// </summary>
		protected void SetBorderType(SimpleBorderType type)
		{
			innerBorder = new SimpleBorder(type);
		}

		/// <summary>The simple border drawn inside, or null.</summary>
		internal SimpleBorder InnerBorder
		{
			get { return innerBorder; }
		}

		public abstract void Draw(IGraphicsEx gx, BorderSection section, ref Rectangle r);

		public abstract void DrawTiled(IGraphicsEx gx, BorderSection section, ref Rectangle r, int orientation, bool horizontal);

		public abstract void PaintCorners(ref PaintInfo pi, ref Rectangle r);

		/// <summary>
		/// Shrinks <paramref name="r"/> to the content of the border when the border gives the
		/// content rectangle itself; false when the pieces must be measured instead.
		/// </summary>
		public virtual bool ShrinkContentRect(ref Rectangle r, bool inside, AdornmentPainter painter)
		{
			Rectangle content = painter.ContentRect;
			if (content.IsEmpty)
				return false;
			r = new Rectangle(r.X + content.X, r.Y + content.Y, r.Width - content.X - content.Width, r.Height - content.Y - content.Height);
			return true;
		}

		/// <summary>Size of the piece of a section.</summary>
		public abstract Size GetCornerSize(BorderSection section);

		public void Dispose()
		{
			colorMap.Dispose();
		}
	}
}
