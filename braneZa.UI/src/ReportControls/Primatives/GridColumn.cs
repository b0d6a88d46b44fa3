using System;
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.ReportControls.Primatives
{
    /// <summary>
    /// This is a derived columndefinition to alert us of a width property.
    /// The Reason for this is that WPF does not alert us of the changes made to the ColumnDefinition.Width
    /// via the PropertyGrid.
    /// Hence we would not know that we have to resize our report as a whole.
    /// </summary>
    internal class GridColumn : ColumnDefinition
    {
        /// <summary>
        /// Width metadata is overridden once per type, so every GridColumn instance reports Width
        /// changes through HandleWidthChanged.
        /// </summary>
        static GridColumn()
        {
            // The default is replaced with Auto, so a GridColumn whose Width is never set starts
            // as Auto rather than the base default.
            WidthProperty.OverrideMetadata(typeof(GridColumn), new FrameworkPropertyMetadata(GridLength.Auto, HandleWidthChanged));
        }

        private static void HandleWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on GridColumn, so obj is expected to be a GridColumn
            // here.
            GridColumn col = obj as GridColumn;
            // Fire a change event to alert listeners of our size change
            col.OnWidthChanged();
        }

        public GridColumn()
        {
            // A zero minimum lets the column be narrowed all the way to nothing.
            MinWidth = 0;
        }

        /// <summary>
        /// Raised when we detect our Width has changed.
        /// </summary>
        public event GridLengthChangedEventHandler WidthChanged;
        private void OnWidthChanged()
        {
            // The handler is read twice, so a listener removed between the check and the call
            // could leave it null.
            if (WidthChanged != null)
                WidthChanged(this, new GridLengthChangedEventArgs(Width));
        }
    }


    internal class GridLengthChangedEventArgs : EventArgs
    {
        public GridLengthChangedEventArgs(GridLength length)
        {
            _GridLength = length;
        }

        private readonly GridLength _GridLength;

        public GridLength GridLength
        {
            get { return _GridLength; }
        }
    }
}
