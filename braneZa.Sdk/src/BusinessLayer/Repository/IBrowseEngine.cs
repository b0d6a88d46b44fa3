/*
 * Repository browsing: an engine creates browse nodes for a repository Guid, lists browsable
 * fields by name, and runs queries from a node. Nodes link Parent and Child and carry a search
 * string, values and field lists.
 */
using System;
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IBrowseEngine
    {
        IBrowseNode CreateBrowseNode(Guid repositoryID, IBrowseNode rootNode, IMetaDataField browseField, BrowseType browseType, DBBrowseValues filterValues);
        IBrowseNode CreateBrowser(Guid repositoryID);
        IBrowseNode CreateTypeBrowser(Guid repositoryID);
        IDictionary<string, IMetaDataField> BrowsableFields { get; }
        IQueryResults Query(IBrowseNode browseContext);
        /// <summary>
        /// The long Query overload also takes a QueryType, a target Guid list, an async flag and a
        /// collection-changed handler.
        /// </summary>
        IQueryResults Query(IBrowseNode browseContext, QueryType queryType, IList<Guid> target, bool asyncQuery, System.Collections.Specialized.NotifyCollectionChangedEventHandler handler);
    }

    public interface IBrowseNode
    {
        IBrowseNode Child { get; }
        IMetaDataField Field { get; }
        IBrowseNode Parent { get; }
        string SearchString { get; set; }
        IBrowseValueCollection Values { get; }
        IList<IMetaDataField> AvailableSearchFields { get; }
        IList<IMetaDataField> SearchFields { get; }
    }
}
