/*
 * Supplies the right-click menu for one table row. It keeps the same layout as the column menu:
 * all default items are disabled except Delete, and a separator plus TableCM's table-group dialog
 * item are appended. Delete creates a remove-row command for the stored row and executes it
 * through the owning TableControl's command manager. The row collection passed in is stored
 * alongside the row.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TorriRa.BusinessLayer;
using TorriRa.UI.ReportControls;
using ControlResources=TorriRa.Common.CommonResources;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;

namespace TorriRa.UI.ReportContextMenus
{
    internal class TableRowCM : ContextMenuBase
    {
        #region member vars

        /// <summary>
        /// RDL row that this is on if this is a row context menu
        /// </summary>
        private readonly TableRow _rdlRow;
        /// <summary>
        /// Collection of rows if this is on a row context menu
        /// </summary>
        private readonly TableRows _RowColl;
        
        #endregion

        public TableRowCM(TableControl tableCtrl, TableRows rc, TableRow rdlRow)
            : base(tableCtrl, tableCtrl.RdlReportItem, tableCtrl.OwnerReportControl)
        {
            _RowColl = rc;
            _rdlRow = rdlRow;

            DisableAllDefaultMenuItems();
            // Re-enabled only after DisableAllDefaultMenuItems, which would otherwise turn it off
            // again.
            Delete.IsEnabled = true;
        }

        #region Overrided Methods

        protected override System.Collections.Generic.List<object> SetupSpecificMenuItems()
        {
            // The cast assumes the owner element is the TableControl passed to the constructor.
            return new List<object>(2){ new Separator(),
                            TableCM.CreateTableGroupDialogMenuItem((TableControl)_ownerUIElement) };
        }

        protected override bool HasHyperlink()
        {
            return false;
        }

        protected override void DoDelete(object sender, RoutedEventArgs e)
        {
            TableControl tableControl = (TableControl)_ownerUIElement;
            // Only the stored row is handed to the factory, so the command is expected to locate
            // that row itself.
            IUndoableCommand cmd = TableCommandFactory.CreateRemoveRowCommand(_rdlRow);
            tableControl.GetCommandManager().DoCommand(cmd);
        }

        #endregion
    }
}
