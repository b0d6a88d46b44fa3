/*
 * Represents a report, report item or other report part as a semantic element that can be
 * published, saved, thumbnailed and added to or removed from the local library. The abstract base
 * holds the shared state (repository object, report object, lazily built metadata wrapper, cached
 * semantic id and a reuse flag). It implements saving and library handling on top of whatever
 * RepositoryObject a subclass supplies. RepoSemanticElement wraps a given repository object.
 * RdlSemanticElement derives one from an in-memory report object by matching an existing object by
 * Guid or semantic id, or by creating a new one. ObjectIdSemanticElement resolves one by Guid,
 * locally first and then through a blocking federated query.
 */
using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer;
using Repo = TorriRa.Repository;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.P2P;
using Rdl = TorriRa.RDL;

namespace TorriRa.SemanticEngine
{
    /// <summary>
    /// Subclasses supply Name and may override how RepositoryObject and MetaData are obtained.
    /// Every other member works through those two properties, so reading them here can trigger a
    /// subclass's lookup or creation of the repository object.
    /// </summary>
    abstract internal class SemanticElement : ISemanticElement
    {
        /// <summary>
        /// Set at construction by RepoSemanticElement and by one ObjectIdSemanticElement
        /// constructor, or filled lazily by the RepositoryObject getters of RdlSemanticElement and
        /// ObjectIdSemanticElement.
        /// </summary>
        protected IRepositoryObject _repositoryObject;
        /// <summary>
        /// Only RdlSemanticElement sets this; the other subclasses leave it null.
        /// </summary>
        protected IPersistible _rdlObject;
        /// <summary>
        /// Created on the first MetaData read, from the repository object in the base class or from
        /// the report object in RdlSemanticElement.
        /// </summary>
        protected MetaDataWrapper _metaData;
        protected String _semanticId;
        /// <summary>
        /// Marks that an id lookup has run, so a null _semanticId afterwards means no id exists
        /// rather than not yet computed.
        /// </summary>
        protected bool _semanticIdCreated;
        /// <summary>
        /// Set by RdlSemanticElement when its repository lookup settles on an existing object; Save
        /// then writes nothing.
        /// </summary>
        protected bool _reusedObject;

        #region ISemanticElement Members

        /// <summary>
        /// Reports are saved through ReportDocument with the sharing save type, and that document
        /// receives this element. Any other type is published directly via Save(true). Reading
        /// RepositoryObject here can itself build or look up the repository object in a subclass.
        /// </summary>
        public void Publish()
        {
            if (this.RepositoryObject.Type == "RDL.Report")
            {
                ReportDocument doc = new ReportDocument(this);
                doc.Save(SaveType.SaveForSharing);
            }
            else
                this.Save(true);
        }

        public abstract string Name { get; }

        public virtual IRepositoryObject RepositoryObject
        {
            get
            {
                return _repositoryObject;
            }
        }


        public virtual IPersistible RdlObject
        {
            get { return _rdlObject; }
        }

        /// <summary>
        /// Built once and cached from whatever RepositoryObject returns at that moment; the wrapper
        /// is not rebuilt later even if the repository object changes.
        /// </summary>
        public virtual IMetaDataWrapper MetaData
        {
            get 
            {
                if (_metaData == null)
                {
                    _metaData = new MetaDataWrapper(this.RepositoryObject);
                }
                return _metaData;
            }
        }

        /// <summary>
        /// The id is generated on the first read only. In the base class the flag is set only when
        /// a repository object exists, so with no repository object the lookup is retried on every
        /// read. Once the flag is set, a null id is returned as is.
        /// </summary>
        public string SemanticId
        {
            get
            {
                if (! _semanticIdCreated )
                {
                    GenerateNewSemanticId();
                }

                return _semanticId;
            }
        }

