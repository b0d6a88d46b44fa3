using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;
using TorriRa.P2P;
using TorriRa.Repository;
using TorriRa.BusinessLayer.Repository;
using TorriRa.RDL;

namespace TorriRa.SemanticEngine
{
  /// <summary>
  /// Singleton built over the repository from RepositoryFactory. The field list is fixed when the
  /// instance is created.
  /// </summary>
  internal class QueryEngine : IQueryEngine
  {
    private IRepository _repository;
    private RepositoryFields _availableFields;

    protected QueryEngine(IRepository repo)
    {
      _repository = repo;
      _availableFields = new RepositoryFields();
      // These fixed fields are added before the dynamic ones, so a metadata property of the same
      // name cannot replace them.
      _availableFields.Add("Guid", new QueryField("Guid", "Element ID", "Guid", true, QueryField.QueryFieldType.DatabaseField));
      _availableFields.Add("Dependency", new QueryField("Dependency", "Element Dependency", "metadata/dependencies/dependency", "objectid", "objectid", true, QueryField.QueryFieldType.XMLMetadataValueField));
      _availableFields.Add("SemanticId", new QueryField("SemanticId", "Element Semantic Identifier", "metadata/semantic", "semanticid", "semanticid", true, QueryField.QueryFieldType.XMLMetadataValueField));
      _availableFields.Add("Owner", new QueryField("Owner", "Element Owner", "Owner", true, QueryField.QueryFieldType.DatabaseField));
      _availableFields.Add("InMyLibrary", new QueryField("InMyLibrary", "In Library Flag", "InMyLibrary", true, QueryField.QueryFieldType.DatabaseField));
      
      // Dynamic properties are loaded before the defaults below, so a stored property named Type,
      // Name, Description or Category wins over the default.
      this.FillDynamicMetaDataFields();

      if (!_availableFields.ContainsKey("Type"))
      {
        _availableFields.Add("Type", new QueryField("Type", "Element Type", "Type", true, QueryField.QueryFieldType.DatabaseField));
      }
      if (!_availableFields.ContainsKey("Name"))
      {
        _availableFields.Add("Name", new QueryField("Name", "Element Name", "Name", true, QueryField.QueryFieldType.DatabaseField));
      }
      if (!_availableFields.ContainsKey("Description"))
      {
        _availableFields.Add("Description", new QueryField("Description", "Element Description", "Description", true, QueryField.QueryFieldType.DatabaseField));
      }
      if (!_availableFields.ContainsKey("Category"))
      {
        _availableFields.Add("Category", new QueryField("Category", "Element Category", "Category", true, QueryField.QueryFieldType.XMLMetadataValueField));
      }
    }

    /// <summary>
    /// The nested class's static constructor runs on first use, so the repository is queried lazily
    /// and only once.
    /// </summary>
    public static QueryEngine GetInstance()
    {
      return Nested.instance;
    }

    #region IQueryEngine Members

    public IDictionary<String, IMetaDataField> AvailableFields
    {
      get { return _availableFields; }
    }

    public IQueryResults Query(IQueryDefinition queryDef, NotifyCollectionChangedEventHandler handler)
    {
      QueryDefinition def = (queryDef as QueryDefinition);
      // queryDef must be a QueryDefinition; any other implementation becomes null here and throws.
      IQuery query = _repository.Query(def.QueryString);
      def.FillParameterCollection(query.ParameterCollection);

      int totalSearchCount = 0;

      // A targeted query with no targets, or only this repository, is downgraded to a local one.
      // The change is written back into the caller's definition.
      if (def.Type == QueryType.Target &&
        (def.Target.Count == 0 || (def.Target.Count == 1 && def.Target[0] == _repository.RepositoryId)))
      {
        // we want to run a query but we have no targets so we should do a local query
        def.Type = QueryType.Local;
      }

      switch (def.Type)
      {
        case QueryType.Local:
          // no need to run this remotely, just run it locally
          query.SetLocalQuery();
          totalSearchCount = 1;  // query local, only 1 machine
          break;
        case QueryType.Target:
          // run on the other machines
          query.SetTargetedQuery(def.Target);
          // Each target counts as one search to wait for, e.g. 3 targets gives 3.
          totalSearchCount = queryDef.Target.Count; // query targets where the count is the amount of targets
          break;
        case QueryType.Federated:
          query.SetFederatedQuery();
          // The count is taken from the online peers at this moment; peers that join or leave
          // later are not counted.
          totalSearchCount = Peer.GetInstance().OnlinePeers.ContactInfoList.Length;   // get the total number of online peers
          break;
      }


      QueryResults results = new QueryResults(query, def.AsyncQuery, totalSearchCount, handler);

      lock (results)
      {
        return results;
      }
    }

