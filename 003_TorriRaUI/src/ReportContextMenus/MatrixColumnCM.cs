using System.Windows;
using System.Windows.Controls;
using ControlResources=TorriRa.Common.CommonResources;
using TorriRa.RDL;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.ReportContextMenus
{
    /// <summary>
    /// Context menu of a matrix column selector (a matrix column or a row grouping); the column
    /// counterpart of MatrixRowCM.
    /// </summary>
    internal class MatrixColumnCM : ContextMenuBase
    {
        #region member vars

        private readonly MatrixColumn _rdlColumn;
        private readonly RowGrouping _rdlRG;

        #endregion

        public MatrixColumnCM(MatrixControl matrixControl, MatrixColumn matrixColumn)
            : this(matrixControl)
        {
            _rdlColumn = matrixColumn;
        }

        public MatrixColumnCM(MatrixControl matrixControl, RowGrouping matrixRowGrouping)
            : this(matrixControl)
        {
            _rdlRG = matrixRowGrouping;
        }

        protected MatrixColumnCM(MatrixControl matrixControl)
            : base(matrixControl, matrixControl.RdlReportItem, matrixControl.OwnerReportControl)
        {
            DisableAllDefaultMenuItems();
        }

        #region Overrided Methods

        protected override System.Collections.Generic.List<object> SetupSpecificMenuItems()
        {
            System.Collections.Generic.List<object> allItems = new System.Collections.Generic.List<object>();

            allItems.Add(new Separator());

            MenuItem item = new MenuItem();
            item.Header = ControlResources.GetString("Designer.Matrix.EditMatrix");
            item.Click += ShowEditMatrixDialog;
            allItems.Add(item);

            return allItems;
        }

        protected override bool HasHyperlink()
        {
            return false;
        }

        #endregion

        private void ShowEditMatrixDialog(object sender, RoutedEventArgs e)
        {
            MatrixControl matrixControl = (MatrixControl)_ownerUIElement;
            matrixControl.ShowEditMatrixDialog();
        }
    }
}
