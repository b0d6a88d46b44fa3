using System;
using System.Windows.Media;
using System.Drawing;

namespace TorriRa.RDL
{
	/// <summary>
	/// Type of Color used in the style's element
	/// </summary>
	public class RDLColor
	{
		#region Properties
		/// <summary>
		/// Setting either color form keeps the other form and Value in step; Value drops alpha, for
		/// example opaque red gives "#ff0000". The color is held as a System.Drawing color, so
		/// the WPF form is only needed by callers that ask for it.
		/// </summary>
		public System.Windows.Media.Color MediaColor
		{
			get
			{
				return System.Windows.Media.Color.FromArgb(_DrawingColor.A, _DrawingColor.R, _DrawingColor.G, _DrawingColor.B);
			}
			set
			{
                _DrawingColor = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
				_Value = String.Format("#{0:x6}", _DrawingColor.ToArgb() & 0x00FFFFFF);
			}
		}

		private System.Drawing.Color _DrawingColor;
		public System.Drawing.Color DrawingColor
		{
			get
			{
				return _DrawingColor;
			}
			set
			{
				_DrawingColor = value;
				_Value = String.Format("#{0:x6}", _DrawingColor.ToArgb() & 0x00FFFFFF);
			}
		}

		private string _Value;
		public string Value
		{
			get
			{
				return _Value;
			}
		}
		#endregion

		public RDLColor(string color)
		{
			CheckValidColorType(color);
		}

		private void CheckValidColorType(string color)
		{
			// Empty string becomes black and null becomes Transparent; an expression starting with
			// "=" is shown as white.
			if (color == String.Empty)
			{
				color = "#000000";
			}
			if (color == null)
			{
				color = "Transparent";
			}
			if (color.StartsWith("="))
			{
				_DrawingColor = System.Drawing.Color.White;
			}
			else
			{
				try
				{
					// "#AARRGGBB" carries alpha; names, "#RRGGBB" and "#RGB" are HTML color syntax.
					if (color.StartsWith("#") && color.Length == 9)
						_DrawingColor = System.Drawing.Color.FromArgb(int.Parse(color.Substring(1), System.Globalization.NumberStyles.HexNumber));
					else
						_DrawingColor = System.Drawing.ColorTranslator.FromHtml(color);
				}
				catch (Exception)
				{
					// If the color cannot be read, it falls back to white.
					_DrawingColor = System.Drawing.Color.White;
				}
			}
			// Value keeps the original text, not the normalized hex form.
			_Value = color;
		}

		public override bool Equals(object obj)
		{
			if ((this != null && obj != null) == false)
			{
				return (this == null && obj == null);
			}
			// Equality compares only the ARGB value, so "Red" and "#FFFF0000" are equal.
			return this._DrawingColor.ToArgb() == ((RDLColor)obj)._DrawingColor.ToArgb();
		}

		public override int GetHashCode()
		{
			return _DrawingColor.ToArgb();
		}
	}
}
