/*
 * Turns RDL sizes into device independent units for layout, and into inch text for editing fields.
 * Convert tries an RDLSize, then a constant size expression, then a non-empty RDL size string.
 * When none of these gives a size, it returns UnsetValue so the target keeps its default. The
 * static helpers scale by 96 units per inch in either direction and work without the converter
 * instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.RDL;
using TorriRa.Sdk;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts RDL sizes to WPF device independent units (1/96 inch), and between inches and
    /// device independent units. Bound to a text target, a size shows as inches rounded to the
    /// UI's decimal accuracy.
    /// </summary>
    public sealed class LengthUnitConverter : IValueConverter
    {
        public static readonly LengthUnitConverter Instance = new LengthUnitConverter();

        private const double DiPerInch = 96.0;

        /// <summary>
        /// Private, so the shared Instance is the only object of this type and code uses it rather
        /// than creating its own.
        /// </summary>
        private LengthUnitConverter()
        {
        }

        public static double ConvertInchToDi(double inches)
        {
            return inches * DiPerInch;
        }

        public static double ConvertDiToInch(double di)
        {
            return di / DiPerInch;
        }

        public static Point ConvertInchToDi(Point inches)
        {
            return new Point(ConvertInchToDi(inches.X), ConvertInchToDi(inches.Y));
        }

        public static Point ConvertDiToInch(Point di)
        {
            return new Point(ConvertDiToInch(di.X), ConvertDiToInch(di.Y));
        }

        public static SizeAndPosition<double> ConvertInchToDi(SizeAndPosition<double> inches)
        {
            // Each of the four values is scaled on its own and passed on in the same order; for
            // example, a top of 0.5 inch becomes 48.
            return new SizeAndPosition<double>(ConvertInchToDi(inches.Top), ConvertInchToDi(inches.Left),
                                               ConvertInchToDi(inches.Height), ConvertInchToDi(inches.Width));
        }

        public static double ConvertToDi(RDLSize size)
        {
            // A missing size counts as zero length instead of failing.
            return size == null ? 0 : size.Pixels;
        }

        /// <summary>
        /// Reads an RDL size string such as "0.25in" or "10pt" as inches.
        /// </summary>
        public static double ConvertStringToInch(string rdlSize)
        {
            return new RDLSize(null, rdlSize).Inches;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RDLSize size = value as RDLSize;
            if (size == null)
            {
                Expression<RDLSize> expression = value as Expression<RDLSize>;
                if (expression != null && expression.IsConstant() && !string.IsNullOrEmpty(expression.Source))
                {
                    size = expression.Value;
                }
                else if (value is string && ((string)value).Length > 0)
                {
                    size = new RDLSize(null, (string)value);
                }
            }
            if (size == null)
            {
                return DependencyProperty.UnsetValue;
            }

            if (targetType == typeof(string))
            {
                // Rounds halves away from zero to Constants.UIDecimalAccuracy places and formats
                // the result with the binding's culture, so the decimal separator follows the
                // user's locale.
                return Math.Round(size.Inches, Constants.UIDecimalAccuracy, MidpointRounding.AwayFromZero).ToString(culture);
            }
            // Any target type other than string gets the size in device independent units as a
            // double.
            return size.Pixels;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