        /// <summary>
        /// Returns a new PNG-encoded MemoryStream on every read, rewound to position 0 so the
        /// caller can read it from the start. The icon is chosen by the metadata's Type display
        /// value; an empty or unlisted type gets the unknown icon.
        /// </summary>
        public virtual System.IO.Stream Thumbnail
        {
            get
            {
                System.IO.Stream ms = new System.IO.MemoryStream();
                System.Drawing.Image img;
                string type = string.Empty;
                if ( MetaData != null  && 
                    MetaData.Properties != null  )
                {
                    type = MetaData.Properties.Type.Value.DisplayValue;
                }
                switch (type)
                {
                    case "RDL.Report": 
                        img = global::TorriRa.Sdk.Properties.Resources.report;
                        break;
                    case "RDL.Chart": 
                        // The as-cast yields null when the semantic properties aren't chart
                        // metadata, and GetChartImage then returns the generic chart icon.
                        img = GetChartImage(MetaData.SemanticProperties as ChartMetadata);
                        break;
                    case "RDL.Table": 
                        img = global::TorriRa.Sdk.Properties.Resources.table;
                        break;
                    case "RDL.Matrix": 
                        img = global::TorriRa.Sdk.Properties.Resources.matrix;
                        break;
                    case "RDL.List": 
                        img = global::TorriRa.Sdk.Properties.Resources.list;
                        break;
                    case "RDL.DataSource": 
                        // Same null fallback: a cast that isn't data source metadata gives the
                        // generic data source icon.
                        img = GetDataSourceImage(MetaData.SemanticProperties as DataSourceMetadata);
                        break;
                    case "RDL.DataSet": 
                        img = global::TorriRa.Sdk.Properties.Resources.dataset;
                        break;
                    case "RDL.EmbeddedImage": 
                        img = global::TorriRa.Sdk.Properties.Resources.image;
                        break;
                    case "RDL.ReportParameter": 
                        img = global::TorriRa.Sdk.Properties.Resources.parameter;
                        break;
                    case "RDL.Textbox": 
                        img = global::TorriRa.Sdk.Properties.Resources.textbox;
                        break;
                    case "RDL.Rectangle": 
                        img = global::TorriRa.Sdk.Properties.Resources.rectangle;
                        break;
                    default:
                        img = global::TorriRa.Sdk.Properties.Resources.unknown;
                        break;
                }

                // Writing leaves the stream positioned after the image data, hence the reset
                // below.
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                return ms;
            }
        }

        /// <summary>
        /// Chooses by ChartType, then by SubType. In each inner switch the default label sits with
        /// the plain case, so an unknown or null subtype gets the plain icon. For example, Line
        /// with SubType Smooth or anything else gives LinePlain, and Stock with an unknown subtype
        /// gives StockHighLowClose. Bubble ignores SubType. Null metadata or an unknown or null
        /// chart type gives the generic chart icon.
        /// </summary>
        internal System.Drawing.Image GetChartImage(ChartMetadata md)
        {
            if (md == null)
            {
                return global::TorriRa.Sdk.Properties.Resources.chart;
            }
            switch (md.ChartType)
            {
                case "Line":
                    switch (md.SubType)
                    {
                        default:
                        case "Plain":
                        case "Smooth":
                            return global::TorriRa.Sdk.Properties.Resources.LinePlain;
                    }
                case "Scatter":
                    switch (md.SubType)
                    {
                        default:
                        case "Plain":
                            return global::TorriRa.Sdk.Properties.Resources.ScatterPlain;
                        case "Line":
                            return global::TorriRa.Sdk.Properties.Resources.ScatterLine;
                        case "SmoothLine":
                            return global::TorriRa.Sdk.Properties.Resources.ScatterSmoothLine;
                    }
                case "Bubble":
                    return global::TorriRa.Sdk.Properties.Resources.BubblePlain;
                case "Pie":
                    switch (md.SubType)
                    {
                        default:
                        case "Plain":
                            return global::TorriRa.Sdk.Properties.Resources.PiePlain;
                        case "Exploded":
                            return global::TorriRa.Sdk.Properties.Resources.PieExploded;
                    }
                case "Doughnut":
                    switch (md.SubType)
                    {
                        default:
                        case "Plain":
                            return global::TorriRa.Sdk.Properties.Resources.DoughnutPlain;
                        case "Exploded":
                            return global::TorriRa.Sdk.Properties.Resources.DoughnutExploded;
                    }
                case "Area":
                    switch (md.SubType)
                    {
                        default:
                        case "Plain":
                            return global::TorriRa.Sdk.Properties.Resources.AreaPlain;
                        case "Stacked":
                            return global::TorriRa.Sdk.Properties.Resources.AreaStacked;
                        case "PercentStacked":
                            return global::TorriRa.Sdk.Properties.Resources.AreaPercentStacked;
                    }
                case "Bar":
                    switch (md.SubType)
                    {
                        default:
                        case "Plain":
                            return global::TorriRa.Sdk.Properties.Resources.BarPlain;
                        case "Stacked":
                            return global::TorriRa.Sdk.Properties.Resources.BarStacked;
                        case "PercentStacked":
                            return global::TorriRa.Sdk.Properties.Resources.BarPercentStacked;
                    }
                case "Column":
                    switch (md.SubType)
                    {
                        default:
                        case "Plain":
                            return global::TorriRa.Sdk.Properties.Resources.ColumnPlain;
                        case "Stacked":
                            return global::TorriRa.Sdk.Properties.Resources.ColumnStacked;
                        case "PercentStacked":
                            return global::TorriRa.Sdk.Properties.Resources.ColumnPercentStacked;
                    }
                case "Stock":
                    switch (md.SubType)
                    {
                        default:
                        case "HighLowClose":
                            return global::TorriRa.Sdk.Properties.Resources.StockHighLowClose;
                        case "OpenHighLowClose":
                            return global::TorriRa.Sdk.Properties.Resources.StockOpenHighLowClose;
                        case "Candlestick":
                            return global::TorriRa.Sdk.Properties.Resources.StockCandlestick;
                    }
                default:
                    return global::TorriRa.Sdk.Properties.Resources.chart;
            }
        }

