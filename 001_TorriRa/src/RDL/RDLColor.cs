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
		private System.Windows.Media.Color _Color;
		/// <summary>
		/// Setting either color form keeps the other form and Value in step; Value drops alpha, for
		/// example opaque red gives "#ff0000".
		/// </summary>
		public System.Windows.Media.Color MediaColor
		{
			get
			{
				return _Color;
			}
			set
			{
				_Color = value;
                _DrawingColor = System.Drawing.Color.FromArgb((int)value.A, (int)value.R, (int)value.G, (int)value.B);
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
				_Color = System.Windows.Media.Color.FromArgb(value.A, value.R, value.G, value.B);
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
				_Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF");
			}
			else
			{
				try
				{
					_Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color);
					_DrawingColor = System.Drawing.Color.FromArgb(_Color.A, _Color.R, _Color.G, _Color.B);

				}
				catch (Exception)
				{
					// If the WPF parser fails, HTML color syntax is tried; if both fail, the color
					// falls back to white.
					try
					{
						_DrawingColor = System.Drawing.ColorTranslator.FromHtml(color);
						_Color = System.Windows.Media.Color.FromArgb(_DrawingColor.A, _DrawingColor.R, _DrawingColor.G, _DrawingColor.B);
					}
					catch (Exception)
					{
						_Color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF");
					}					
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
			// Equality compares only the media color, so "Red" and "#FFFF0000" are equal.
			return ((RDLColor)this)._Color.ToString() == ((RDLColor)obj)._Color.ToString();
		}

		public override int GetHashCode()
		{
			return _Color.GetHashCode();
		}
	}
}
