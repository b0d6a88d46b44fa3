using System;
using System.Globalization;
using System.Windows.Data;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the constant value of an RDL style expression to its WPF counterpart; a missing,
    /// non-constant or empty expression gives the fallback.
    /// </summary>
    public abstract class ReportConstantConverter<T> : IValueConverter
    {
        private readonly object _fallback;

        protected ReportConstantConverter(object fallback)
        {
            _fallback = fallback;
        }

        protected abstract object ConvertConstant(T value);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Expression<T> expression = value as Expression<T>;
            if (expression == null || !expression.IsConstant() || string.IsNullOrEmpty(expression.Source))
            {
                return _fallback;
            }
            return ConvertConstant(expression.Value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
