/*
 * Defines the browse tree: fields that say where a value sits in metadata, value collections that
 * hold selection flags, and nodes chained parent to a single child. Each node keeps a BrowseValues
 * map from distinct value to a selected flag. Changing a selection marks every node below it
 * dirty, so their next Values read re-queries. Filters gathers selections from a node down to the
 * leaf, while BrowseContextFilters gathers them from the root down to the parent.
 * FilteredBrowseNode rebuilds its values from a metadata query whenever it is dirty and keeps
 * earlier selections; UnfilteredBrowseNode loads its values once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TorriRa.BusinessLayer.Repository;
using IRepository = TorriRa.Repository.IRepository;

namespace TorriRa.SemanticEngine
{
    /// <summary>
    /// Class to allow browsing of the database on the basis of the distinct values of fields
    /// </summary>
    public class BrowseValues : Dictionary<string, bool>, IBrowseValueCollection
    {
        /// <summary>
        /// Only stored here; the nodes reset it to false after each Values read.
        /// </summary>
        bool _dirty;
        BrowseNode _node;

        /// <summary>
        /// The owning node is told about selection changes so it can invalidate the nodes below it.
        /// </summary>
        public BrowseValues(BrowseNode node)
        {
            this._node = node;
        }


        /// <summary>
        /// Flags if should be requereid.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        #region IBrowseValueCollection Members

        /// <summary>
        /// Reading an unknown value throws KeyNotFoundException, because the getter goes straight
        /// to the base dictionary.
        /// </summary>
        public bool this[string browseValue]
        {
            get
            {
                return base[browseValue];
            }
            set
            {
                // Assigning the same flag again does nothing. A changed flag, or a new key, calls
                // FlagChangedSelection, which marks only the nodes below the owner dirty: the
                // owner's own value list is not affected by what is selected in it.
                if (this.ContainsKey(browseValue))
                {
                    if (this[browseValue] != value)
                    {
                        base[browseValue] = value;
                        this._node.FlagChangedSelection();
                    }
                }
                else
                {
                    // Plain Dictionary.Add is used here, so the nodes' own fill loops, which also
                    // call Add, do not trigger this notification.
                    this.Add(browseValue, value);
                    this._node.FlagChangedSelection();
                }
            }
        }
        #endregion
    }

    public class QueryField : IMetaDataField
    {
        public enum QueryFieldType
        {
            DatabaseField = 0,
            XMLMetadataValueField = 1
        }

        private string _fieldName;
        private string _fieldDescription;
        private string _fieldPath;
        private string _valueAttribute;
        private string _displayAttribute;
        private bool _indexed;
        private QueryFieldType _fieldType;

        public QueryField (string fieldName, string fieldDescription, string fieldPath, bool indexed, QueryFieldType fieldType)
        {
            _fieldName = fieldName;
            _fieldDescription = fieldDescription;
            if (fieldType == QueryFieldType.DatabaseField)
            {
                _fieldPath = fieldPath;
            }
            else
            {
                _fieldPath = "metadata/properties/property[@name=\"" + fieldPath + "\"]/value";
                _valueAttribute = "search";
                _displayAttribute = "display";

                //METADATA FORMAT: <metadata><properties> <property name="Description"><value search="Description" display="Unable to Connect to Server" /></property> <property name="Type"><value search="RDL.Report" display="Report" /></property> </properties></metadata>
            }
            _indexed = indexed;
            _fieldType = fieldType;
        }

        /// <summary>
        /// Stores every argument unchanged; copying through this constructor keeps an already built
        /// XPath from being wrapped a second time.
        /// </summary>
        public QueryField(string fieldName, string fieldDescription, string fieldPath, string valueAttribute, string displayAttribute, bool indexed, QueryFieldType fieldType)
        {
            _fieldName = fieldName;
            _fieldDescription = fieldDescription;
            _fieldPath = fieldPath;
            _valueAttribute = valueAttribute;
            _displayAttribute = displayAttribute;
            _indexed = indexed;
            _fieldType = fieldType;
        }

        public QueryFieldType FieldType
        {
            get { return _fieldType; }
        }

        public bool Indexed
        {
            get { return _indexed; }
        }

        public string FieldPath
        {
            get { return _fieldPath; }
        }

        public string ValueAttribute
        {
            get { return _valueAttribute; }
        }

        public string DisplayAttribute
        {
            get { return _displayAttribute; }
        }

        #region IMetaDataField Members

        public string Name
        {
            get { return _fieldName; }
        }

        public string Description
        {
            get { return _fieldDescription; }
        }
        #endregion
    }

    public class BrowsableField : QueryField
    {
        private BrowseType _fieldBrowseType;

        public BrowsableField(string fieldName, string fieldDescription, string fieldPath, bool indexed, QueryFieldType fieldType, BrowseType browseType)
            :base(fieldName, fieldDescription, fieldPath, indexed, fieldType)
        {
            _fieldBrowseType = browseType;
        }

        /// <summary>
        /// Copies through the seven-argument base constructor, so an XML field's finished FieldPath
        /// is kept as it is rather than being run through the XPath wrapping again.
        /// </summary>
        public BrowsableField(QueryField field, BrowseType browseType)
            : base(field.Name, field.Description, field.FieldPath, field.ValueAttribute, field.DisplayAttribute, field.Indexed, field.FieldType)
        {
            _fieldBrowseType = browseType;
        }

        public BrowseType FieldBrowseType
        {
            get { return _fieldBrowseType; }
        }

    }


    /// <summary>
    /// Node in a Browse Tree
    /// </summary>
    public abstract class BrowseNode : IBrowseNode
    {
        #region Members
        private IRepository _repo;
        private RepositoryFields _repoFields;
        BrowsableField _field;

        /// <summary>
        /// A node has at most one child, so a browse "tree" is really a single chain from the root
        /// down to a leaf.
        /// </summary>
        private BrowseNode _child;
        private BrowseNode _parent;

        private BrowseValues _values;
        private Guid _repositoryID;

        private List<IMetaDataField> _searchFields;
        private List<IMetaDataField> _availableSearchFields;

        /// <summary>
        /// Starts true so that the first Values read fills the collection.
        /// </summary>
        private bool _dirty = true;
        /// <summary>
        /// Starts empty rather than null, because the SearchString setter calls Equals on it.
        /// </summary>
        private string _searchString = "";

        #endregion
        #region Constructors
        /// <param name="repo">Repository to be querried for Values</param>
        /// <param name="browseField">Field on which the node is browsing</param>
        public BrowseNode(IRepository repo, Guid repositoryID, RepositoryFields availableFields, BrowsableField browseField)
        {
            this._repositoryID = repositoryID;
            this._repo = repo;
            this._repoFields = availableFields;
            this._field = browseField;
        }
        #endregion

        #region Public Properites

        /// <summary>
        /// A null node gives an empty array, and a node without a first child gives a single empty
        /// string. Whole-string browsing returns the text as one value.
        /// </summary>
        internal string[] GetFieldValues(System.Xml.XmlNode node)
        {
            if (node == null)
            {
                return new string[0];
            }
            string nodeValue = "";
            if (node.FirstChild != null)
            {
                nodeValue = node.FirstChild.Value;
            }

            if (this._field.FieldBrowseType == BrowseType.completeString)
            {
                return new string[] { nodeValue };
            }
            else
            {
                // Keyword browsing splits on single spaces, so "Sales Report" gives "Sales" and
                // "Report"; two spaces in a row give an empty entry.
                return nodeValue.Split(' ');
            }

        }

        /// <summary>
        /// Provides the values to be browsed over.
        /// </summary>
        public abstract IBrowseValueCollection Values { get; }

        public bool Dirty
        {
            get { return this._dirty; }
            internal set { this._dirty = value; }
        }

        internal BrowseValues InternalValues
        {
            get { return this._values; }
            set { this._values = value; }
        }

        public BrowsableField ProtectedField
        {
            get { return this._field; }
            protected set { this._field = value; }
        }

        public Guid RepositoryID
        {
            get { return _repositoryID; }
        }

        /// <summary>
        /// Provides the FilterValues for a specific Node
        /// </summary>
        public QueryFilterValues NodeFilterValues
        {
            get
            {
                // Holds one filter value per selected key: exact matches for whole-string fields,
                // substring matches for keyword fields. Before the first Values read _values is
                // null, and the set comes back empty.
                QueryFilterValues values = new QueryFilterValues(this._field);
                IBrowseValueCollection vals = this._values;
                if (vals != null)
                {
                    foreach (string key in vals.Keys)
                    {
                        if (vals[key] == true)
                        {
                            if (this._field.FieldBrowseType == BrowseType.completeString)
                            {
                                values.Add(new QueryFilterValue(QueryFilterValue.QueryFilterType.exactMatch, key));
                            }
                            else
                            {
                                values.Add(new QueryFilterValue(QueryFilterValue.QueryFilterType.subString, key));
                            }

                        }
                    }

                }

                return values;
            }
        }

        /// <summary>
        /// Provides the Whole filterset
        /// </summary>
        public QueryFilters Filters
        {
            // Recurses to the leaf, which creates the filter set; each node then adds its own
            // entry on the way back. For root, A, B read at the root, B creates it and adds, then
            // A adds, then the root adds. Parents of the starting node are never included.
            get
            {
                QueryFilters q;
                if (this._child == null)
                {
                    q = new QueryFilters(this._repoFields);
                }
                else
                {
                    q = this._child.Filters;
                }

                q.Add(this._field.Name, this.NodeFilterValues);


                return q;
            }
        }

        /// <summary>
        /// Gathers the selections of every node above this one, but not its own, so the values a
        /// node offers reflect only the choices made higher up. A root gets an empty filter set.
        /// </summary>
        internal QueryFilters BrowseContextFilters
        {
            get
            {
                QueryFilters q;
                if (this._parent == null)
                {
                    q = new QueryFilters(this._repoFields);
                }
                else
                {
                    // Recursion reaches the root first, so each parent's entry is added after
                    // those of its own ancestors.
                    q = this._parent.BrowseContextFilters;
                    q.Add(this._parent.Field.Name, this._parent.NodeFilterValues);
                }

                return q;
            }
        }
        #endregion

        #region IBrowseNode Members

        /// <summary>
        /// Provides all the fields to be searched over
        /// </summary>
        public IList<IMetaDataField> AvailableSearchFields
        {
            // Built once from the query engine's XML metadata fields on the first read and cached
            // after that.
            get 
            {
                if (this._availableSearchFields == null)
                {
                    this._availableSearchFields = new List<IMetaDataField>();
                    QueryEngine engine = QueryEngine.GetInstance();
                    foreach (QueryField qf in engine.AvailableFields.Values)
                    {
                        if (qf.FieldType == QueryField.QueryFieldType.XMLMetadataValueField)
                        {
                            this._availableSearchFields.Add(qf);
                        }
                    }

                }

                return this._availableSearchFields; 
            }
        }

        public IBrowseNode Child
        {
            get { return this._child; }
        }

        public IMetaDataField Field
        {
            get { return this._field; }
        }

        public IBrowseNode Parent
        {
            get { return this._parent; }
            // A node that has just been attached must refetch its values, so it and everything
            // below it are marked dirty.
            protected set { 
                this._parent = (BrowseNode)value;
                this.FlagDirty();
            }
        }

        /// <summary>
        /// Defines the fields to be searched over
        /// </summary>
        public IList<IMetaDataField> SearchFields
        {
            // Created empty on first read; callers fill it in place.
            get 
            {
                if (this._searchFields == null)
                {
                    this._searchFields = new List<IMetaDataField>();
                }
                return this._searchFields; 
            }
        }

        /// <summary>
        /// Define the search to be performed on these fields. Need to ensure that the node is flagged dirty on this property change
        /// </summary>
        public string SearchString
        {
            get
            {
                return this._searchString;
            }
            // Acts only when the text changes. It marks this node and its descendants dirty, then
            // pushes the same string down to the child, which recurses, so the whole sub-chain
            // shares one search string.
            set
            {
                if (!this._searchString.Equals(value))
                {
                    this.FlagDirty();
                    this._searchString = value;
                    if (this._child != null)
                    {
                        this._child.SearchString = this._searchString;
                    }
                }
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Recurses to the last node and attaches the new node there; setting Parent marks the
        /// appended node dirty.
        /// </summary>
        internal void AppendLeafNode(BrowseNode node)
        {
            if (this._child != null)
            {
                this._child.AppendLeafNode(node);
            }
            else
            {
                this._child = node;
                this._child.Parent = this;
            }
        }

        /// <summary>
        /// Only the child chain is dirtied: a selection change narrows the nodes below but leaves
        /// this node's own value list valid.
        /// </summary>
        internal void FlagChangedSelection()
        {
            if (this._child != null)
            {
                this._child.FlagDirty();
            }
        }
        
        /// <summary>
        /// Marks this node dirty and recurses, so every descendant is dirtied as well.
        /// </summary>
        internal void FlagDirty()
        {
            this._dirty = true;

            if (this._child != null)
            {
                this._child.FlagDirty();
            }
        }
        #endregion
    }

    public class FilteredBrowseNode : BrowseNode
    {
        public FilteredBrowseNode(IRepository repo, Guid repositoryID, RepositoryFields availableFields, BrowsableField browseField)
            : base(repo, repositoryID, availableFields, browseField)
        {
        }

        /// <summary>
        /// Provides the values to be browsed over.
        /// </summary>
        public override IBrowseValueCollection Values
        {
            get 
            {
                // While dirty, the old collection is kept aside and replaced with an empty one.
                // That empty collection is then filled by a metadata query on this field, using
                // the parents' selections and the current search string.
                if (this.Dirty)
                {
                    BrowseValues values = this.InternalValues;
                    this.InternalValues = new BrowseValues(this);


                    QueryEngine engine = QueryEngine.GetInstance();
                    QueryDefinition query = engine.NewQueryDefinition(this.RepositoryID, true) as QueryDefinition;
                    query.Fields.Add(this.ProtectedField.Name);
                    query.Filters = this.BrowseContextFilters;
                    query.SearchString = this.SearchString;

                    using (XmlReader resultsReader = engine.MetaQuery(query))
                    {
                        XmlDocument doc = new XmlDocument();
                        // A null reader yields an empty value list. Otherwise each top-level node
                        // is read in turn until end of input.
                        while (resultsReader != null && !resultsReader.EOF)
                        {
                            System.Xml.XmlNode actionsNode = doc.ReadNode(resultsReader);
                            String[] fieldValues = this.GetFieldValues(actionsNode);
                            foreach (string key in fieldValues)
                            {
                                if (!this.InternalValues.ContainsKey(key))
                                {
                                    // A selection survives only if its value still comes back. If
                                    // "RDL.Chart" was selected and is returned again, it stays
                                    // selected; values no longer returned are dropped along with
                                    // their flags.
                                    bool value = (values !=null && values.ContainsKey(key) && values[key] == true);
                                    this.InternalValues.Add(key, value);
                                }
                            }
                        }
                    }
                }
                // Cleared whether or not a refill ran, so the next read reuses the collection
                // until something dirties the node again.
                this.Dirty = false;
                this.InternalValues.Dirty = false;
                return this.InternalValues;
            }
        }
    }

    public class UnfilteredBrowseNode : BrowseNode
    {
        /// <summary>
        /// Once set, the values are never reloaded, even after FlagDirty; selections persist for
        /// the node's lifetime.
        /// </summary>
        private bool _retrievedValues;
        private DBBrowseValues _filterValues;
        string[] _baseValues;

        /// <summary>
        /// This constructor sets no base values, so only database values, if any, are listed.
        /// </summary>
        public UnfilteredBrowseNode(IRepository repo, Guid repositoryID, RepositoryFields availableFields, BrowsableField browseField, DBBrowseValues filterValues)
            : base(repo, repositoryID, availableFields, browseField)
        {
            this._filterValues = filterValues;
        }

        internal UnfilteredBrowseNode(IRepository repo, Guid repositoryID, RepositoryFields availableFields, BrowsableField browseField, string[] baseValues, DBBrowseValues filterValues)
            : base(repo, repositoryID, availableFields, browseField)
        {
            this._baseValues = baseValues;
            this._filterValues = filterValues;
        }

        /// <summary>
        /// Provides the values to be browsed over.
        /// </summary>
        public override IBrowseValueCollection Values
        {
            get
            {
                if (this._retrievedValues == false)
                {
                    this._retrievedValues = true;

                    // Every value starts unselected, and base values are added before database
                    // values.
                    this.InternalValues = new BrowseValues(this);

                    // if base values have been specified, put them in.
                    if (this._baseValues != null)
                    {
                        foreach (string currValue in this._baseValues)
                        {
                            if (!this.InternalValues.ContainsKey(currValue))
                            {
                                this.InternalValues.Add(currValue, false);
                            }
                        }
                    }

                    // if values should be retrieved from the database, do that too.
                    if (this._filterValues != default(DBBrowseValues))
                    {
                        // Runs only when filterValues is not the enum's default. The query carries
                        // no filters or search string, so it lists values from the whole
                        // repository.
                        QueryEngine engine = QueryEngine.GetInstance();
                        QueryDefinition query = engine.NewQueryDefinition(this.RepositoryID, true) as QueryDefinition;
                        query.Fields.Add(this.ProtectedField.Name);

                        using (XmlReader resultsReader = engine.MetaQuery(query))
                        {
                            XmlDocument doc = new XmlDocument();
                            while (resultsReader != null && !resultsReader.EOF)
                            {
                                System.Xml.XmlNode actionsNode = doc.ReadNode(resultsReader);
                                String[] fieldValues = this.GetFieldValues(actionsNode);
                                foreach (string key in fieldValues)
                                {
                                    if (!this.InternalValues.ContainsKey(key))
                                    {
                                        this.InternalValues.Add(key, false);
                                    }
                                }

                            }
                        }
                    }
                }

                // Dirty is reset even though this node never re-queries, so flags set by parents
                // have no effect on its values.
                this.Dirty = false;
                this.InternalValues.Dirty = false;
                return this.InternalValues;
            }
        }
    }
}
