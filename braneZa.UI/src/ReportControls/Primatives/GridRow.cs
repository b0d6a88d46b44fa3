/*
 * A grid row definition that owns its cell collection and raises HeightChanged whenever its Height
 * dependency property changes, so listeners learn when the row is resized.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.ReportControls.Primatives
{
    internal class GridRow : RowDefinition
    {
        public event GridLengthChangedEventHandler HeightChanged;
        private readonly GridControl.GridCellCollection _Cells;

        static GridRow()
        {
            // The override keeps Auto as the default height and adds the change callback. Because
            // it is registered for GridRow, obj in HandleHeightChanged is a GridRow.
            HeightProperty.OverrideMetadata(typeof(GridRow), new FrameworkPropertyMetadata(GridLength.Auto, HandleHeightChanged));
        }

        public GridRow(GridControl parent)
        {
            this.MinHeight = 0;
            this._Cells = new GridControl.GridCellCollection(parent, this);
        }

        public IGridCellCollection Cells
        {
            get { return _Cells; }
        }

        private static void HandleHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            GridRow gridRow = obj as GridRow;

            gridRow.OnHeightChanged();
        }

        private void OnHeightChanged()
        {
            if (HeightChanged != null)
            {
                HeightChanged(this, new GridLengthChangedEventArgs(this.Height));
            }
        }
    }
}