        /// <summary>
        /// SQL and OLEDB each have their own icon. OLEDB_MD, any other provider value and null
        /// metadata all share the generic data source icon.
        /// </summary>
        internal System.Drawing.Image GetDataSourceImage(DataSourceMetadata md)
        {
            if (md == null)
            {
                return global::TorriRa.Sdk.Properties.Resources.datasource;
            }
            switch (md.DataProvider)
            {
                case DataProviderType.SQL: return global::TorriRa.Sdk.Properties.Resources.DataSourceSQL;
                case DataProviderType.OLEDB: return global::TorriRa.Sdk.Properties.Resources.DataSourceOLEDB;
                default:
                case DataProviderType.OLEDB_MD: return global::TorriRa.Sdk.Properties.Resources.datasource;
            }

        }


        /// <summary>
        /// Reads RepositoryObject before checking _reusedObject because, in RdlSemanticElement,
        /// that read is what builds the repository object and may set the flag. Checking first
        /// would miss a reuse decided during this call. Otherwise the metadata XML and description
        /// are copied onto the repository object, which is then published or saved according to
        /// publish.
        /// </summary>
        internal void Save(bool publish)
        {
            IRepositoryObject repoObj = this.RepositoryObject;
            if (_reusedObject)
            {
                return;
            }
            repoObj.Metadata = this.MetaData.Xml;
            repoObj.Description = this.MetaData.Properties.Description.Value.DisplayValue;
            if (publish)
            {
                repoObj.Publish();
            }
            else
            {
                repoObj.Save();
            }
        }

        /// <summary>
        /// Reads the id from the semanticid attribute of the semantic child of the metadata root
        /// element. A missing semantic node sets the id to null, but a semantic node without the
        /// attribute leaves any earlier value in place. With no repository object nothing is set
        /// and the created flag stays false. Metadata that isn't well-formed XML makes LoadXml
        /// throw.
        /// </summary>
        protected virtual void GenerateNewSemanticId()
        {
            System.Xml.XmlDocument metaDataXml = new System.Xml.XmlDocument();
            if (this.RepositoryObject != null)
            {
                metaDataXml.LoadXml(this.RepositoryObject.Metadata);
                System.Xml.XmlNode node = metaDataXml.DocumentElement.SelectSingleNode("semantic");
                if (node != null)
                {
                    System.Xml.XmlAttribute idAttr = node.Attributes["semanticid"];
                    if (idAttr != null)
                    {
                        _semanticId = idAttr.Value;
                    }
                }
                else
                {
                    _semanticId = null;
                }
                _semanticIdCreated = true;
            }
        }

