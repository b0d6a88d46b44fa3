/*
 * Undoable removal of one filter value expression from a FilterValues collection. The item is
 * handed to the base constructor, and ItemList supplies the collection.
 */
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <seealso cref="RemoveItemCommand{T}"/>
    /// <seealso cref="Expression"/>
    public class RemoveFilterValueCommand : RemoveItemCommand<Expression>
    {
        readonly FilterValues _filterValues;

        public RemoveFilterValueCommand(FilterValues filterValues, Expression filterValue)
            : base(filterValue)
        {
            _filterValues = filterValues;
        }

        protected override ReportLinkCollection<Expression> ItemList { get { return _filterValues; } }
    }
}
