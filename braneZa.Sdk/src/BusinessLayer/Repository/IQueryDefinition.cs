/*
 * Repository query settings: an async flag, filters, search fields and search string, a read-only
 * select clause, a target Guid list, and a QueryType.
 */
using TorriRa.SemanticEngine;
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IQueryDefinition
    {
        bool AsyncQuery { get; set; }
        QueryFilters Filters { get; }
        IList<IMetaDataField> SearchFields { get; }
        string SearchString { get; set; }
        string SelectClause { get; }
        IList<System.Guid> Target { get; }
        QueryType Type { get; set; }
    }
}
