using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Enables the move up / move down buttons of a list whose last row is the blank row for new
    /// entries. Values: the row count and the selected index; parameter: "MoveUp" or "MoveDown".
    /// </summary>
    public sealed class MoveArrowKeyEnablerConverter : IMultiValueConverter
    {
        public static readonly MoveArrowKeyEnablerConverter Instance = new MoveArrowKeyEnablerConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is int) || !(values[1] is int))
            {
                return false;
            }
            int count = (int)values[0];
            int selectedIndex = (int)values[1];
            // The blank last row can neither move nor be passed.
            int lastMovableIndex = count - 2;
            if (selectedIndex < 0 || selectedIndex > lastMovableIndex)
            {
                return false;
            }
            if ("MoveUp".Equals(parameter))
            {
                return selectedIndex > 0;
            }
            return selectedIndex < lastMovableIndex;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
