/*
 * A dialog tab that commits its edits through a given command manager.
 */
using TorriRa.BusinessLayer;

namespace TorriRa.UI.ReportPropertyDialogs.TabItems
{
    internal interface ITabItem
    {
        void CommitChanges(ICommandManager cmdMgr);
    }
}
