using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// Implements an image background.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class ImageBackground : MarshalByRefObject, IAdornment, IPersistable, IBackgroundAdornment {
		ImageMode imageMode;
		Image img;
		Rectangle rectBounds;
		IAdornmentHost host;
		Color clrBack;
		PixelFormat pixelFormat;

		/// <summary>
		/// Creates a new instance of the <see cref="ImageBackground"/> class.
		/// </summary>
		public ImageBackground() {
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ImageBackground"/> class.
		/// </summary>
		public ImageBackground(string path) {
			this.Image = System.Drawing.Image.FromFile(path);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ImageBackground"/> class.
		/// </summary>
        public ImageBackground(Image image) {
			this.Image = image;
		}

		/// <summary>
		/// Gets a string representation for this control.
		/// </summary>
		/// <returns>A String containing a fully qualified type name.</returns>
		public override string ToString() {
			return "Image";
		}

		void IPersistable.Serialize(bool saving, IPersistBase ip) {
			// Stretch is the default, matching the Mode property's DefaultValue.
			imageMode = (ImageMode)ip.Serialize("Mode", imageMode, ImageMode.Stretch);
			ip.Serialize("Image", ref this.img);
			ip.Serialize("BackColor", ref this.clrBack);
			// The pixel format is cached once the image is saved or loaded, so a
			// loaded image gets its own format.
			pixelFormat = (img == null) ? PixelFormat.Undefined : img.PixelFormat;
		}

		void IDisposable.Dispose() {
			// The image is disposed with this adornment, including one supplied through the
			// constructor or the Image property.
			if (img != null) {
				img.Dispose();
			}
		}

		/// <summary>
		/// Returns the part of the image from pt to its bottom-right corner, trimmed so that, drawn
		/// at (x, y), it does not pass the right or bottom of r.
		/// </summary>
		private Rectangle GetSize(Size size, Point pt, Rectangle r, int x, int y) {
			Rectangle rectSize = new Rectangle(pt.X, pt.Y, size.Width - pt.X, size.Height - pt.Y);

			if (rectSize.Width <= 0) {
				return Rectangle.Empty;
			}
			if (x + rectSize.Width > r.Right) {
				rectSize.Width = r.Right - x;
			}
			if (y + rectSize.Height > r.Bottom) {
				rectSize.Height = r.Bottom - y;
			}
			return rectSize;
		}

		private void FillRectangle(IGraphicsEx gx, Rectangle rect, Color clr) {
			// A BackColor that is set overrides the colour passed in by the caller.
			Color fillColor = this.clrBack.IsEmpty ? clr : this.clrBack;
			Brush b = new SolidBrush(fillColor);
			gx.FillRectangle(b, rect);
			b.Dispose();
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle rectClip, ref AdornmentInfo info, ref PaintInfo pi) {
			Color color = info.clrBack;
			if (color.IsEmpty && info.host != null) {
				//use ambient if not defined
				color = info.host.FrameAmbient.GetElementColor(ElementColor.Frame);
			}
			if (color.IsEmpty) {
				color = info.clrExternal;
			}
			// Without an image, the whole clip is filled with the backdrop colour.
			if (this.img == null) {
				this.FillRectangle(gx, rectClip, color);
				return AdornmentFlags.SkipInternal;
			}

			// rectBounds comes from RecalcLayout; while it is empty, the clip rectangle is used as
			// the image area.
			Rectangle r = this.rectBounds.IsEmpty ? rectClip : this.rectBounds;
			Point ptOffset = info.ptOffset;
			if ((pi.paintBar & PaintBar.NoScroll) == 0 || (pi.paintBar & PaintBar.BackSurface) == 0) {
				/*
				 * Adornments of scrollable frames are offset at their node location; the 'ptOffset'
				 * field of the AdornmentInfo structure holds the current scroll offset.
				 */
				r.Offset(-ptOffset.X, -ptOffset.Y);
			}

			Size imageSize = this.img.Size;
			Rectangle actSize = new Rectangle();

			ImageMode mode = this.imageMode;
			// Watermark fading goes through a colour matrix on an ImageAttributes; a metafile is
			// drawn stretched instead.
			if (mode == ImageMode.Watermark && this.img is Metafile) {
				mode = ImageMode.Stretch;
			}

			switch (mode) {
				case ImageMode.Stretch: {
						// Only images whose pixel format carries alpha get the backdrop first,
						// because their transparent pixels would otherwise show whatever was
						// painted before; opaque images cover it anyway.
						if ((this.pixelFormat & (PixelFormat.Alpha | PixelFormat.PAlpha)) != 0) {
							this.FillRectangle(gx, rectClip, color);
						}
						// The image is stretched to the layout bounds, which can be larger than
						// the clip, so drawing is limited to rectClip and the clip is cleared
						// afterwards.
						Region region = new Region(rectClip);
						gx.Clip = region;
						gx.DrawImage(this.img, (RectangleF)r);
						region.Dispose();
						gx.Clip = null;
						break;
					}
				case ImageMode.Clipped: {
						this.FillRectangle(gx, rectClip, color);

						// The source rectangle begins at the scroll offset. It is empty when the
						// offset lies past the image's width.
						actSize = this.GetSize(imageSize, ptOffset, rectClip, rectClip.X, rectClip.Y);
						if ((pi.paintBar & PaintBar.BackSurface) != 0 && (pi.paintBar & PaintBar.NoScroll) == 0) {
							actSize.Location = rectClip.Location;
						}
						gx.DrawImage(this.img, rectClip.X, rectClip.Y, actSize);
						break;
					}
				case ImageMode.Tile: {
						if ((this.pixelFormat & (PixelFormat.Alpha | PixelFormat.PAlpha)) != 0) {
							this.FillRectangle(gx, rectClip, color);
						}

						Point offset = rectClip.Location;
						if ((pi.paintBar & PaintBar.NoScroll) == 0) {
							offset.Offset(ptOffset);
						}

						// The first row and column start partway into the image so tiles stay
						// aligned to the scroll offset. With offset.X 250 and a width of 100, the
						// first tile begins at image column 50 and is 50 pixels wide.
						actSize.Y = offset.Y % imageSize.Height;
						int y = rectClip.Top;

						while (y < rectClip.Bottom) {
							actSize.X = offset.X % imageSize.Width;
							actSize.Height = imageSize.Height - actSize.Y;
							if (y + actSize.Height > rectClip.Bottom) {
								actSize.Height = rectClip.Bottom - y;
							}
							int x = rectClip.Left;

							while (x < rectClip.Right) {
								actSize.Width = imageSize.Width - actSize.X;
								if (x + actSize.Width > rectClip.Right) {
									actSize.Width = rectClip.Right - x;
								}
								gx.DrawImage(this.img, x, y, actSize);
								// Only the first tile of each row starts mid-image; later tiles
								// use the full width, trimmed at the right edge.
								actSize.X = 0;
								x += actSize.Width;
							}

							// Only the first row starts mid-image; later rows begin at image row
							// 0.
							actSize.Y = 0;
							y += actSize.Height;
						}

						break;
					}
				case ImageMode.Center:
				case ImageMode.Watermark: {
						this.FillRectangle(gx, rectClip, color);

						// The image is centred in the layout bounds, not the clip. With r.Width
						// 200 and an image 300 wide, x lands 50 pixels left of r.X, and the block
						// below trims those 50 from the source.
						int x = r.X + (r.Width - imageSize.Width) / 2;
						int y = r.Y + (r.Height - imageSize.Height) / 2;

						actSize = new Rectangle(0, 0, imageSize.Width, imageSize.Height);
						if (x + actSize.Width > rectClip.Right) {
							actSize.Width = rectClip.Right - x;
						}
						if (y + actSize.Height > rectClip.Bottom) {
							actSize.Height = rectClip.Bottom - y;
						}
						// When the image starts left of the clip, the source rectangle skips the
						// hidden part and drawing begins at the clip edge.
						if (x < rectClip.X) {
							actSize.Width -= rectClip.X - x;
							actSize.X = rectClip.X - x;
							x = rectClip.X;
						}
						if (y < rectClip.Y) {
							actSize.Height -= rectClip.Y - y;
							actSize.Y = rectClip.Y - y;
							y = rectClip.Y;
						}

						if (this.imageMode == ImageMode.Center) {
							gx.DrawImage(this.img, x, y, actSize);
						}
						else {
							this.FillRectangle(gx, rectClip, color);

							ImageAttributes imageAttributes = new ImageAttributes();
							ColorMatrix clrMatrix = new ColorMatrix();
							// Matrix33 scales the alpha channel, so the image is drawn at 40%
							// opacity over the backdrop.
							clrMatrix.Matrix33 = 0.4f;
							imageAttributes.SetColorMatrix(clrMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

							gx.DrawImage(this.img, new Rectangle(x, y, actSize.Width, actSize.Height),
								actSize.X, actSize.Y, actSize.Width, actSize.Height, GraphicsUnit.Pixel, imageAttributes);
						}
						break;
					}
			}
			// The adornment always paints the whole clip area itself.
			return AdornmentFlags.SkipInternal;
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle rect, ref Rectangle rectLayout, int lMargin) {
			this.rectBounds = rectLayout;
		}

		void IAdornment.GetInternalOffset(IAdornment after, DockArea dockArea, out int x, out int y) {
			x = y = 0;
		}

		AdornmentFlags IAdornment.Flags {
			get {
				return AdornmentFlags.None;
			}
		}

		IAdornmentHost IAdornment.Host {
			get {
				return this.host;
			}
			set {
				this.host = value;
			}
		}

		Color IAdornment.Color {
			get {
				return Color.Transparent;
			}
			set {
			}
		}

		/// <summary>
		/// Gets the assembly name for this adornment that indicates in which assembly it was created.
		/// </summary>
		/// <seealso cref="ChartWindow.FileNameToType">FileNameToType Method</seealso>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string AssemblyName {
			get {
				return this.GetType().Assembly.GetName().Name;
			}
			set {
				// public String is enough for XML serialization
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how the image is to be displayed.
		/// </summary>
		/// <value>The mode.</value>
		[NotifyParentProperty(true), DefaultValue(ImageMode.Stretch)]
		[EldevexDescription("ImageBackground.Mode")]
		public ImageMode Mode {
			get {
				return this.imageMode;
			}
			set {
				this.imageMode = value;
				if (this.host != null) {
					this.host.OnAdornmentDirty(false, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets the image assigned to the background.
		/// </summary>
		/// <value>The image.</value>
		[NotifyParentProperty(true), DefaultValue(null)]
		[EldevexDescription("ImageBackground.Image")]
		public Image Image {
			get {
				return this.img;
			}
			set {
				this.img = value;
				// The cached pixel format decides whether Stretch and Tile paint a backdrop under
				// the image.
				this.pixelFormat = (value == null) ? PixelFormat.Undefined : value.PixelFormat;
				if (this.host != null) {
					this.host.OnAdornmentDirty(false, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the background behind the image.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("ImageBackground.BackColor")]
		public Color BackColor {
			get {
				return this.clrBack;
			}
			set {
				this.clrBack = value;
				if (this.host != null) {
					this.host.OnAdornmentDirty(false, false);
				}
			}
		}

		/// <summary>
		/// Draws the border.
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> where to draw into.</param>
		/// <param name="r">The <see cref="Rectangle"/> where to draw into.</param>
		/// <param name="clrExternal">The <see cref="Color"/> to be used when Color is empty.</param>
		public void Draw(Graphics g, Rectangle r, Color clrExternal) {
			GraphicsEx gx = new GraphicsEx(g);
			AdornmentInfo ai = new AdornmentInfo();
			ai.clrExternal = clrExternal;
			PaintInfo pi = new PaintInfo();
			pi.adornment = this;
			pi.gx = gx;
			((IAdornment)this).Draw(AdornmentItem.Frame, gx, ref r, ref ai, ref pi);
			// Detaches the caller's Graphics so the wrapper no longer refers to it after this
			// call.
			gx.Graphics = null;
		}

		/// <summary>
		/// For internal use.
		/// </summary>
		/// <returns>For internal use.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor() {
			// An empty BackColor means the ambient or caller-supplied colour is used, so it is not
			// saved.
			return !this.clrBack.IsEmpty;
		}

		/// <summary>
		/// For internal use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBackColor() {
			BackColor = Color.Empty;
		}

		/// <summary>
		/// For internal use.
		/// </summary>
		/// <returns>For internal use.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAssemblyName() {
			return false;
		}
	}
}
