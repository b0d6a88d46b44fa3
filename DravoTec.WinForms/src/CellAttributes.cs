namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The look of a cell of the data grid: its back color, border, text color and font style.
	/// Empty colors keep the grid's.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CellAttributes : IPersistable
	{
		Color backColor;
		Color textColor;
		Color borderColor;
		int borderWidth;
		FontStyle fontStyle;

		public CellAttributes()
		{
			borderWidth = 1;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("BackColor", ref backColor);
			persist.Serialize("TextColor", ref textColor);
			persist.Serialize("BorderColor", ref borderColor);
			persist.Serialize("BorderWidth", ref borderWidth, 1);
			fontStyle = (FontStyle) persist.Serialize("FontStyle", fontStyle, FontStyle.Regular);
		}

		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; }
		}

		public Color TextColor
		{
			get { return textColor; }
			set { textColor = value; }
		}

		public Color BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; }
		}

		[DefaultValue(1)]
		public int BorderWidth
		{
			get { return borderWidth; }
			set { borderWidth = value; }
		}

		[DefaultValue(FontStyle.Regular)]
		public FontStyle FontStyle
		{
			get { return fontStyle; }
			set { fontStyle = value; }
		}

		/// <summary>
		/// Copies onto <paramref name="target"/> every value set here.
		/// </summary>
		internal void ApplyTo(CellAttributes target)
		{
			if (!backColor.IsEmpty)
				target.backColor = backColor;
			if (!textColor.IsEmpty)
				target.textColor = textColor;
			if (!borderColor.IsEmpty)
				target.borderColor = borderColor;
			if (borderWidth != 1)
				target.borderWidth = borderWidth;
			if (fontStyle != FontStyle.Regular)
				target.fontStyle = fontStyle;
		}
	}
}
