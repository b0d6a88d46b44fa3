using System;
using System.Collections.Generic;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// Orders columns by their owner table's name, then by their position in that table.
    /// </summary>
    public class SortQueryBuilderColumn : IComparer<QueryBuilderColumn>
    {
        public int Compare(QueryBuilderColumn x, QueryBuilderColumn y)
        {
            int result = string.Compare(x.OwnerTable.ToString(), y.OwnerTable.ToString(), StringComparison.CurrentCultureIgnoreCase);
            if (result == 0)
            {
                result = x.Column.Ordinal.CompareTo(y.Column.Ordinal);
            }
            return result;
        }
    }
}