        /// <summary>
        /// Only remote objects are copied into the local repository, and only after the whole
        /// dependency tree has been checked, so a missing dependency stops the call before anything
        /// is saved. Local objects are just flagged. Any other exception is wrapped under the same
        /// missing-dependencies resource id, and the library flag is set only when no exception
        /// escaped.
        /// </summary>
        public void SaveToMyLibrary()
        {
            try
            {
                if (this.RepositoryObject.FromRemoteRepository)
                {
                    if (!AllDependenciesPresent(this))
                    {
                        throw new SemanticException("SemanticEngine.Error.MissingDependencies");
                    }
                    RecursiveSaveWithDependencies(this);
                }
            }
            catch ( Exception ex)
            {
                if (ex is SemanticException) throw;
                throw new SemanticException(ex, "SemanticEngine.Error.MissingDependencies");
            }
            this.SetMyLibraryFlag(true);
        }

        /// <summary>
        /// Works depth-first: remote dependencies are saved before the element that uses them. A
        /// dependency that is already local is skipped together with everything below it.
        /// </summary>
        protected static void RecursiveSaveWithDependencies(ISemanticElement element)
        {
            foreach (Dependency dep in element.MetaData.Dependencies)
            {
                if (dep.OriginalElement.RepositoryObject.FromRemoteRepository)
                {
                    RecursiveSaveWithDependencies(dep.OriginalElement);
                }
            }
            // save it last in case one of the deps is an embedded report
            element.RepositoryObject.SaveRemoteObject();
        }

