/*
 * Picks the icon path shown next to a cell in the table details list, showing whether the first
 * sort key of the enclosing Details is that cell's field and in which direction. The converter
 * takes the cell's Textbox and walks four ParentElement levels up to a Details element. It then
 * compares the first SortBy's expression source with the textbox's value source; later sort keys
 * are not looked at.
 */
using System;
using System.Windows.Data;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Converter that takes a Textbox and determines the sort direction
    /// </summary>
    public class TableCellToImageConverter : IValueConverter
    {
        public static readonly IValueConverter Instance = new TableCellToImageConverter();

        /// <summary>
        /// Converts a Textbox to a sort direction image
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TableCell tableCell = value as TableCell; 
            if (tableCell != null)
            {
                Textbox parentTextbox = tableCell.ReportItem as Textbox;
                // The cell is expected exactly four levels below Details, and each level is
                // null-checked before the type test so a shallower tree ends the walk instead of
                // throwing.
                if (parentTextbox != null && tableCell.ParentElement != null && tableCell.ParentElement.ParentElement != null 
                    && tableCell.ParentElement.ParentElement.ParentElement != null 
                    && tableCell.ParentElement.ParentElement.ParentElement.ParentElement != null
                    && tableCell.ParentElement.ParentElement.ParentElement.ParentElement is Details)
                {
                    Details detailsElement = tableCell.ParentElement.ParentElement.ParentElement.ParentElement as Details;
                    // With no sort keys the method falls through to null, so no icon is shown.
                    if (detailsElement.Sorting != null && detailsElement.Sorting.Count > 0)
                    {
                        SortBy sortBy = detailsElement.Sorting[0];
                        if(sortBy.SortExpression.Source.Equals(parentTextbox.Value.Source))
                        {
                            if(sortBy.Direction.Equals(DirectionSortBy.Ascending))
                                return "..\\Resources\\DataFieldSortAscended16x16.png";
                            else if(sortBy.Direction.Equals(DirectionSortBy.Descending))
                                return "..\\Resources\\DataFieldSortDescended16x16.png";
                            else
                                return "..\\Resources\\DataField.png";
                        }
                        else
                        {
                            // A field that is not the first sort key gets the plain field icon,
                            // even if it appears in a later SortBy.
                            return "..\\Resources\\DataField.png";
                        }
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
