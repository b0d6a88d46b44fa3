namespace DravoTec.WinForms.Internal
{
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Pen settings of a series line or border, kept by value in the attributes.
	/// </summary>
	public struct LineInfo
	{
		public Color color;
		public short width;
		public DashStyle dashStyle;
		public LineCap startCap;
		public LineCap endCap;

		public LineInfo(short width)
		{
			color = Color.Empty;
			this.width = width;
			dashStyle = DashStyle.Solid;
			startCap = LineCap.Flat;
			endCap = LineCap.Flat;
		}

		public bool Equals(ref LineInfo other)
		{
			return color == other.color && width == other.width && dashStyle == other.dashStyle
				&& startCap == other.startCap && endCap == other.endCap;
		}

		public Pen CreatePen()
		{
			Pen pen = new Pen(color, width);
			if (dashStyle != DashStyle.Solid)
				pen.DashStyle = dashStyle;
			pen.StartCap = startCap;
			pen.EndCap = endCap;
			return pen;
		}

		/// <summary>
		/// Reads or writes the settings as unnamed values, in the order the fields are declared.
		/// </summary>
		public void Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Color", ref color);
			persist.Serialize("Width", ref width, width);
			dashStyle = (DashStyle) persist.Serialize("Style", dashStyle, DashStyle.Solid);
			startCap = (LineCap) persist.Serialize("StartCap", startCap, LineCap.Flat);
			endCap = (LineCap) persist.Serialize("EndCap", endCap, LineCap.Flat);
		}
	}
}