    public XmlReader MetaQuery(IQueryDefinition queryDef)
    {
      QueryDefinition def = (queryDef as QueryDefinition);
      IMetaQuery query = _repository.MetaQuery(def.QueryString);
      def.FillParameterCollection(query.ParameterCollection);

      // Meta queries always go to the repository in RepositoryID and ignore Type and Target.
      query.SetTargetedQuery(def.RepositoryID);


      return query.Execute();
    }

    /// <summary>
    /// Create a new <see cref="IQueryDefinition"/> targeted at the repository with the
    /// id given in <paramref name="repositoryID"/>.
    /// </summary>
    /// <param name="repositoryID">
    /// The id of the target repository.
    /// </param>
    public IQueryDefinition NewQueryDefinition(Guid repositoryID)
    {
      return NewQueryDefinition(repositoryID, false);
    }

    /// <summary>
    /// Create a new <see cref="IQueryDefinition"/> targeted at the repository with the
    /// id given in <paramref name="repositoryID"/>.
    /// </summary>
    /// <param name="repositoryID">
    /// The id of the target repository.
    /// </param>
    /// <param name="isMetaQuery">
    /// Whether the definition is used for a meta query.
    /// </param>
    public IQueryDefinition NewQueryDefinition(Guid repositoryID, Boolean isMetaQuery)
    {
      return new QueryDefinition(repositoryID, this.AvailableFields as RepositoryFields, isMetaQuery);
    }

    #endregion

    /// <summary>
    /// Adds one metadata field per distinct property name stored in any object, with the property's
    /// description as the display text.
    /// </summary>
    private void FillDynamicMetaDataFields()
    {
      String queryString = "SELECT " +
        "distinct Properties.Property.value('@name', 'varchar(255)') as Name, " +
        "Properties.Property.value('@description', 'varchar(255)') as Description " +
        "FROM Objects CROSS APPLY Metadata.nodes('metadata/properties/property') as Properties(Property) FOR XML AUTO";

      using (XmlReader reader = this._repository.MetaQuery(queryString).Execute())
      {
        XmlDocument doc = new XmlDocument();
        while (reader != null && !reader.EOF)
        {
          XmlNode metaDataFieldNode = doc.ReadNode(reader);
          // Name is read by position 0, in the order of the SELECT list; Description is read by name
          // and may be absent. A name already present is skipped, so the first description seen wins.
          if (metaDataFieldNode != null && !this._availableFields.ContainsKey(metaDataFieldNode.Attributes[0].Value))
          {
            this._availableFields.Add(metaDataFieldNode.Attributes[0].Value, new QueryField(
              metaDataFieldNode.Attributes[0].Value,
              metaDataFieldNode.Attributes["Description"] != null ? metaDataFieldNode.Attributes["Description"].Value : metaDataFieldNode.Attributes[0].Value,
              metaDataFieldNode.Attributes[0].Value,
              true,
              QueryField.QueryFieldType.XMLMetadataValueField));
          }
        }
      }
    }

    #region Nested type: Nested

    private class Nested
    {
      internal static QueryEngine instance;

      static Nested()
      {
        instance = new QueryEngine(RepositoryFactory.GetInstance());
      }
    }

    #endregion
  }
}
