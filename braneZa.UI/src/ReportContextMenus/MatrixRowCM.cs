/*
 * Supplies the right-click menu for a matrix row or column grouping. Both public constructors
 * chain through the protected one, which turns off every default menu item. SetupSpecificMenuItems
 * then adds a separator and one "edit matrix" entry. Clicking that entry hands control back to the
 * owning MatrixControl, which opens its edit dialog. The menu reports no hyperlink, and its delete
 * handler has an empty body.
 */
using System.Windows;
using System.Windows.Controls;
using ControlResources=TorriRa.Common.CommonResources;
using TorriRa.RDL;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.ReportContextMenus
{
    internal class MatrixRowCM : ContextMenuBase
    {
        #region member vars

        /// <summary>
        /// RDL row that this is on if this is a row context menu
        /// </summary>
        private readonly MatrixRow _rdlRow;
        /// <summary>
        /// RDL col grouping that this is on if this is a row context menu
        /// </summary>
        private readonly ColumnGrouping _rdlColumnGrouping;
        
        #endregion

        /// <summary>
        /// Two public overloads exist so that a menu can be built either from a row or from a
        /// column grouping; each fills only its own field.
        /// </summary>
        public MatrixRowCM(MatrixControl matrixControl, MatrixRow matrixRow)
            : this(matrixControl)
        {
            _rdlRow = matrixRow;
        }

        public MatrixRowCM(MatrixControl matrixControl, ColumnGrouping matrixColumnGrouping)
            : this(matrixControl)
        {
            _rdlColumnGrouping = matrixColumnGrouping;
        }

        /// <summary>
        /// Runs before either public constructor's body, so the default items are always disabled
        /// before the row or grouping is stored.
        /// </summary>
        protected MatrixRowCM(MatrixControl matrixControl)
            : base(matrixControl, matrixControl.RdlReportItem, matrixControl.OwnerReportControl)
        {
            DisableAllDefaultMenuItems();
        }

        #region Overrided Methods

        /// <summary>
        /// Returns two entries, a separator followed by the edit item, in that order.
        /// </summary>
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

        protected override void DoDelete(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        private void ShowEditMatrixDialog(object sender, RoutedEventArgs e)
        {
            // The cast expects the owner element to be the MatrixControl given to the constructor.
            MatrixControl matrixControl = (MatrixControl)_ownerUIElement;
            matrixControl.ShowEditMatrixDialog();
        }
    }
}
