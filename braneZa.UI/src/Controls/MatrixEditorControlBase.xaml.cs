/*
 * Wraps the elements declared in the matching XAML (data set and field pickers, row, column and
 * value lists, and a mode checkbox) and hands each to derived editors through a protected
 * read-only property, holding no data of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A matrix field editor; caller provides the data and gives the matrix to the editor
    /// </summary>
    public partial class MatrixEditorControlBase : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MatrixEditorControlBase()
        {
            // Loads the XAML; until this runs, every element returned by the properties below is
            // null.
            this.InitializeComponent();
        }

        protected FieldBrowserControl DataFieldPicker
        {
            get { return this._DataFieldPicker; }
        }

        protected ComboBox DataSetPicker
        {
            get { return this._DataSetPicker; }
        }

        protected ListView ColumnLabelsList
        {
            get { return this._ColumnLabelsList; }
        }

        protected ListView RowLabelsList
        {
            get { return this._RowLabelsList; }
        }

        protected ListView ValuesList
        {
            get { return this._ValuesList; }
        }

        protected CheckBox IntersectionModeCtrl
        {
            get { return this._IntersectionModeCtrl; }
        }


    }
}
