/*
 * Holds point label settings by value and reads or writes them through a persister as a fixed
 * sequence of named values.
 */
namespace DravoTec.WinForms.Internal
{
	using System.Drawing;

	/// <summary>
	/// Point label settings kept by value in the attributes.
	/// </summary>
	public struct PointLabelInfo
	{
		public bool visible;
		public Font font;
		public Color textColor;
		public Color backColor;
		public Color borderColor;
		public short borderWidth;
		public short angle;
		public StringAlignment alignment;
		public StringAlignment lineAlignment;
		public Point offset;
		public string format;
		public bool richText;

		/// <summary>
		/// Each value is passed by reference or has its result assigned back, so the one sequence
		/// of calls serves both directions.
		/// </summary>
		public void Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Visible", ref visible, false);
			persist.Serialize("Font", ref font);
			persist.Serialize("TextColor", ref textColor);
			persist.Serialize("BackColor", ref backColor);
			persist.Serialize("BorderColor", ref borderColor);
			// Defaults: BorderWidth 1, Angle 0, Visible and RichText false; the alignment defaults
			// follow below, while colours, font, offset and format take none.
			persist.Serialize("BorderWidth", ref borderWidth, 1);
			persist.Serialize("Angle", ref angle, 0);
			alignment = (StringAlignment) persist.Serialize("Alignment", alignment, StringAlignment.Center);
			lineAlignment = (StringAlignment) persist.Serialize("LineAlignment", lineAlignment, StringAlignment.Far);
			persist.Serialize("Offset", ref offset);
			persist.Serialize("Format", ref format);
			persist.Serialize("RichText", ref richText, false);
		}
	}
}
