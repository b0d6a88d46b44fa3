/*
 * Callback that receives an RDL expression to edit.
 */
using TorriRa.RDL;

namespace TorriRa.UI.ReportContextMenus
{
    internal delegate void EditExpressionDelegate(Expression rdlExp);
}
