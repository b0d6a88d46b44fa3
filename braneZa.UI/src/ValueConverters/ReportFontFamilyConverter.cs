/*
 * Turns a bound font family into a WPF FontFamily. It accepts either a constant RDL expression,
 * whose source text is used as the family name, or a plain string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL font family (a constant expression naming the font) to a WPF font family.
    /// </summary>
    public sealed class ReportFontFamilyConverter : IValueConverter
    {
        public static readonly ReportFontFamilyConverter Instance = new ReportFontFamilyConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TorriRa.RDL.Expression expression = value as TorriRa.RDL.Expression;
            // A non-constant expression has no fixed name, so it falls through to the string cast.
            // That cast yields null for an expression object, which ends in the unset value.
            string familyName = expression != null && expression.IsConstant() ? expression.Source : value as string;
            if (string.IsNullOrEmpty(familyName))
            {
                // Returning UnsetValue lets the binding use its fallback or the property's default
                // instead of a font.
                return DependencyProperty.UnsetValue;
            }
            return new FontFamily(familyName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
