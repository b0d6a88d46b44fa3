/*
 * Callback that applies a new type string to an RDL expression.
 */
using TorriRa.RDL;

namespace TorriRa.UI.ReportContextMenus
{
    internal delegate void EditExpressionAggregateDelegate(Expression rdlExp, string newType);
}
