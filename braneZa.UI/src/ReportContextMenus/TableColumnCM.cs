/*
 * Supplies the right-click menu for one table column. The constructor disables every default item
 * and then turns Delete back on. The extra entries are a separator and the shared table-group
 * dialog item built by TableCM. Delete builds a remove-column command for the stored column and
 * runs it through the table control's command manager.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using TorriRa.BusinessLayer;
using TorriRa.UI.ReportControls;
using ControlResources=TorriRa.Common.CommonResources;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;

namespace TorriRa.UI.ReportContextMenus
{
    internal class TableColumnCM : ContextMenuBase
    {
        /// <summary>
        /// RDL table column that this is on
        /// </summary>
        private readonly TableColumn _rdlCol;
        
        public TableColumnCM(TableControl tableControl, TableColumn col)
            :base(tableControl, tableControl.RdlReportItem, tableControl.OwnerReportControl)
        {
            _rdlCol = col;
            // The order matters here: enabling Delete first would let DisableAllDefaultMenuItems
            // switch it off again.
            DisableAllDefaultMenuItems();
            Delete.IsEnabled = true;
        }

        #region Overrided Methods

        protected override System.Collections.Generic.List<object> SetupSpecificMenuItems()
        {
            // The capacity of 2 matches the two entries added.
            return new List<object>(2){ new Separator(),
                            TableCM.CreateTableGroupDialogMenuItem((TableControl)_ownerUIElement) };
        }

        protected override bool HasHyperlink()
        {
            return false;
        }

        protected override void DoDelete(object sender, RoutedEventArgs e)
        {
            TableControl tableControl = ((TableControl)_ownerUIElement);

            // The removal goes through the command manager as a command object rather than editing
            // the column directly.
            IUndoableCommand cmd = TableCommandFactory.CreateRemoveColumnCommand(_rdlCol);
            tableControl.GetCommandManager().DoCommand(cmd);
        }

        #endregion
    }
}
