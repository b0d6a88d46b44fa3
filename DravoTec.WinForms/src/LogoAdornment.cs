/*
 * Paints a branded placeholder in place of a chart frame's background: a logo, an optional message
 * image, two text lines and, when there is room, a shrunken export of the chart itself.
 * AttachToFrame saves the frame's current background, installs this object in its place and moves
 * the non-ChartSurface controls into a private ContainerControl. Detach reverses this, so it must
 * follow AttachToFrame, because RemoveContainer reads the container created there. Draw picks
 * images and font sizes from the box size and caches the chart export in chartImage. A static
 * mutex makes image loading and drawing take turns across instances.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Diagnostics;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.Threading;
	using System.Security;
	using System.Windows.Forms;
	using DravoTec.WinForms.Internal.UI;
	using DravoTec.WinForms.Internal;

	internal sealed class LogoAdornment : IAdornment, IUIObject
	{
		private Chart chart;
		private IAmbient ambient;
		private IAdornmentHost host;
		/// <summary>
		/// Background that was in place before attaching; Draw paints it under the logo and Detach
		/// hands it back to the chart.
		/// </summary>
		private IAdornment previousBackground;
		/// <summary>
		/// Export of the chart shown as a preview; built by the first Draw that has room for it,
		/// then reused.
		/// </summary>
		private Image chartImage;
		private Link link;
		private DockableFrame frame;
		/// <summary>
		/// Holds the frame's controls other than the ChartSurface between InsertContainer and
		/// RemoveContainer.
		/// </summary>
		private ContainerControl container;
		/// <summary>
		/// Shared by every instance, so resource images are loaded and drawn one thread at a time.
		/// </summary>
		private static Mutex imageMutex = new Mutex();

		public LogoAdornment(Chart chart)
		{
			this.chart = chart;
			ambient = chart;
			// Attaching and drawing need the chart's frame to be a DockableFrame; for any other
			// frame type this field is null.
			frame = this.chart.Frame as DockableFrame;
			host = chart;
		}
		internal void AttachToFrame()
		{
			// Save the old background before replacing it so Draw can paint it underneath and
			// Detach can restore it.
			previousBackground = frame.Background;
			frame.Background = this;
			InsertContainer(frame);
		}
		internal void Detach()
		{
			if (chartImage != null)
				chartImage.Dispose();
			RemoveContainer();
			chart.SetBackground(previousBackground, false);
		}
		/// <summary>
		/// Keeps the first ChartSurface in source and moves every other control to target; any
		/// further ChartSurface is cleared from source and not re-added.
		/// </summary>
		internal void MoveControls(Control source, Control target)
		{
			Control.ControlCollection col0 = source.Controls;
			Control.ControlCollection col1 = target.Controls;
			ChartSurface surface = null;
			// Controls are collected first and moved after the loop, because adding a control to
			// another parent would change col0 while it is being enumerated.
			ArrayList list = new ArrayList();
			foreach(Control control in col0)
			{
				if (surface == null)
					surface = control as ChartSurface;
				if (!(control is ChartSurface))
					list.Add(control);
			}

			col0.Clear();

			col0.Add(surface);
			foreach(Control control in list)
			{
				col1.Add(control);
			}
		}
		internal void AttachContainerControls(DockableFrame frame0)
		{
			frame0.Controls = container.Controls;
		}
		internal void RestoreFrameControls(DockableFrame frame0)
		{
			frame0.Controls = frame0.Container.Controls;
		}
		internal static void OpenUrl(string uri0)
		{
			Process.Start(uri0);
		}
		/// <summary>
		/// Cancel returns with nothing changed; any other result clears the license lock flags,
		/// sets the skip flag and forces a full repaint, whether or not the upgrade page was
		/// opened.
		/// </summary>
		internal static void ShowLicenseDialog(Chart chart0)
		{
			string str = null;
			StudioPromptForm form = new StudioPromptForm(chart0);
			DialogResult dialogResult = form.ShowDialog();
			if (dialogResult == DialogResult.Cancel) return;
			if (form.ShowMoreInfo)
			{
				// The host part comes from the DSU field of the license key or its default; the
				// scheme is added here.
				str = string.Format(CultureInfo.InvariantCulture, "http://{0}", GetUpgradeUrl(chart0));
				try
				{
					OpenUrl(str);
				}
				catch (SecurityException)
				{
					// If starting a process is refused, the address is shown in an error message
					// built from the DevStudioLink string instead.
					string text1 = string.Format(CultureInfo.InvariantCulture, ((IAmbient)chart0).GetStringFromTable("DevStudioLink"), str);
					chart0.ShowErrorMessage(text1, null);
				}
			}

			chart0.License.ClearLockFlags();
			ChartLicense.SetSkipCheck(true);
			chart0.Repaint(RepaintFlags.All);
			chart0.Invalidate();
		}
		internal void InsertContainer(DockableFrame frame0)
		{
			container = new ContainerControl();
			MoveControls(frame0.Container, container);
			frame0.Controls = container.Controls;
			frame0.RecalcLayout(null, LayoutFlag.FullLayout | LayoutFlag.IgnoreBars);
		}
		internal void RemoveContainer()
		{
			// Controls go back to the frame's own container before the temporary one is disposed,
			// since disposing a control also disposes its children.
			MoveControls(container, frame.Container);
			container.Dispose();
			// Assigning the frame container's collection makes the frame pick up its own control
			// collection again after the container has been removed.
			frame.Controls = frame.Container.Controls;

			frame.RecalcLayout(null, LayoutFlag.FullLayout);
		}
		/// <summary>
		/// Takes no space, so the box and plot rectangles keep their layout.
		/// </summary>
		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle rcBox, ref Rectangle rcPlot, int nLayoutFlag)
		{
		}
		void IAdornment.GetInternalOffset(IAdornment mark, DockArea area, out int nOffsetX, out int nOffsetY)
		{
			nOffsetX = 0;
			nOffsetY = 0;
		}
		AdornmentFlags IAdornment.Flags
		{
			get { return 0; }
		}
		IAdornmentHost IAdornment.Host
		{
			get { return host; }
			set { host = value; }
		}
		Color IAdornment.Color
		{
			get { return Color.Empty; }
			set { }
		}
		void IAdornment.Draw(Graphics gph, Rectangle boxRect, Color color)
		{
		}

		private static Image LoadImage(string str0)
		{
			// A null name means the layout chose no image, so no resource lookup is made.
			if (str0 == null) return null;
			return (Image)Chart.LoadResourceOrNull(str0 + ".png", true);
		}
		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx paint, ref Rectangle rcBox, ref AdornmentInfo aid, ref PaintInfo pi)
		{
			Point offset = new Point(0, 0);
			Color color = aid.clrBack;
			bool flag = true;
			// rect2 keeps the original box for clipping and for the previous background, even
			// after rcBox is widened for Dataload.
			Rectangle rect2 = rcBox;
			Rectangle rect3 = rcBox;
			SolidBrush brush = new SolidBrush(color);
			paint.CurrentObject = this;
			paint.FillRectangle(brush, rcBox);
			paint.CurrentObject = null;
			brush.Dispose();
			// With Dataload the box grows to the control rectangle; without Licensing the text
			// color follows the chart's back color; with Licensing, flag becomes false, so only
			// the fill and the previous background are painted.
			if ((pi.paintBar & PaintBar.Dataload) != 0)
			{
				rcBox = rect3 = (Rectangle)ambient.ScaleInfo.m_rcControl;
			}
			else if ((pi.paintBar & PaintBar.Licensing) == 0)
			{
				color = chart.BackColor;
			}
			else
			{
				if ((pi.paintBar & PaintBar.Designtime) != 0)
				{
					offset.X = frame.Origin.X - rcBox.Left;
					offset.Y = frame.Origin.Y - rcBox.Top;
				}
				else
				{
					offset.X = ambient.ScaleInfo.m_rcControl.left;
					offset.Y = ambient.ScaleInfo.m_rcControl.top;
				}
				flag = false;
			}

			Point pt1 = new Point(0, 0);
			Point pt0 = new Point(0, 0);
			string useImageName = "LogoSmall";
			string msgImageName = null;
			int msgFontSize = 8;

			Color textColor;
			// Text is black on backgrounds brighter than one half and white otherwise; brightness
			// 0.8 gives black.
			if (color.GetBrightness() > 0.5)
				textColor = Color.Black;
			else
				textColor = Color.White;

			string message = string.Format(CultureInfo.InvariantCulture, ambient.GetStringFromTable("DevStudioMsg"), GetCompanyName(chart));
			string useMessage = ambient.GetStringFromTable("DevStudioUse");
			int msgHeight = MeasureTextHeight(paint, msgFontSize, message, rcBox);
			pt0.Y = rcBox.Top + 10 + offset.Y;
			int heightLogo = 54;
			int useFontSize;
			// Width picks the layout: under 200, the 82-pixel logo alone with 10-point text; under
			// 600, the 54-pixel logo with the small message image and 12 points; otherwise the
			// full message image and 14 points.
			if (rcBox.Width < 200)
			{
				useImageName = "Logo";
				heightLogo = 82;
				useFontSize = 10;
			}
			else if (rcBox.Width < 600)
			{
				msgImageName = "DevStudioSmall";
				useFontSize = 12;
			}
			else
			{
				msgImageName = "DevStudio";
				useFontSize = 14;
			}

			int heightUse = MeasureTextHeight(paint, useFontSize, useMessage, rcBox);
			int topOfLogo = pt0.Y + heightLogo;
			int topOfMsg = topOfLogo + heightUse;
			// If the logo plus usage text is too tall, switch to the small logo at the top without
			// a message image, then drop the logo too. E.g. top 0, heightUse 20, height 70: 84 and
			// then 74 exceed 70, so topOfMsg becomes 20.
			if (rcBox.Height < topOfMsg)
			{
				useImageName = "LogoSmall";
				heightLogo = 54;
				pt0.Y = rcBox.Top + offset.Y;
				topOfLogo = pt0.Y + heightLogo;
				topOfMsg = topOfLogo + heightUse;
				if (rcBox.Height < topOfMsg)
				{
					useImageName = null;
					heightLogo = 0;
					topOfLogo = pt0.Y;
					topOfMsg = topOfLogo + heightUse;
				}
				msgImageName = null;
			}

			ImageAttributes attributes = null;
			imageMutex.WaitOne();
			Image bmp2 = LoadImage(useImageName);
			Image bmp3 = LoadImage(msgImageName);
			int logoSize;
			if (bmp2 != null)
				logoSize = bmp2.Width;
			else
				logoSize = 0;
			Size sizeLogo;
			if (bmp3 != null)
				sizeLogo = bmp3.Size;
			else
				sizeLogo = Size.Empty;
			imageMutex.ReleaseMutex();

			if (bmp3 == null)
			{
				pt0.X = (rcBox.Left + rcBox.Right - logoSize) / 2;
			}
			else
			{
				attributes = new ImageAttributes();
				// The message image is tinted by scaling its red, green and blue by the text
				// color; black zeroes all three, and white leaves the image as is.
				if (textColor != Color.White)
				{
					ColorMatrix matrix = new ColorMatrix();
					matrix.Matrix00 = textColor.R / 255f;
					matrix.Matrix11 = textColor.G / 255f;
					matrix.Matrix22 = textColor.B / 255f;
					attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				}
				int totalWidth = logoSize + sizeLogo.Width;
				// Logo and message image are centred as one strip, the image right of the logo and
				// centred on its height. E.g. left 0, width 400, widths 50 and 250: pt0.X is 50
				// and pt1.X is 100.
				pt0.X = rcBox.Left + (rcBox.Width - totalWidth) / 2 + offset.X;
				pt1.X = pt0.X + logoSize;
				pt1.Y = pt0.Y + (heightLogo - sizeLogo.Height) / 2;
			}

			paint.Graphics.SetClip(rect2);
			previousBackground.Draw(paint.Graphics, rect2, Color.Empty);
			if (flag)
			{
				// A zero font size makes DrawText skip the bottom message when it would run past
				// the box.
				if (rcBox.Height < topOfMsg + msgHeight)
				{
					msgHeight = 0;
					msgFontSize = 0;
				}

				Size sizeBitmap = Size.Empty;
				// The preview takes the strip width at 5:3; if it does not fit below the text, it
				// becomes gap-10 high when gap exceeds 80, otherwise it is dropped. E.g. strip 300
				// gives 300x180; with gap 120 it becomes 183x110.
				if (bmp3 != null && rcBox.Width > 200)
				{
					sizeBitmap.Width = logoSize + sizeLogo.Width;
					sizeBitmap.Height = sizeBitmap.Width * 3 / 5;
					int gap = rcBox.Height - (topOfMsg + msgHeight);
					if (gap - sizeBitmap.Height < 0)
					{
						if (gap > 80)
						{
							sizeBitmap.Height = gap - 10;
							sizeBitmap.Width = sizeBitmap.Height * 5 / 3;
						}
						else
							sizeBitmap = Size.Empty;
					}

					// Half the space left after the preview shifts the logo, image and text down,
					// centring the whole group vertically.
					if (!sizeBitmap.IsEmpty)
					{
						gap -= sizeBitmap.Height;
						gap /= 2;
						pt0.Y += gap;
						pt1.Y += gap;
						topOfLogo += gap;
						topOfMsg += gap;
					}
				}

				// Draw DravoTec logo.
				imageMutex.WaitOne();
				if (bmp2 != null)
					paint.DrawImage(bmp2, pt0.X, pt0.Y);
				if (bmp3 != null)
				{
					if (attributes != null)
					{
						Rectangle rectMsg = new Rectangle(pt1, sizeLogo);
						paint.DrawImage(bmp3, rectMsg, 0, 0, sizeLogo.Width, sizeLogo.Height, GraphicsUnit.Pixel, attributes);
						attributes.Dispose();
					}
					else
						paint.DrawImage(bmp3, pt1.X, pt1.Y);
				}
				imageMutex.ReleaseMutex();

				if (!sizeBitmap.IsEmpty)
				{
					IAdornment border = null;
					Color backColor = Color.Empty;
					bool flag3 = false;
					// Export once: strip the frame's background and border, show the container's
					// controls, unlock the license and export a metafile at four times the preview
					// size. If that is refused, export a bitmap at twice the size.
					if (chartImage == null)
					{
						flag3 = true;
						border = frame.Border;
						// The back color is saved only when explicitly set, so it can be put back
						// after the export.
						if (chart.ShouldSerializeBackColor())
							backColor = chart.BackColor;

						frame.Background = null;
						frame.Border = null;
						AttachContainerControls(frame);
						chart.License.ClearLockFlags();
						try
						{
							chart.IgnoreBackground = true;
							chart.ExportImageSize = new Size(sizeBitmap.Width * 4, sizeBitmap.Height * 4);
							chartImage = chart.ExportMetafile(null);
						}
						catch (SecurityException)
						{
							chart.ExportImageSize = new Size(sizeBitmap.Width * 2, sizeBitmap.Height * 2);
							chartImage = chart.ExportBitmap(null);
						}
						chart.IgnoreBackground = false;
						chart.License.SetLockFlags();
					}

					// The preview is centred under the logo strip, starting at topOfMsg.
					int x = pt0.X + (logoSize + sizeLogo.Width - sizeBitmap.Width) / 2;
					RectangleF rect = new Rectangle(x, topOfMsg, sizeBitmap.Width, sizeBitmap.Height);
					paint.DrawImage(chartImage, rect);

					// Undo the export setup so the frame shows this adornment, its border and its
					// own controls again.
					if (flag3)
					{
						frame.Background = this;
						frame.Border = border;
						RestoreFrameControls(frame);
						if (!backColor.IsEmpty)
							chart.BackColor = backColor;
						chart.ExportImageSize = Size.Empty;
						frame.RecalcLayout(null, LayoutFlag.FullLayout | LayoutFlag.NoVisible);
					}
				}

				// Draw text.
				DrawText(paint, rect3, topOfLogo, useFontSize, useMessage, textColor);
				// A negative cy keeps the whole rectangle and aligns the message to its bottom,
				// while the usage text above sits right under the logo.
				DrawText(paint, rect3, -1, msgFontSize, message, textColor);
			}

			paint.Graphics.ResetClip();
			return AdornmentFlags.Drawn;
		}

		/// <summary>
		/// The field is cleared after disposing, so a second call does nothing.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (chartImage != null)
			{
				chartImage.Dispose();
				chartImage = null;
			}
		}
		HitType IHitTestElement.HitType
		{
			get { return HitType.Background; }
		}

		object IHitTestElement.ContextData
		{
			get { return null; }
		}

		int IUIObject.GetCommandMenu()
		{
			return -1;
		}

		void IUIObject.OnCommandEvent(object source, CommandsEventArgs e, ref bool done)
		{
		}

		/// <summary>
		/// Only ButtonSite yields a value: a Link to the upgrade address, created on first request
		/// and then reused.
		/// </summary>
		object IUIObject.GetValue(UIValue key)
		{
			if (key != UIValue.ButtonSite)
				return null;
			if (link == null)
			{
				link = new Link();
				link.Url = "http://" + GetUpgradeUrl(chart);
			}
			return link;
		}
		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}
		string IUIObject.GetString(UIString key)
		{
			return null;
		}
		/// <summary>
		/// Reads a "name=value" entry ending at ';' or at the end of the license key; a null key or
		/// a missing name returns the fallback. E.g. "DSN=Foo;DSU=bar" with "DSN" gives "Foo".
		/// </summary>
		private static string GetLicenseField(Chart chart0, string string0, string string1)
		{
			string str = chart0.License.LicenseKey;
			string text1 = string.Format(CultureInfo.InvariantCulture, "{0}=", string0);
			int int0 = text1.Length;
			int int1;
			if (str != null)
				int1 = str.IndexOf(text1);
			else
				int1 = -1;
			if (int1 == -1)
				return string1;
			int1 += int0;
			int int2 = str.IndexOf(';', int1);
			if (int2 == -1)
				int2 = str.Length;
			return str.Substring(int1, int2 - int1);
		}
		internal static string GetUpgradeUrl(Chart chart0)
		{
			return GetLicenseField(chart0, "DSU", "www.chartvendor.example/upgradedevstudio/");
		}
		internal static string GetCompanyName(Chart chart0)
		{
			return GetLicenseField(chart0, "DSN", "Chart Vendor");
		}
		/// <summary>
		/// Size zero means hidden text of no height; text wraps to the rectangle width, and null
		/// text measures one Verdana line.
		/// </summary>
		private static int MeasureTextHeight(IGraphicsEx painter, int int0, string string0, Rectangle rect)
		{
			if (int0 == 0)
				return 0;
			Font font = new Font("Verdana", int0);
			int height;
			if (string0 != null)
			{
				SizeF sizef = painter.Graphics.MeasureString(string0, font, rect.Width);
				height = (int)sizef.Height;
			}
			else
				height = (int)font.GetHeight(painter.Graphics);
			font.Dispose();
			return height;
		}

		/// <summary>
		/// With cy at or above zero, the text starts at that top, centred or left-aligned if wider
		/// than the rectangle; size zero draws nothing.
		/// </summary>
		internal static void DrawText(IGraphicsEx painter, Rectangle rect, int cy, int int0, string string0, Color clr)
		{
			if (int0 == 0)
				return;
			Font font = new Font("Verdana", int0);
			Brush brush = new SolidBrush(clr);
			StringFormat sf = new StringFormat();
			SizeF sizef = painter.MeasureString(string0, font);
			Size sz = sizef.ToSize();
			sf.Alignment = StringAlignment.Center;
			if (cy >= 0)
			{
				rect.Y = cy;
				if (sz.Width > rect.Width)
					sf.Alignment = StringAlignment.Near;
			}
			else
				sf.LineAlignment = StringAlignment.Far;
			painter.DrawString(string0, font, brush, rect, sf);
			sf.Dispose();
			brush.Dispose();
			font.Dispose();
		}
	}
}
