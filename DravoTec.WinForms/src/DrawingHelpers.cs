/*
 * Stateless drawing and utility routines for WinForms controls, gathered in a sealed class that
 * has a private constructor and only static members. Most colour work derives from two base
 * formulas, GetShadowColors (darker shades) and GetHighlightColors (lighter shades).
 * GetBorderColors combines them, and border selection, contrast search, outlined fills and legend
 * swatches all build on it. The geometry helpers turn bounds into frame strips, aligned boxes,
 * squared circles and rotated rectangles. Other helpers fill combo boxes, draw images, call user32
 * for clipboard and scrolling, and move IPersistable state through a byte array in
 * SerializationInfo.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed class DrawingHelpers
	{
		internal const double MaxDouble = double.MaxValue;

		internal const double MinDouble = -1.79769313486231e+308;

		internal const short ModeNone = 0;

		internal const short ModeSingle = 1;

		internal const short ModeDouble = 2;

		internal const short ModeTriple = 3;

		internal const short ModeQuad = 4;

		internal const short ModeQuint = 5;

		internal const int DefaultBorderWidth = 8;

		internal const string DefaultFontName = "Arial";

		internal const ControlStyles BufferedStyle = ControlStyles.OptimizedDoubleBuffer;

		[DllImport("user32", EntryPoint = "ScrollWindowEx")]
		private static extern int ScrollWindowEx(IntPtr hWnd, int dx, int dy, ref ScrollRect scroll, ref ScrollRect clip, IntPtr updateRegion, out ScrollRect update, int flags);

		private DrawingHelpers() {}

		internal static void CopyRectangle(out Rectangle target, ref Rectangle source)
		{
			target = source;
		}

		/// <summary>
		/// The product is formed in 64 bits, so value × multiplier cannot overflow before the
		/// division. For example, 100000 × 100000 / 1000 gives 10000000. The quotient is truncated
		/// toward zero and then narrowed to int. A zero divisor throws DivideByZeroException.
		/// </summary>
		internal static int MultiplyDivide(int value, int multiplier, int divisor)
		{
			long product = (long)value * multiplier;

			return (int) (product / divisor);
		}

		internal static void SwapInts(ref int first, ref int second)
		{
			int temp = first;

			first = second;

			second = temp;
		}

		internal static void SwapPoints(ref Point first, ref Point second)
		{
			Point point = first;

			first = second;

			second = point;
		}

		internal static void SwapDoubles(ref double first, ref double second)
		{
			double temp = first;

			first = second;

			second = temp;
		}

		internal static void SwapPoints3D(ref Point3D first, ref Point3D second)
		{
			Point3D point3D = first;

			first = second;

			second = point3D;
		}

		internal static void SwapLabelCollections(ref ILabelCollection first, ref ILabelCollection second)
		{
			ILabelCollection labelCollection = first;

			first = second;

			second = labelCollection;
		}

		internal static Font CreateDefaultFont()
		{
			return new Font(DrawingHelpers.DefaultFontName, 8f, FontStyle.Regular);
		}

		/// <summary>
		/// Reads up to maxDigits characters starting at index and accumulates them in base 10 or
		/// base 16. The caller's index moves forward one step for each digit consumed. On the first
		/// character that is not a digit it returns at once, leaving index on that character.
		/// Example: parsing "1F" in hex with maxDigits 2 gives 1 × 16 + 15 = 31 and moves index
		/// forward by 2. Reading past the end of text throws IndexOutOfRangeException.
		/// </summary>
		internal static int ParseDigits(string text, ref int index, int maxDigits, bool hex)
		{
			int result = 0;
			int radix = hex ? 16 : 10;
			for (int count = 0; count < maxDigits; count++, index++)
			{
				char ch = text[index];
				if (ch >= '0' && ch <= '9')
				{
					result = result * radix + (ch - '0');
				}
				else if (!hex)
				{
					return result;
				}
				else if (ch >= 'A' && ch <= 'F')
				{
					result = result * radix + (ch - 'A' + 10);
				}
				else if (ch >= 'a' && ch <= 'f')
				{
					result = result * radix + (ch - 'a' + 10);
				}
				else
				{
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Text that does not start with '#' is resolved as a named colour. After the '#', eight
		/// digits are read as AARRGGBB and six as RRGGBB with alpha fixed at 255; any other length
		/// yields black. Example: "#80FF0000" gives alpha 128, red 255, green 0, blue 0. The shared
		/// index lets the successive ParseDigits calls take consecutive two-digit pairs.
		/// </summary>
		internal static Color ParseColor(string text)
		{
			string trimmed = text.Trim();
			if (trimmed[0] != '#')
			{
				return DrawingHelpers.ColorFromName(text);
			}
			int length = trimmed.Length - 1;
			int index = 1;
			int alpha;
			if (length == 8)
			{
				alpha = DrawingHelpers.ParseDigits(trimmed, ref index, 2, true);
			}
			else if (length == 6)
			{
				alpha = 255;
			}
			else
			{
				return Color.Black;
			}
			int red = DrawingHelpers.ParseDigits(trimmed, ref index, 2, true);
			int green = DrawingHelpers.ParseDigits(trimmed, ref index, 2, true);
			int blue = DrawingHelpers.ParseDigits(trimmed, ref index, 2, true);
			return DrawingHelpers.MakeColor(alpha, red, green, blue);
		}

		internal static Point ParsePoint(string text)
		{
			return Point.Empty;
		}

		/// <summary>
		/// Maps one bit of flags to a boolean, lets persist read or write it, and maps the result
		/// back. When positive is false, the stored boolean is the inverse of the bit. Tracing both
		/// cases shows the bit ends up equal to the persisted value when positive is true, and to
		/// its inverse when positive is false.
		/// </summary>
		internal static uint SerializeFlags(IPersistBase persist, string name, uint flags, uint mask, bool defaultValue, bool positive)
		{
			bool flag = (flags & mask) != 0u;
			if (!positive)
			{
				flag = !flag;
			}
			persist.Serialize(name, ref flag, defaultValue);
			if (!flag)
			{
				positive = !positive;
			}
			if (positive)
			{
				return flags | mask;
			}
			return flags & ~mask;
		}

		/// <summary>
		/// Grows target to the larger of the two sizes in each dimension. It never shrinks target.
		/// </summary>
		internal static void ExpandSizeTo(Size size, ref Size target)
		{
			if (size.Width > target.Width)
			{
				target.Width = size.Width;
			}
			if (size.Height > target.Height)
			{
				target.Height = size.Height;
			}
		}

		internal static void DrawAdornment(IGraphicsEx graphics, ref Rectangle bounds, IAdornment adornment, Color color)
		{
			PaintInfo paintInfo = default(PaintInfo);
			paintInfo.gx = graphics;
			paintInfo.adornmentInfo.host = ((adornment == null) ? null : adornment.Host);
			DrawingHelpers.PaintAdornment(ref paintInfo, ref bounds, adornment, color);
		}

		/// <summary>
		/// A non-null adornment gets the first chance to paint the background. If bit 1 of its
		/// result is set, the default solid fill is skipped. Otherwise bounds is filled with color,
		/// and the temporary brush is disposed right after use.
		/// </summary>
		internal static void PaintAdornment(ref PaintInfo paintInfo, ref Rectangle bounds, IAdornment adornment, Color color)
		{
			if (adornment != null)
			{
				if (((int)adornment.Draw(AdornmentItem.Background, paintInfo.gx, ref bounds, ref paintInfo.adornmentInfo, ref paintInfo) & 1) != 0)
				{
					return;
				}
			}
			Brush brush = new SolidBrush(color);
			paintInfo.gx.FillRectangle(brush, bounds);
			brush.Dispose();
		}

		/// <summary>
		/// Picks one of the four shades derived from color. Raised and Dark both give the dark
		/// shadow, and Light gives the first highlight. Opposite goes against the base brightness:
		/// a brightness of 0.5 or more gets the dark shadow, and a lower one gets the light
		/// highlight. Any other effect returns Transparent.
		/// </summary>
		internal static Color GetBorderColor(BorderEffect effect, Color color)
		{
			Color shadow;
			Color darkShadow;
			Color highlight;
			Color lightHighlight;
			DrawingHelpers.GetBorderColors(color, out shadow, out darkShadow, out highlight, out lightHighlight);
			switch (effect)
			{
			case BorderEffect.Raised:
				return darkShadow;
			case BorderEffect.Light:
				return highlight;
			case BorderEffect.Dark:
				return darkShadow;
			case BorderEffect.Opposite:
				if (DrawingHelpers.GetBrightness(color) >= 0.5)
				{
					return darkShadow;
				}
				return lightHighlight;
			}
			return Color.Transparent;
		}

		/// <summary>
		/// Stretch scales the image to bounds, and TopLeft draws it once at its natural size.
		/// TopCenter repeats it from the top-left corner across bounds in steps of the image size,
		/// so the last row and column can overhang the right and bottom edges. Center may give
		/// negative offsets when the image is larger than bounds. Tile hands off to DrawFadedImage.
		/// Any other value draws nothing.
		/// </summary>
		internal static void DrawImageLayout(IGraphicsEx graphics, ref Rectangle bounds, Image image, DrawingHelpers.ImageLayout2 layout, Color color, float alpha)
		{
			Size size;
			switch (layout)
			{
			case DrawingHelpers.ImageLayout2.Stretch:
				graphics.DrawImage(image, (RectangleF)bounds);
				return;
			case DrawingHelpers.ImageLayout2.TopLeft:
				graphics.DrawImage(image, bounds.Left, bounds.Top);
				return;
			case DrawingHelpers.ImageLayout2.TopCenter:
				size = image.Size;
				for (int y = bounds.Top; y < bounds.Bottom; y += size.Height)
				{
					for (int x = bounds.Left; x < bounds.Right; x += size.Width)
					{
						graphics.DrawImage(image, x, y);
					}
				}
				return;
			case DrawingHelpers.ImageLayout2.Center:
				size = image.Size;
				graphics.DrawImage(image, bounds.Left + (bounds.Width - size.Width) / 2, bounds.Top + (bounds.Height - size.Height) / 2);
				return;
			case DrawingHelpers.ImageLayout2.Tile:
				DrawingHelpers.DrawFadedImage(graphics, image, bounds, color, alpha);
				return;
			}
		}

		internal static object GetResourceValue(ResourceSet resources, string name, bool decode)
		{
			// Looks the name up case-insensitively, because true is passed as ignoreCase.
			return resources.GetObject(name, true);
		}

		/// <summary>
		/// Adding 1 before scaling lets full intensity map to even fractions: 255 becomes 256 × 7/8
		/// = 224 and 256 × 6/8 = 192. For 100, the results are 88 and 75. Alpha is copied
		/// unchanged.
		/// </summary>
		internal static void GetShadowColors(Color color, out Color shadow, out Color darkShadow)
		{
			int red = color.R + 1;
			int green = color.G + 1;
			int blue = color.B + 1;
			shadow = DrawingHelpers.MakeColor(color.A, red * 7 / 8, green * 7 / 8, blue * 7 / 8);
			darkShadow = DrawingHelpers.MakeColor(color.A, red * 6 / 8, green * 6 / 8, blue * 6 / 8);
		}

		/// <summary>
		/// Scales each channel by 9/8 and 10/8 and caps the result at 255. For example, 200 becomes
		/// 225 and 250, while 240 becomes 255 and 255. A black channel stays 0, so black cannot be
		/// lightened this way.
		/// </summary>
		internal static void GetHighlightColors(Color color, out Color highlight, out Color lightHighlight)
		{
			int red = color.R;
			int green = color.G;
			int blue = color.B;
			highlight = DrawingHelpers.MakeColor(color.A, Math.Min(255, 9 * red / 8), Math.Min(255, 9 * green / 8), Math.Min(255, 9 * blue / 8));
			lightHighlight = DrawingHelpers.MakeColor(color.A, Math.Min(255, 10 * red / 8), Math.Min(255, 10 * green / 8), Math.Min(255, 10 * blue / 8));
		}

		internal static void GetBorderColors(Color color, out Color shadow, out Color darkShadow, out Color highlight, out Color lightHighlight)
		{
			DrawingHelpers.GetShadowColors(color, out shadow, out darkShadow);
			DrawingHelpers.GetHighlightColors(color, out highlight, out lightHighlight);
		}

		/// <summary>
		/// Moves repeatedly from the previous result, for at most five steps. The direction is
		/// fixed by the starting brightness: the dark shadow when it is 0.5 or more, the light
		/// highlight otherwise. It stops as soon as the brightness gap exceeds minDifference. If no
		/// step gets there, the fifth shade is returned. Example: white has brightness 1.0, and its
		/// first dark shadow has channels 192, a brightness near 0.75.
		/// </summary>
		internal static Color ContrastColor(Color color, float minDifference)
		{
			float brightness = DrawingHelpers.GetBrightness(color);
			for (int i = 0; i < 5; i++)
			{
				Color shadow;
				Color darkShadow;
				Color highlight;
				Color lightHighlight;
				DrawingHelpers.GetBorderColors(color, out shadow, out darkShadow, out highlight, out lightHighlight);
				color = (brightness >= 0.5) ? darkShadow : lightHighlight;
				if (Math.Abs(DrawingHelpers.GetBrightness(color) - brightness) > minDifference)
				{
					return color;
				}
			}
			return color;
		}

		/// <summary>
		/// Only the four single flags are handled. Combined or other values leave the rectangle
		/// untouched.
		/// </summary>
		internal static void AdjustRectangleForRepaint(ref Rectangle rectangle, RepaintFlags flags, int delta)
		{
			switch (flags)
			{
			case RepaintFlags.Left:
				rectangle.X += delta;
				return;
			case RepaintFlags.Top:
				rectangle.Y += delta;
				return;
			case RepaintFlags.Width:
				rectangle.Width += delta;
				return;
			case RepaintFlags.Height:
				rectangle.Height += delta;
				return;
			}
		}

		/// <summary>
		/// Covers only the first four entries, so both arrays need at least four elements. A target
		/// entry is replaced whenever the source entry is narrower or shorter.
		/// </summary>
		internal static void CopyLargerRectangles(Rectangle[] target, Rectangle[] source)
		{
			for (int i = 0; i < 4; i++)
			{
				if (source[i].Width < target[i].Width || source[i].Height < target[i].Height)
				{
					target[i] = source[i];
				}
			}
		}

		/// <summary>
		/// Returns the four strips around inner and inside outer at indices 0 to 3 (left, top,
		/// right, bottom), then outer at 4 and inner at 5. Each strip leaves a one-pixel gap from
		/// inner. Example with outer.left = 0, inner.left = 10, inner.right = 90 and outer.right =
		/// 100: the left strip is 9 wide, and the right strip starts at 91 and is 8 wide.
		/// bottomMargin shortens only the bottom strip.
		/// </summary>
		internal static Rectangle[] CreateFrameRectangles(ref RECT outer, ref RECT inner, int bottomMargin)
		{
			Rectangle[] array = new Rectangle[6];
			array[4] = new Rectangle(outer.left, outer.top, outer.Width, outer.Height);
			array[5] = new Rectangle(inner.left, inner.top, inner.Width, inner.Height);
			array[0] = new Rectangle(outer.left, inner.top, inner.left - outer.left - 1, inner.Height);
			array[1] = new Rectangle(inner.left, outer.top, inner.Width, inner.top - outer.top - 1);
			array[2] = new Rectangle(inner.right + 1, inner.top, outer.right - inner.right - 2, inner.Height);
			array[3] = new Rectangle(inner.left, inner.bottom + 1, inner.Width, outer.bottom - inner.bottom - 2 - bottomMargin);
			return array;
		}

		/// <summary>
		/// Converts both rectangles to edge form, with right = X + Width and bottom = Y + Height,
		/// before building the strips.
		/// </summary>
		internal static Rectangle[] CreateFrameRectanglesFromBounds(ref Rectangle outer, ref Rectangle inner, int bottomMargin)
		{
			RECT outerRect = default(RECT);
			outerRect.left = outer.X;
			outerRect.top = outer.Y;
			outerRect.right = outerRect.left + outer.Width;
			outerRect.bottom = outerRect.top + outer.Height;
			RECT innerRect = default(RECT);
			innerRect.left = inner.X;
			innerRect.top = inner.Y;
			innerRect.right = innerRect.left + inner.Width;
			innerRect.bottom = innerRect.top + inner.Height;
			return DrawingHelpers.CreateFrameRectangles(ref outerRect, ref innerRect, bottomMargin);
		}

		/// <summary>
		/// When square is set, the longer side is cut to match the shorter one and the box is
		/// centred within the original span. Both sides are then rounded down to a multiple of 4.
		/// Example: 103 × 50 with square set becomes 48 × 48, moved right by 26, with radius 24.
		/// Without square it becomes 100 × 48.
		/// </summary>
		internal static void SquareAndCenter(ref Rectangle rectangle, out int centerX, out int centerY, out int radiusX, out int radiusY, bool square)
		{
			int offset;
			if (square)
			{
				if (rectangle.Width >= rectangle.Height)
				{
					offset = (rectangle.Width - rectangle.Height) / 2;
					rectangle.Width = rectangle.Height;
					rectangle.X += offset;
				}
				else
				{
					offset = (rectangle.Height - rectangle.Width) / 2;
					rectangle.Height = rectangle.Width;
					rectangle.Y += offset;
				}
			}
			rectangle.Width -= rectangle.Width % 4;
			rectangle.Height -= rectangle.Height % 4;
			radiusX = rectangle.Width / 2;
			radiusY = rectangle.Height / 2;
			centerX = (rectangle.Right + rectangle.Left) / 2;
			centerY = (rectangle.Top + rectangle.Bottom) / 2;
		}

		/// <summary>
		/// Applies the max bound first and then the min bound, so min wins if min &gt; max.
		/// </summary>
		internal static double ClampDouble(double value, double min, double max)
		{
			value = Math.Min(value, max);
			value = Math.Max(value, min);
			return value;
		}

		internal static void SwapSizeDimensions(ref Size size)
		{
			int width = size.Width;
			size.Width = size.Height;
			size.Height = width;
		}

		/// <summary>
		/// Swaps width and height about the same centre. Example: 100 × 40 at (0,0) becomes 40 ×
		/// 100 at (30,-30), and the centre stays at (50,20).
		/// </summary>
		internal static void RotateRectangle(ref Rectangle rectangle)
		{
			rectangle.X += (rectangle.Width - rectangle.Height) / 2;
			rectangle.Y += (rectangle.Height - rectangle.Width) / 2;
			int width = rectangle.Width;
			rectangle.Width = rectangle.Height;
			rectangle.Height = width;
		}

		/// <summary>
		/// Each reverse flag swaps Near and Far on its axis. Far places the box at bounds.Right −
		/// width + 1; with bounds X = 0, W = 100 and a 20-wide box, that gives X = 81. Center gives
		/// 50 − 10 = 40. An alignment value outside the three leaves that coordinate at 0.
		/// </summary>
		internal static Rectangle ComputeAlignedRectangle(ref Rectangle bounds, ref Size size, StringAlignment horizontal, StringAlignment vertical, bool reverseVertical, bool reverseHorizontal)
		{
			Rectangle result = default(Rectangle);
			result.Width = size.Width;
			result.Height = size.Height;
			switch (horizontal)
			{
			case StringAlignment.Near:
				result.X = reverseHorizontal ? bounds.Right - size.Width + 1 : bounds.X;
				break;
			case StringAlignment.Center:
				result.X = (bounds.Left + bounds.Right) / 2 - size.Width / 2;
				break;
			case StringAlignment.Far:
				result.X = reverseHorizontal ? bounds.X : bounds.Right - size.Width + 1;
				break;
			}
			switch (vertical)
			{
			case StringAlignment.Near:
				result.Y = reverseVertical ? bounds.Bottom - size.Height + 1 : bounds.Y;
				break;
			case StringAlignment.Center:
				result.Y = (bounds.Top + bounds.Bottom) / 2 - size.Height / 2;
				break;
			case StringAlignment.Far:
				result.Y = reverseVertical ? bounds.Y : bounds.Bottom - size.Height + 1;
				break;
			}
			return result;
		}

		/// <summary>
		/// Draws the palette background, then a border box inset 8 horizontally and 3 vertically,
		/// then six series swatches in a row. A selected item uses a smaller inset for the swatches
		/// and gets a black frame. Example with a 120-wide item that is selected: the swatch area
		/// is 100 wide, each swatch is 100/6 − 3 = 13 wide, and the step is 17.
		/// </summary>
		internal static void DrawLegendItem(Graphics graphics, Rectangle bounds, string paletteName, bool selected)
		{
			Palette palette = new Palette(paletteName);
			DrawingHelpers.FillWithOutline(graphics, palette.GetElementColor(ElementColor.Background), bounds);
			Rectangle rectangle = bounds;
			rectangle.Inflate(-8, -3);
			DrawingHelpers.FillWithOutline(graphics, palette.GetElementColor(ElementColor.Border), rectangle);
			if (selected)
			{
				rectangle.Inflate(-2, -2);
			}
			else
			{
				rectangle.Inflate(-4, -3);
			}
			// Each swatch gives up 3 pixels of its sixth of the width, and the step adds 4. This
			// leaves a one-pixel-wider gap between neighbours.
			rectangle.Width = rectangle.Width / 6 - 3;
			for (int i = 0; i < 6; i++)
			{
				DrawingHelpers.FillWithOutline(graphics, palette.GetSeriesColor(i), rectangle);
				rectangle.X += rectangle.Width + 4;
			}
			if (selected)
			{
				graphics.DrawRectangle(Pens.Black, bounds);
			}
		}

		/// <summary>
		/// Transparent colours are skipped entirely. Any other colour is filled and outlined with
		/// its dark shadow from GetShadowColors, and the brush and pen are disposed afterwards.
		/// </summary>
		internal static void FillWithOutline(Graphics graphics, Color color, Rectangle bounds)
		{
			if (color == Color.Transparent)
			{
				return;
			}
			Color shadow;
			Color darkShadow;
			DrawingHelpers.GetShadowColors(color, out shadow, out darkShadow);
			Brush brush = new SolidBrush(color);
			Pen pen = new Pen(darkShadow, 1f);
			graphics.FillRectangle(brush, bounds);
			graphics.DrawRectangle(pen, bounds);
			brush.Dispose();
			pen.Dispose();
		}

		internal static DrawItemCmdEventArgs CreateDrawItemArgs(DrawItemEventArgs e, Font font, int flags)
		{
			return new DrawItemCmdEventArgs(e.Graphics, font, e.Bounds, e.Index, (DrawItemCmdState) e.State, flags, 0);
		}

		internal static MeasureItemCmdEventArgs CreateMeasureItemArgs(MeasureItemEventArgs e, Font font, int index, int value)
		{
			return new MeasureItemCmdEventArgs(e.Graphics, font, index, value);
		}

		/// <summary>
		/// OpenClipboard must succeed before emptying, so on failure nothing is changed. Under
		/// Win32, EmptyClipboard makes the opening window the owner, and a handle that
		/// SetClipboardData accepts then belongs to the system.
		/// </summary>
		public static void SetClipboardHandle(Control control, int format, IntPtr handle)
		{
			if (!DrawingHelpers.NativeClipboard.OpenClipboard(control.Handle))
			{
				return;
			}
			DrawingHelpers.NativeClipboard.EmptyClipboard();
			DrawingHelpers.NativeClipboard.SetClipboardData(format, handle);
			DrawingHelpers.NativeClipboard.CloseClipboard();
		}

		/// <summary>
		/// When target is not a Control, a Graphics for the window handle zero is used, which under
		/// Win32 means the screen.
		/// </summary>
		internal static IGraphicsEx CreateGraphicsEx(object target)
		{
			Control control = target as Control;
			Graphics graphics;
			if (control == null)
			{
				graphics = Graphics.FromHwnd(IntPtr.Zero);
			}
			else
			{
				graphics = control.CreateGraphics();
			}
			return new GraphicsEx(graphics);
		}

		/// <summary>
		/// On cancel, the original font is returned and changed is false. On OK, the dialog's font
		/// replaces it.
		/// </summary>
		internal static Font ShowFontDialog(Font font, ref bool changed)
		{
			FontDialog fontDialog = new FontDialog();
			fontDialog.Font = font;
			if (fontDialog.ShowDialog() != DialogResult.OK)
			{
				changed = false;
				return font;
			}
			font = fontDialog.Font;
			changed = true;
			return font;
		}

		internal static int GetClickCount(MouseEventArgs e)
		{
			return e.Clicks;
		}

		internal static bool IsDoubleClickWithModifiers(MouseEventArgs e)
		{
			// Requires exactly two clicks while Shift, Control and Alt are all held down.
			return DrawingHelpers.GetClickCount(e) == 2 && (Control.ModifierKeys & (Keys.Shift | Keys.Control | Keys.Alt)) == (Keys.Shift | Keys.Control | Keys.Alt);
		}

		/// <summary>
		/// Reads the resolution from a throwaway Label's Graphics, and the fractional part is
		/// truncated.
		/// </summary>
		internal static void GetScreenDpi(out int dpiX, out int dpiY)
		{
			Label label = new Label();
			Graphics graphics = label.CreateGraphics();
			if (graphics == null)
			{
				dpiY = 0;
				dpiX = 0;
			}
			else
			{
				dpiX = (int)graphics.DpiX;
				dpiY = (int)graphics.DpiY;
			}
			graphics.Dispose();
			label.Dispose();
		}

		internal static void FillComboWithEnum(ComboBox comboBox, Type enumType)
		{
			Array values = Enum.GetValues(enumType);
			int count = 0;
			foreach (object value in values)
			{
				comboBox.Items.Add(value);
				count++;
			}
			// ComboBox.MaxDropDownItems accepts 1 to 100. The drop-down is capped at 12 rows for
			// enums; 100 is the upper limit for ranges.
			comboBox.MaxDropDownItems = Math.Min(count, 12);
		}

		internal static void FillComboWithRange(ComboBox comboBox, int min, int max)
		{
			for (int i = min; i <= max; i++)
			{
				comboBox.Items.Add(i);
			}
			comboBox.MaxDropDownItems = Math.Min(max - min + 1, 100);
		}

		/// <summary>
		/// Each index from 0 to count − 1 is formatted with the ambient culture and then looked up
		/// through the ambient string table.
		/// </summary>
		internal static void FillComboFormatted(ComboBox comboBox, IAmbient ambient, string format, int count)
		{
			CultureInfo culture = ambient.Culture;
			for (int i = 0; i < count; i++)
			{
				comboBox.Items.Add(ambient.GetStringFromTable(string.Format(culture, format, new object[]
				{
					i
				})));
			}
			comboBox.MaxDropDownItems = count;
		}

		/// <summary>
		/// Nulling the reference makes a second call do nothing.
		/// </summary>
		internal static void DisposeFont(ref Font font, bool dispose)
		{
			if (dispose && font != null)
			{
				font.Dispose();
				font = null;
			}
		}

		internal static void Ignore(object value)
		{
		}

		internal static string GetInfoString(CultureInfo culture, string text, GetInfoStringFlag flag)
		{
			return text;
		}

		internal static bool IsSecondaryDockArea(DockArea area)
		{
			return area == DockArea.Top || area == DockArea.Bottom;
		}

		internal static bool IsPrimaryDockArea(DockArea area)
		{
			return area == DockArea.Left || area == DockArea.Right;
		}

		/// <summary>
		/// Reads the byte array stored under "Data" by SerializeToInfo. FileContents and
		/// FileVersion must be set to the same values on both sides so the reader and the persister
		/// agree. The same Serialize method is then called with false, which presumably selects
		/// loading.
		/// </summary>
		internal static void DeserializeFromInfo(object target, SerializationInfo info)
		{
			byte[] buffer = (byte[]) info.GetValue("Data", typeof(byte[]));
			MemoryStream baseStream = new MemoryStream(buffer, false);
			BinaryStateReader reader = new BinaryStateReader(baseStream);
			reader.FileContents = -1;
			reader.FileVersion = 3;
			((IPersistable)target).Serialize(false, reader);
		}

		/// <summary>
		/// Writes the object's state into a memory buffer with the persister. The whole buffer is
		/// stored under the key that DeserializeFromInfo reads.
		/// </summary>
		internal static void SerializeToInfo(object source, SerializationInfo info)
		{
			MemoryStream memoryStream = new MemoryStream();
			BinaryPersister persister = new BinaryPersister(memoryStream);
			persister.FileContents = -1;
			persister.FileVersion = 3;
			((IPersistable)source).Serialize(true, persister);
			byte[] value = memoryStream.ToArray();
			info.AddValue("Data", value);
		}

		internal static bool IsEmptyString(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		internal static bool TryParseDate(string text, string format, CultureInfo culture, out DateTime result)
		{
			return DateTime.TryParseExact(text, format, culture, DateTimeStyles.None, out result);
		}

		internal static bool TryParseBool(string text, out bool result)
		{
			return bool.TryParse(text, out result);
		}

		internal static bool IsRightToLeftCulture(CultureInfo culture)
		{
			return culture.TextInfo.IsRightToLeft;
		}

		internal static byte[] ReadFileBytes(string path)
		{
			return File.ReadAllBytes(path);
		}

		/// <summary>
		/// The same rectangle is passed as both the scroll area and the clip area. The mode value
		/// is passed through directly as the scroll flags, and the update rectangle that comes back
		/// is ignored.
		/// </summary>
		internal static void ScrollControl(Control control, int dx, int dy, Rectangle bounds, DrawMode2 mode)
		{
			DrawingHelpers.ScrollRect scroll = default(DrawingHelpers.ScrollRect);
			scroll.Left = bounds.X;
			scroll.Top = bounds.Y;
			scroll.Right = bounds.Right;
			scroll.Bottom = bounds.Bottom;
			DrawingHelpers.ScrollRect update;
			DrawingHelpers.ScrollWindowEx(control.Handle, dx, dy, ref scroll, ref scroll, IntPtr.Zero, out update, (int) mode);
		}

		/// <summary>
		/// Draws a flat border and shrinks the area by one pixel on each side. It then cuts off a
		/// button the width of a scroll-bar arrow on the right and returns the area left of it.
		/// Example: bounds 100 wide with a 17-pixel arrow gives a 98-wide interior, an 81-wide
		/// returned area and the button after it. With visual styles it uses the themed drop-down
		/// button; without them it draws the classic 16-wide button.
		/// </summary>
		internal static Rectangle DrawDropDownArrow(Graphics graphics, Rectangle bounds, bool enabled)
		{
			int width = SystemInformation.HorizontalScrollBarArrowWidth;
			ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.Flat);
			bounds.Inflate(-1, -1);
			Rectangle rectangle = bounds;
			rectangle.Width -= width;
			bounds.X = rectangle.Right;
			bounds.Width = width;
			if (ComboBoxRenderer.IsSupported)
			{
				ComboBoxRenderer.DrawDropDownButton(graphics, bounds, enabled ? ComboBoxState.Normal : ComboBoxState.Disabled);
			}
			else
			{
				ControlPaint.DrawComboButton(graphics, bounds.Left, bounds.Top, 16, bounds.Height, enabled ? ButtonState.Normal : ButtonState.Inactive);
			}
			return rectangle;
		}

		internal static double ToOleDate(DateTime date)
		{
			return date.ToOADate();
		}

		internal static DateTime FromOleDate(double value)
		{
			return DateTime.FromOADate(value);
		}

		internal static Color ColorFromName(string name)
		{
			return Color.FromName(name);
		}

		internal static Color MakeColor(int alpha, int red, int green, int blue)
		{
			return Color.FromArgb(alpha, red, green, blue);
		}

		internal static Color ColorWithAlpha(int alpha, Color color)
		{
			return Color.FromArgb(alpha, color);
		}

		internal static Pen CreatePen(Color color, float width)
		{
			return new Pen(color, width);
		}

		internal static Pen CreatePenFromBrush(Brush brush)
		{
			return new Pen(brush);
		}

		internal static Pen ClonePen(Pen pen)
		{
			return (Pen) pen.Clone();
		}

		internal static bool IsSolidPen(Pen pen)
		{
			return pen.DashStyle == DashStyle.Solid;
		}

		internal static bool IsHighContrastMode()
		{
			return SystemInformation.HighContrast;
		}

		/// <summary>
		/// Prefers the file version resource. It falls back to the assembly version when reading
		/// the file is denied or when the assembly has no file location.
		/// </summary>
		internal static Version GetAssemblyVersion()
		{
			Assembly assembly = typeof(DrawingHelpers).Assembly;
			Version version;
			try
			{
				version = DrawingHelpers.GetFileVersion(assembly);
			}
			catch (SecurityException)
			{
				version = null;
			}
			if (version == null)
			{
				version = assembly.GetName().Version;
			}
			return version;
		}

		private static Version GetFileVersion(Assembly assembly)
		{
			if (!string.IsNullOrEmpty(assembly.Location))
			{
				FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
				return new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
			}
			return null;
		}

		/// <summary>
		/// Keeps the original width and any non-solid dash style, with the colour taken from
		/// GetBorderColor.
		/// </summary>
		internal static Pen CreateBorderPen(Pen pen, Color color, BorderEffect effect)
		{
			color = DrawingHelpers.GetBorderColor(effect, color);
			Pen result = new Pen(color, pen.Width);
			if (pen.DashStyle != DashStyle.Solid)
			{
				result.DashStyle = pen.DashStyle;
			}
			return result;
		}

		internal static float GetBrightness(Color color)
		{
			return color.GetBrightness();
		}

		/// <summary>
		/// Matrix33 scales each pixel's alpha. A zero alpha picks 0.1 for bright colours and 0.075
		/// for dark ones. The image keeps its aspect ratio and fills 80% of the constrained
		/// dimension, centred in the other. Example: 200 × 100 bounds with a 50 × 50 image is
		/// height-limited, so it draws 80 × 80 at bounds.X + 60 and bounds.Y + 10.
		/// </summary>
		internal static void DrawFadedImage(IGraphicsEx graphics, Image image, Rectangle bounds, Color color, float alpha)
		{
			ImageAttributes imageAttributes = new ImageAttributes();
			ColorMatrix colorMatrix = new ColorMatrix();
			if (alpha != 0f)
			{
				colorMatrix.Matrix33 = alpha;
			}
			else
			{
				colorMatrix.Matrix33 = (DrawingHelpers.GetBrightness(color) >= 0.5) ? 0.1f : 0.075f;
			}
			imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
			int imageWidth = image.Width;
			int imageHeight = image.Height;
			int width = bounds.Width;
			int height = bounds.Height;
			Rectangle rectangle = new Rectangle(0, 0, 0, 0);
			// Cross-multiplying compares the aspect ratios without division. When true, the bounds
			// are relatively wider than the image, so height is the limit.
			if (width * imageHeight > height * imageWidth)
			{
				rectangle.Y = bounds.Y + height / 10;
				rectangle.Height = height - height / 5;
				rectangle.Width = rectangle.Height * imageWidth / imageHeight;
				rectangle.X = bounds.X + (width - rectangle.Width) / 2;
			}
			else
			{
				rectangle.X = bounds.X + width / 10;
				rectangle.Width = width - width / 5;
				rectangle.Height = rectangle.Width * imageHeight / imageWidth;
				rectangle.Y = bounds.Y + (height - rectangle.Height) / 2;
			}
			graphics.Graphics.DrawImage(image, rectangle, 0, 0, imageWidth, imageHeight, GraphicsUnit.Pixel, imageAttributes);
		}

		internal static double LogBase(double value, double newBase)
		{
			return Math.Log(value, newBase);
		}

		/// <summary>
		/// Raw user32 clipboard entry points used by SetClipboardHandle. They must be called in the
		/// order open, empty, set, close.
		/// </summary>
		internal sealed class NativeClipboard
		{
			[DllImport("user32", EntryPoint = "SetClipboardData")]
			public static extern IntPtr SetClipboardData(int format, IntPtr handle);

			[DllImport("user32", EntryPoint = "OpenClipboard")]
			public static extern bool OpenClipboard(IntPtr owner);

			[DllImport("user32", EntryPoint = "CloseClipboard")]
			public static extern bool CloseClipboard();

			[DllImport("user32", EntryPoint = "EmptyClipboard")]
			public static extern bool EmptyClipboard();

			private NativeClipboard()
			{
			}
		}

		internal enum ImageLayout2 : int
		{
			Stretch = 0,
			TopLeft = 1,
			TopCenter = 2,
			Center = 3,
			Tile = 4,
		}

		/// <summary>
		/// Edge-based layout that ScrollWindowEx expects; it is filled from a Rectangle's X, Y,
		/// Right and Bottom.
		/// </summary>
		private struct ScrollRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}
	}
}
