/*
 * Grid cells as a list of UI elements, addressable by index or by GridColumn. Inserts and setters
 * give a cell its row span and column span.
 */
using System.Collections.Generic;
using System.Windows;

namespace TorriRa.UI.ReportControls.Primatives
{
    internal interface IGridCellCollection : IList<UIElement>
    {
        UIElement this[GridColumn column]
        {
            get;
        }
        
        void Insert(GridColumn column, UIElement item);
        void Insert(GridColumn column, UIElement item, int rowSpan, int colSpan);
        void Insert(int index, UIElement item, int rowSpan, int colSpan);

        void SetRowSpan(int index, int rowSpan);
        void SetColSpan(int index, int colSpan);
    }
}
