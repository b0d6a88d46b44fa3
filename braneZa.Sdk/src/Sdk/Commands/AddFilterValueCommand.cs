/*
 * Undoable command that adds one filter value, given as an expression string, to a FilterValues
 * collection. CreateItem hands the base class the new item and ItemList hands it the target list.
 */
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <seealso cref="AddItemCommand{T}"/>
    /// <seealso cref="Expression"/>
    public class AddFilterValueCommand : AddItemCommand<Expression>
    {
        readonly FilterValues _FilterValues;
        readonly string _FilterExpression;

        public AddFilterValueCommand(FilterValues filterValues, string filterValueExpr)
        {
            _FilterValues = filterValues;
            _FilterExpression = filterValueExpr;
        }

        protected override Expression CreateItem()
        {
            // The stored string goes to FilterValues.Add, and the Expression that Add returns
            // becomes the command's item.
            return _FilterValues.Add(_FilterExpression);
        }

        protected override ReportLinkCollection<Expression> ItemList { get { return _FilterValues; } }
    }
}
