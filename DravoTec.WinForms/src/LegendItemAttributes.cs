namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// How the legend shows a group of items or a single item: whether it shows it, its text
	/// color and font style, and, for a group, whether its items are listed in reverse.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class LegendItemAttributes : IPersistable
	{
		bool visible;
		Color textColor;
		FontStyle fontStyle;
		bool inverted;

		public LegendItemAttributes()
		{
			visible = true;
			fontStyle = (FontStyle) (-1);
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Visible", ref visible, true);
			persist.Serialize("TextColor", ref textColor);
			fontStyle = (FontStyle) persist.Serialize("FontStyle", fontStyle, (FontStyle) (-1));
			persist.Serialize("Inverted", ref inverted, false);
		}

		/// <summary>Whether the legend shows the item.</summary>
		[DefaultValue(true)]
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>Color of the text; empty keeps the legend's.</summary>
		public Color TextColor
		{
			get { return textColor; }
			set { textColor = value; }
		}

		/// <summary>Style of the font; -1 keeps the legend's.</summary>
		public FontStyle FontStyle
		{
			get { return fontStyle; }
			set { fontStyle = value; }
		}

		/// <summary>Whether the items of the group are listed last to first.</summary>
		[DefaultValue(false)]
		public bool Inverted
		{
			get { return inverted; }
			set { inverted = value; }
		}
	}
}
