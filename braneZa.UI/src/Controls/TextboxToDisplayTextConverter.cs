using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows;
using TorriRa.RDL;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Converter that takes a Textbox and converts the value of the textbox to a value for the 
    /// display
    /// </summary>
    public class TextboxToDisplayTextConverter : IValueConverter
    {
        /// <summary>
        /// The logger is created with the TableDetailsControlPresenter type as its category.
        /// </summary>
        private static readonly ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(TableDetailsControlPresenter));

        public static TextboxToDisplayTextConverter Instance = new TextboxToDisplayTextConverter();
        /// <summary>
        /// Maps a textbox DisplayName to the text shown for it; it starts empty and is filled
        /// through MappingDictionary.
        /// </summary>
        private Dictionary<String, String> _dictionary;

        /// <summary>
        /// A dictionary of the conversions done.
        /// So that we can access them from XAML
        /// </summary>
        public Dictionary<string, string> MappingDictionary
        {
            get { return _dictionary; }
        }


        /// <summary>
        /// Private constructor
        /// </summary>
        private TextboxToDisplayTextConverter() 
        {
            #region Initialize _dictionary, Initializing dictionary
            // Private constructor: callers use the single shared Instance, so every binding reads
            // the same map.
            _dictionary = new Dictionary<string, string>();
            #endregion
        }

        #region IValueConverter Members
        /// <summary>
        /// Converts the textbox into text
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TableCell tableCell = value as TableCell;
            if (tableCell != null)
            {
                Textbox parentTextbox = tableCell.ReportItem as Textbox;
                if (parentTextbox != null)
                {
                    // The indexer throws KeyNotFoundException when the DisplayName has not been
                    // added to the map first.
                    return _dictionary[parentTextbox.DisplayName];
                }
            }

            // Cells with no Textbox show empty text.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
