/*
 * Formats a data table entry for display: for string targets the value is split into a table and
 * schema name, shown through a localized format when a schema exists or as the bare table name
 * otherwise; any other value or target type passes through unchanged.
 */
using System;
using System.Windows.Data;

namespace TorriRa.UI.ValueConverters
{
    public class DataSetTableConverter : IValueConverter
    {
        #region IValueConverter Members
        public static readonly IValueConverter Instance = new DataSetTableConverter();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tableName;
            string schemaName;

            // Both the target type and a successful split are required; an empty or null schema
            // leaves only the table name.
            if (targetType == typeof (string) && global::TorriRa.UI.Controls.DatasourceContentSelectorPresenter.TryGetTableNameAndSchema(value, out tableName, out schemaName))
            {
                if (!string.IsNullOrEmpty(schemaName))
                    return
                        string.Format(global::TorriRa.Common.CommonResources.GetString("Designer.DataSet.DataTableEntryFmt"),  tableName,
                                      schemaName);
                else
                    return tableName;
            }
            else
                return value;
        }

        /// <summary>
        /// Only one-way binding is supported; converting back throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
     
}
