/*
 * Builds browse trees over a repository's fields and runs queries against the filters those trees
 * collect. One lazily created instance holds the repository and the query engine. CreateBrowser
 * and CreateTypeBrowser both go through CreateBrowseNode, which picks a filtered or unfiltered
 * node and chains it under a root. Query accepts any node from such a tree, copies its combined
 * filters and search settings into a new query definition, and hands that to the query engine.
 * GetBaseValues supplies fixed starting values for the unfiltered nodes of some fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using BusinessLayerInterface = TorriRa.BusinessLayer;
using RepositoryInterface = TorriRa.Repository;

namespace TorriRa.SemanticEngine
{
    public class BrowsingEngine : BusinessLayerInterface.Repository.IBrowseEngine
    {
        /// <summary>
        /// The runtime runs this static constructor once, the first time instance is read, so the
        /// engine is built on the first GetInstance call.
        /// </summary>
        private class Nested
        {
            internal static BrowsingEngine instance;
            static Nested()
            {
                instance = new BrowsingEngine();
            }
        }

        private RepositoryInterface.IRepository _repo;
        private QueryEngine _queryEngine;

        /// <summary>
        /// Protected, so callers outside the class hierarchy get the shared instance through
        /// GetInstance.
        /// </summary>
        protected BrowsingEngine()
            : base()
        {
            _repo = RepositoryInterface.RepositoryFactory.GetInstance();
            _queryEngine = QueryEngine.GetInstance();
        }

        public static BrowsingEngine GetInstance()
        {
            return Nested.instance;
        }
        #region IBrowseEngine Members

        /// <summary>
        /// Filtered gives a FilteredBrowseNode, whose value list is re-queried under its parents'
        /// selections. Any other value gives an UnfilteredBrowseNode seeded with GetBaseValues for
        /// the field. The returned node is the new one, not rootNode. A null or non-BrowseNode root
        /// leaves the new node standing alone as its own root.
        /// </summary>
        public BusinessLayerInterface.Repository.IBrowseNode CreateBrowseNode(Guid repositoryID, BusinessLayerInterface.Repository.IBrowseNode rootNode, BusinessLayerInterface.Repository.IMetaDataField browseField, BusinessLayerInterface.Repository.BrowseType browseType, BusinessLayerInterface.Repository.DBBrowseValues filterValues)
        {
            BrowseNode newNode;

            if (filterValues == BusinessLayerInterface.Repository.DBBrowseValues.Filtered)
            {
                newNode = new FilteredBrowseNode(_repo, repositoryID, _queryEngine.AvailableFields as RepositoryFields, new BrowsableField(browseField as QueryField, browseType));
            }
            else
            {
                // filterValues is passed on because UnfilteredBrowseNode uses it to decide whether
                // database values are added to the base values.
                newNode = new UnfilteredBrowseNode(_repo, repositoryID, _queryEngine.AvailableFields as RepositoryFields, new BrowsableField(browseField as QueryField, browseType), GetBaseValues(browseField.Name), filterValues);
            }

            // AppendLeafNode walks to the end of the root's chain, so the new node goes below the
            // current last node, not directly under the root.
            if (rootNode as BrowseNode != null)
            {
                (rootNode as BrowseNode).AppendLeafNode(newNode);
            }

            return newNode;
        }

        /// <summary>
        /// Builds a three-level chain from the settings: root on field1, then field2, then field3.
        /// </summary>
        public BusinessLayerInterface.Repository.IBrowseNode CreateBrowser(Guid repositoryID)
        {
            // prepare the default filter appropriately.
            string field1 = TorriRa.Sdk.Properties.Settings.Default.BrowseField1;
            string field2 = TorriRa.Sdk.Properties.Settings.Default.BrowseField2;
            string field3 = TorriRa.Sdk.Properties.Settings.Default.BrowseField3;
            // Any setting other than exactly "complete" falls through to keyWord browsing.
            BusinessLayerInterface.Repository.BrowseType type1 = TorriRa.Sdk.Properties.Settings.Default.BrowseType1 == "complete" ? BusinessLayerInterface.Repository.BrowseType.completeString : BusinessLayerInterface.Repository.BrowseType.keyWord;
            BusinessLayerInterface.Repository.BrowseType type2 = TorriRa.Sdk.Properties.Settings.Default.BrowseType2 == "complete" ? BusinessLayerInterface.Repository.BrowseType.completeString : BusinessLayerInterface.Repository.BrowseType.keyWord;
            BusinessLayerInterface.Repository.BrowseType type3 = TorriRa.Sdk.Properties.Settings.Default.BrowseType3 == "complete" ? BusinessLayerInterface.Repository.BrowseType.completeString : BusinessLayerInterface.Repository.BrowseType.keyWord;

            // If even one configured field is unknown, all three fields and their types are
            // replaced together by the fixed Type, Description and Name set, so a partly valid
            // configuration is never mixed with the defaults.
            if (!this._queryEngine.AvailableFields.ContainsKey(field1) || !this._queryEngine.AvailableFields.ContainsKey(field2) || !this._queryEngine.AvailableFields.ContainsKey(field3))
            {
                field1 = "Type";
                type1 = BusinessLayerInterface.Repository.BrowseType.completeString;
                field2 = "Description";
                type2 = BusinessLayerInterface.Repository.BrowseType.keyWord;
                field3 = "Name";
                type3 = BusinessLayerInterface.Repository.BrowseType.completeString;
            }

            BusinessLayerInterface.Repository.IBrowseNode rootNode = this.CreateBrowseNode(repositoryID, null, this._queryEngine.AvailableFields[field1], type1, BusinessLayerInterface.Repository.DBBrowseValues.Filtered);
            // Both calls pass rootNode, but appending walks the chain, so the result is root, then
            // field2, then field3.
            this.CreateBrowseNode(repositoryID, rootNode, this._queryEngine.AvailableFields[field2], type2, BusinessLayerInterface.Repository.DBBrowseValues.Filtered);
            this.CreateBrowseNode(repositoryID, rootNode, this._queryEngine.AvailableFields[field3], type3, BusinessLayerInterface.Repository.DBBrowseValues.Filtered);

            return rootNode;
        }

        public BusinessLayerInterface.Repository.IBrowseNode CreateTypeBrowser(Guid repositoryID)
        {
            // A single node over "Type", which starts from the RDL type list in GetBaseValues.
            return CreateBrowseNode(repositoryID, null, this._queryEngine.AvailableFields["Type"], BusinessLayerInterface.Repository.BrowseType.completeString, BusinessLayerInterface.Repository.DBBrowseValues.Unfiltered);
        }

        public BusinessLayerInterface.Repository.IQueryResults Query(BusinessLayerInterface.Repository.IBrowseNode browseContext)
        {
            // Shorthand for a local, synchronous query with no target list and no change handler.
            return this.Query(browseContext, BusinessLayerInterface.Repository.QueryType.Local, null, false, null);
        }

        public BusinessLayerInterface.Repository.IQueryResults Query(BusinessLayerInterface.Repository.IBrowseNode browseContext, BusinessLayerInterface.Repository.QueryType queryType, IList<Guid> target, bool asyncQuery, NotifyCollectionChangedEventHandler handler)
        {
            BrowseNode context = browseContext as BrowseNode;

            // Filters and RepositoryID exist only on BrowseNode, so any other IBrowseNode
            // implementation is rejected with ArgumentException.
            if (context == null)
            {
                throw new ArgumentException();
            }

            QueryDefinition query = this._queryEngine.NewQueryDefinition(context.RepositoryID) as QueryDefinition;
            // Filters gathers the selections of this node and every node below it, so querying a
            // mid-chain node ignores the selections of its parents.
            query.Filters = context.Filters;
            query.SearchString = browseContext.SearchString;
            query.SearchFields = browseContext.SearchFields;
            query.Type = queryType;
            query.Target = target;
            query.AsyncQuery = asyncQuery;

            return this._queryEngine.Query(query, handler);
        }

        /// <summary>
        /// A fresh dictionary is built on each read and keyed by field Name, so changes to it do
        /// not reach the query engine, and two fields with the same Name would make Add throw.
        /// </summary>
        public IDictionary<string, BusinessLayerInterface.Repository.IMetaDataField> BrowsableFields
        {
            get 
            {
                Dictionary<string, BusinessLayerInterface.Repository.IMetaDataField> q = new Dictionary<string, BusinessLayerInterface.Repository.IMetaDataField>();
                foreach (BusinessLayerInterface.Repository.IMetaDataField qf in this._queryEngine.AvailableFields.Values)
                {
                    q.Add(qf.Name, qf);
                }

                return q; 
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// The name comparison is case-sensitive. "Type" gives 13 fixed RDL element type strings,
        /// "InMyLibrary" gives "0" and "1", and any other name gives an empty array, never null.
        /// </summary>
        internal static string[] GetBaseValues(string fieldName)
        {
            if (fieldName == "Type")
            {
                string[] q = { "RDL.Report", "RDL.Rectangle", "RDL.Subreport", "RDL.Textbox", "RDL.Chart", "RDL.List", "RDL.Matrix", "RDL.Table", "RDL.EmbeddedImage", "RDL.DataSource", "RDL.DataSet", "RDL.ReportParameter", "RDL.Style" };

                return q;
            }
            else if (fieldName == "InMyLibrary")
            {
                string[] q = { "0", "1" };

                return q;
            }
            else
            {
                return new string[0];
            }
        }
        #endregion
    }
}
