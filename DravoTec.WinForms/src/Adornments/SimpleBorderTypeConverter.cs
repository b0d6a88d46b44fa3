/*
 * Converts between a SimpleBorder and the name of its type, so the property grid can show a border
 * as one word. ConvertFrom trims the text and parses it without regard to case, so " sunken "
 * becomes a Sunken border. ConvertTo writes the type's name back.
 */
namespace DravoTec.WinForms.Adornments
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	/// Shows a simple border in the property grid by its type, and makes one from a type name.
	/// </summary>
	internal sealed class SimpleBorderTypeConverter : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			// Enum.Parse throws for a name that is not a SimpleBorderType, and it also accepts a
			// number such as "9", which gives Etched.
			if (text != null)
				return new SimpleBorder((SimpleBorderType) Enum.Parse(typeof(SimpleBorderType), text.Trim(), true));
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			SimpleBorder border = value as SimpleBorder;
			if (destinationType == typeof(string) && border != null)
				return border.Type.ToString();
			// Values that are not a SimpleBorder, or targets other than string, go to the
			// expandable converter.
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
