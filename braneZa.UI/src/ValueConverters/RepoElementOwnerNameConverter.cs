using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Names the owner of a library element: its common name, else its description, else its
    /// contact info. Values: OwnerInfo.CommonName, OwnerInfo.Description, OwnerInfo.ContactInfo.
    /// </summary>
    public sealed class RepoElementOwnerNameConverter : IMultiValueConverter
    {
        public static readonly RepoElementOwnerNameConverter Instance = new RepoElementOwnerNameConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null)
            {
                foreach (object value in values)
                {
                    if (value != null && value != DependencyProperty.UnsetValue && value.ToString().Length > 0)
                    {
                        return value.ToString();
                    }
                }
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
