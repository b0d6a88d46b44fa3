namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Color, width and style of a line drawn by the chart, such as an axis line or a grid line.
	/// An empty color draws with the chart's color for the line's element.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Line : IPersistable, IRequiresAmbient
	{
		IAmbient ambient;
		ElementColor element;
		Color color;
		int width;
		DashStyle style;

		public Line()
		{
			width = 1;
			style = DashStyle.Solid;
		}

		internal Line(IAmbient ambient, ElementColor element) : this()
		{
			this.ambient = ambient;
			this.element = element;
		}

		internal IAmbient Ambient
		{
			get { return ambient; }
		}

		void IRequiresAmbient.SetAmbient(IAmbient value)
		{
			ambient = value;
		}

		public Color Color
		{
			get
			{
				if (color.IsEmpty && ambient != null)
					return ambient.GetElementColor(element);
				return color;
			}
			set
			{
				color = value;
				Invalidate();
			}
		}

		[DefaultValue(1)]
		public int Width
		{
			get { return width; }
			set
			{
				width = value;
				Invalidate();
			}
		}

		[DefaultValue(DashStyle.Solid)]
		public DashStyle Style
		{
			get { return style; }
			set
			{
				style = value;
				Invalidate();
			}
		}

		public bool ShouldSerializeColor()
		{
			return !color.IsEmpty;
		}

		public void ResetColor()
		{
			Color = Color.Empty;
		}

		/// <summary>
		/// A pen with this line's width and style in the given color, or in the line's own
		/// color when the given one is empty.
		/// </summary>
		public Pen CreatePen(Color colorOverride)
		{
			Pen pen = new Pen(colorOverride.IsEmpty ? Color : colorOverride, width);
			if (style != DashStyle.Solid)
				pen.DashStyle = style;
			return pen;
		}

		protected void Invalidate()
		{
			if (ambient != null)
				ambient.Repaint(RepaintFlags.ColorsStyles);
		}

		protected virtual void Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Color", ref color);
			persist.Serialize("Width", ref width, 1);
			style = (DashStyle) persist.Serialize("Style", style, DashStyle.Solid);
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			Serialize(saving, persist);
		}
	}
}
