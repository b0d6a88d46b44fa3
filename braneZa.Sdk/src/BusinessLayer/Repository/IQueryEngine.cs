/*
 * Query engine: lists available fields by name, makes a query definition for a repository Guid,
 * and runs it with a collection-changed handler.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IQueryEngine
    {
        IDictionary<string, IMetaDataField> AvailableFields { get; }
        IQueryDefinition NewQueryDefinition(Guid repositoryID);
        IQueryResults Query(IQueryDefinition queryDef, System.Collections.Specialized.NotifyCollectionChangedEventHandler handler);
    }
}