        /// <summary>
        /// Returns false as soon as this element or any transitive dependency has no repository
        /// object. When a dependency is an ObjectIdSemanticElement, reading RepositoryObject may
        /// run the local query and then the blocking federated query.
        /// </summary>
        protected static bool AllDependenciesPresent(ISemanticElement element)
        {
            if (element.RepositoryObject == null)
            {
                return false;
            }
            foreach(Dependency dep in element.MetaData.Dependencies)
            {
                if( !AllDependenciesPresent(dep.OriginalElement))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Clears the flag on this object and on every stored object sharing its Original, the same
        /// way adding to the library sets it.
        /// </summary>
        public void RemoveFromMyLibrary()
        {
            this.SetMyLibraryFlag(false);
        }

        /// <summary>
        /// Sets the flag on this object, then finds every stored object with the same Original
        /// whose flag still has the opposite value, and updates and saves each one. For example,
        /// inMyLibrary = true gives Convert.ToByte(false) = 0, so the query selects objects with
        /// InMyLibrary = 0 and sets them to true.
        /// </summary>
        private void SetMyLibraryFlag(bool inMyLibrary)
        {
            this.RepositoryObject.InMyLibrary = inMyLibrary;

            string query = string.Format("select Guid from Objects where Original = '{0}' AND InMyLibrary = {1}", this.RepositoryObject.Original.ToString(), Convert.ToByte(! inMyLibrary));
            IRepositoryObjectCollection objs = Repo.RepositoryFactory.GetInstance().Query(query).Execute();
            foreach (IRepositoryObject obj in objs)
            {
                obj.InMyLibrary = inMyLibrary;
                obj.Save();
            }
        }

        #endregion
    }

    /// <summary>
    /// Wraps an already loaded repository object; metadata and semantic id come from the base class
    /// and are read from that object.
    /// </summary>
    internal class RepoSemanticElement : SemanticElement
    {
        internal RepoSemanticElement(IRepositoryObject obj)
        {
            _repositoryObject = obj;
        }

        public override string Name
        {
            get { return _repositoryObject.Name; }
        }

    }

    /// <summary>
    /// Wraps an in-memory report or report link. The semantic id is computed eagerly in the
    /// constructor from a hash of the object. The repository object is found or created only on the
    /// first RepositoryObject read.
    /// </summary>
    internal class RdlSemanticElement : SemanticElement
    {
        /// <summary>
        /// Used when deciding whether an existing matching object may be reused: reuse needs that
        /// object to be published, or this save to be something other than SaveForSharing.
        /// </summary>
        SaveType _saveType;

        internal RdlSemanticElement(IPersistible obj, SaveType saveType)
        {
            _rdlObject = obj;
            _saveType = saveType;
            // Must follow the field assignments, because hashing reads _rdlObject and the result
            // is written into MetaData, which is built from _rdlObject.
            GenerateNewSemanticId();
        }

        /// <summary>
        /// Built from the report object instead of the repository object, so it exists before any
        /// repository object does; the constructor writes the semantic id into it.
        /// </summary>
        public override IMetaDataWrapper MetaData
        {
            get
            {
                if (_metaData == null)
                {
                    _metaData = new MetaDataWrapper(_rdlObject);
                }
                return _metaData;
            }
        }

        public override string Name
        {
            get { return _rdlObject.Name; }
        }

        /// <summary>
        /// Resolved once and cached. A Guid already on the report object is tried first; otherwise
        /// a semantic duplicate is looked for; failing both, a new object is created. In every path
        /// the report object's name and serialized XML are then written onto the chosen object in
        /// memory, and the report object takes that object's Guid.
        /// </summary>
        public override IRepositoryObject RepositoryObject
        {
            get
            {
                if (_repositoryObject == null)
                {
                    Repo.IRepository repo = Repo.RepositoryFactory.GetInstance();
                    IRepositoryObject repoObject = null;

                    // SEMANTIC STEP 1: ALLIGLE EXISTING VERSIONS WITH THE XDA'S ID (KEEP THE REPOSITORY PURE)
                    if (_rdlObject.ObjectId != Guid.Empty)
                    {
                        // Only an exact single match counts; zero or several rows fall through to
                        // the semantic-duplicate search.
                        IRepositoryObjectCollection coll = repo.Query("SELECT * FROM OBJECTS WHERE Guid = '" + _rdlObject.ObjectId.ToString() + "'").Execute();
                        if (coll.Count == 1)
                        {
                            repoObject = coll[0];
                            // Wrapping the found object reads its stored semantic id from its own
                            // metadata, for comparison with the freshly hashed id of this object.
                            ObjectIdSemanticElement repoSemElem = new ObjectIdSemanticElement(repoObject);
                            string thisSemId = this.SemanticId;
                            string repoSemId = repoSemElem.MetaData.SemanticProperties.SemanticId;

                            // SEMANTIC STEP 3: REUSE PRELIMINARIES: GETTING READY TO MARK A FEW NEW XDA VERSIONS
                            // if it's not the top level and it's in the repository already, it's already been checked (see below)
                            // if it is the top level, CHECK TO SEE IF IT's EXIsTS FIRST; if it doesn't exist then...
                            // now also check if saved against, we shouldn't overwrite a published report
                            if (repoObject.State == RepositoryObjectState.Published || !(_rdlObject is TorriRa.RDL.Report))
                            {
                                // we have a repoObject, but it's not the same XDA any more - either because we're saving
                                // as some different type (Named) or over (Version) - in that case, this is the base
                                // for a *new* version, so copy it and set to version
                                if (!string.IsNullOrEmpty(thisSemId) && thisSemId.Equals(repoSemId))
                                {
                                    // could reuse it, if (1) sharing and semantically, it's a match and (2) state is different from neither saving nor named
                                    if (repoObject.State == RepositoryObjectState.Published ||
                                        _saveType != SaveType.SaveForSharing)
                                    {
                                        // Reached only when the stored object is published or this
                                        // isn't a full Report, the two ids are equal and
                                        // non-empty, and the stored object is published or the
                                        // save isn't for sharing. An unpublished Report found by
                                        // Guid skips this whole block and is overwritten in place.
                                        _reusedObject = true;
                                    }
                                }
                                if (_reusedObject == false)
                                { // not a match, so copying to be a new version with changes
                                    // Any other case inside that block gets a new-version copy.
                                    // Examples are an unpublished data set saved for sharing with
                                    // an unchanged semantic id, or a published item whose id
                                    // differs.
                                    repoObject = repoObject.Copy(CopyOptions.NewVersion);
                                }
                            }
                        }
                    }

                    IRepositoryObject semanticDup = null;
                    if (repoObject == null)
                    {
                        // SEMANTIC STEP 2: REUSE PRELIMINARIES: TRY TO FIND A SEMANTIC DUPLICATE
                        semanticDup = FindAndReuseSemanticDuplicate();

                        if (semanticDup != null)
                        {
                            // The duplicate is adopted as is, and Save will skip writing it.
                            repoObject = semanticDup;
                            // SEMANTIC STEP 3: REUSE PRELIMINARIES: GETTING READY TO ASK IF A SEMANTIC DUPLICATE
                            // WAS FOUND FOR THE TOP-LEVEL OBJECT
                            // this isn't in the repo, but we've found something semantically identical;
                            // move onto it
                            _reusedObject = true;
                        }
                        else
                        {
                            repoObject = repo.CreateNewRepositoryObjects().AddNew();
                        }
                        // Type becomes RDL followed by a dot and the object's tag, the same form
                        // that Publish, Thumbnail and SemanticTools compare against. This also
                        // overwrites the Type of an adopted duplicate.
                        repoObject.Type = "RDL." + _rdlObject.GetTag();
                    }

                    // Writing the Guid back lets a later element built from the same report object
                    // find this repository object in the Guid step.
                    _rdlObject.ObjectId = repoObject.Guid;
                    repoObject.Name = _rdlObject.DisplayName;
                    System.IO.StringWriter stringWriter =
                        new System.IO.StringWriter();
                    System.Xml.XmlTextWriter xmlWriter =
                        new System.Xml.XmlTextWriter(stringWriter);

                    // Anything that isn't a Report is handled as a ReportLink; the cast below is
                    // unconditional.
                    if (_rdlObject is Rdl.Report)
                    {
                        ((Rdl.Report)_rdlObject).WriteRdl(xmlWriter);
                    }
                    else
                    {
                        ((Rdl.ReportLink)_rdlObject).WriteRdl(xmlWriter);
                    }

                    stringWriter.Flush();
                    repoObject.XmlData = stringWriter.ToString();

                    // Cached here, so later reads return this object without repeating any query.
                    _repositoryObject = repoObject;
                }
                return _repositoryObject;
            }
        }


        /// <summary>
        /// Runs a synchronous local query through the SDK query engine for objects whose SemanticId
        /// exactly matches this one. It returns the latest version of the first result that
        /// qualifies. Returns null when there is no semantic id or no result qualifies.
        /// </summary>
        private IRepositoryObject FindAndReuseSemanticDuplicate()
        {
            // SEMANTIC STEP 2A: REUSE PRELIMINARIES: IDENTIFY POTENTIAL SEMANTIC DUPLICATES
            if (this.SemanticId != null)
            {
                IQueryEngine qe = SDK.GetQueryEngine();
                IQueryDefinition def = qe.NewQueryDefinition(Peer.GetInstance().Identifier);
                def.AsyncQuery = false;
                def.Type = QueryType.Local;
                def.Filters["SemanticId"].Add(new QueryFilterValue(QueryFilterValue.QueryFilterType.exactMatch, this.SemanticId));

                IQueryResults res = qe.Query(def, null);

                foreach (IQueryResult qr in res)
                {
                    // SEMANTIC STEP 3: REUSE PRELIMINARIES: SUPPORT FOR "REUSABLE OBJECTS"
                    // we already know that none of the objects in the repository match directly by ID,
                    // and we know that when we add an object we get its dependencies first (so we aren't mid-stream
                    // or overwriting a dependency, etc.)
                    // just ask if the objects are reusable; if so great, reuse it
                    // however, if we're SAVING AS a report and this happens to be an existing non-published report
                    // then it's a match but *DO NOT REUSE IT* since we're saving as whatever the user entered
                    IRepositoryObject psElement = qr.LatestObject.RepositoryObject;
                    // With SaveForSharing only published matches qualify; any other save type
                    // takes the first result regardless of state.
                    if (psElement.State == RepositoryObjectState.Published ||
                        _saveType != SaveType.SaveForSharing)
                    {
                        return psElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Hashes the report object and stores the hash as BitConverter text, two hex digits per
        /// byte joined by hyphens; for example, bytes 0x1F and 0xA0 become 1F-A0. The id is also
        /// written into the metadata, so it is persisted with the metadata XML on save. A null hash
        /// gives a null id and leaves the metadata untouched. Either way the id counts as created.
        /// </summary>
        protected override void GenerateNewSemanticId()
        {
            byte[] hash = SemanticIdFactory.CreateHash(this._rdlObject);

            if (hash != null)
            {
                _semanticId = BitConverter.ToString(hash);
                this.MetaData.SemanticProperties.SemanticId = this._semanticId;
            }
            else
            {
                _semanticId = null;
            }
            _semanticIdCreated = true;
        }

    }

    /// <summary>
    /// Identifies an element by Guid alone; the repository object is looked up lazily, first
    /// locally and then from remote peers.
    /// </summary>
    internal class ObjectIdSemanticElement : SemanticElement
    {
        private Guid _objectId;

        /// <summary>
        /// Nothing is queried until RepositoryObject is first read.
        /// </summary>
        internal ObjectIdSemanticElement(Guid objectId)
        {
            _objectId = objectId;
        }

        /// <summary>
        /// Pre-resolves the object, so RepositoryObject never queries.
        /// </summary>
        internal ObjectIdSemanticElement(IRepositoryObject obj)
        {
            _objectId = obj.Guid;
            _repositoryObject = obj;
        }

        public override string Name
        {
            get { return this.RepositoryObject.Name; }
        }

        /// <summary>
        /// Uses the first local row if there is one. Otherwise a federated query is started and the
        /// getter blocks until a handler pulses: either the first result arrives, or the query
        /// expires, in which case null is returned and the next read queries again.
        /// </summary>
        public override IRepositoryObject RepositoryObject
        {
            get
            {
                if (_repositoryObject == null)
                {
                    Repo.IRepository repo = Repo.RepositoryFactory.GetInstance();
                    string queryString = "SELECT * FROM OBJECTS WHERE Guid = '" + _objectId.ToString() + "'";
                    IRepositoryObjectCollection coll = repo.Query(queryString).Execute();
                    if (coll.Count > 0)
                    {
                        _repositoryObject = coll[0];
                    }
                    else // let's query remote peers in case we have it
                    {
                        Repo.IQuery query = repo.Query(queryString);
                        query.QueryResults +=
                            new TorriRa.Repository.QueryEventHandler(QueryResultsHandler);
                        query.QueryExpires +=
                            new TorriRa.Repository.QueryEventHandler(QueryExpiresHandler);
                        query.SetFederatedQuery();

                        // The lock is taken before BeginExecute, so a handler firing immediately
                        // has to wait until Wait releases the lock. Its pulse therefore cannot be
                        // lost before this thread starts waiting.
                        lock (this)
                        {
                            query.BeginExecute();
                            System.Threading.Monitor.Wait(this);
                            // EndExecute runs after waking, whether a result came or the query
                            // expired.
                            query.EndExecute();
                        }
                    }
                }
                return _repositoryObject;
            }
        }

        /// <summary>
        /// Keeps only the first non-empty batch; once _repositoryObject is set, later batches are
        /// ignored. The pulse wakes the getter blocked in Wait.
        /// </summary>
        private void QueryResultsHandler(object sender, TorriRa.Repository.QueryEventArgs e)
        {
            lock (this)
            {
                if (e.Objs.Count > 0 && _repositoryObject == null)
                {
                    _repositoryObject = e.Objs[0];
                    System.Threading.Monitor.PulseAll(this);

                    // We can't save here since the query results can come out of order (we're likely to pickup the second, third returned object instead
                }
            }
        }

        /// <summary>
        /// Wakes the waiting getter even though nothing arrived, so it returns with
        /// _repositoryObject still null rather than waiting forever.
        /// </summary>
        private void QueryExpiresHandler(object sender, TorriRa.Repository.QueryEventArgs e)
        {
            lock (this)
            {
                System.Threading.Monitor.PulseAll(this);
            }
        }

    }
}
