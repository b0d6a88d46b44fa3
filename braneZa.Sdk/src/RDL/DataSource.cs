using System;
using System.Xml;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.Repository;
using TorriRa.RDLReportEngine.DataAccess;
using TorriRa.RDL;
using TorriRa.SemanticEngine;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL DataSource Element Class.
    /// Defines DataSource (or DataSourceReference) element of RDL
    /// </summary>
    [Serializable]
    public class DataSource : ReportLink, IPersistible
    {
        string _Name;
        bool _Transaction;
        ConnectionProperties _ConnectionProperties;
        string _DataSourceReference;

        // SemanticEngine - MetaData
        Guid _ObjectId;
        string _MetaDataString;
        MetaDataProperties _MetaData;
        string _DisplayName;

        DbDataProvider _dbDataProvider;
        ConnectionProperties _CurrentConnectionProperties;

        NeedLogonCredentialsEventHandler _NeedLogonCredentials;

        /// <summary>
        /// Standard constructor. Take a ConnectionString and type as arguments instead of 
        /// a ConnectionProperties object.
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="p">Parent report element for this element</param>
        /// <param name="name">name of the datasource</param>
        /// <param name="dataProvider">connection string type</param>
        /// <param name="connectionString">connection string</param>
        internal DataSource(Report r, IReportLink p, String displayname, String name,
                 DataProviderType dataProvider, string connectionString)
            : base(r, p)
        {
            Name = name;
            DisplayName = string.IsNullOrEmpty(displayname) ? _Name : displayname;
            ConnectionProperties = new ConnectionProperties(r, this, dataProvider, connectionString);
        }

        /// <summary>
        /// DataSourceReference constructor. Take a datasource file name as arguments and 
        /// a DataSourceReference flag
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="p">Parent report element for this element</param>
        /// <param name="name">name of the datasource</param>
        /// <param name="dataSourceReference">datasource file path</param>
        /// <param name="dataSource">datasource reference type, override the overloaded 
        /// constructor</param>
        internal DataSource(Report r, IReportLink p, String displayname, String name,
                 String dataSourceReference, bool dataSource)
            : base(r, p)
        {
            Name = name;
            _DataSourceReference = dataSourceReference;
            DisplayName = displayname;

            _CurrentConnectionProperties =
                getDataSourceReferenceConnectionProperties(_DataSourceReference);
        }

        /// <summary>
        /// Constructor from parsing RDL
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="xNode">The xml node to parse</param>
        /// <param name="p">Parent report element for this element</param>
        internal DataSource(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            // Stays true unless the connection properties were rejected for an unsupported
            // provider; only then is an empty ConnectionProperties created after parsing.
            bool bFirstAttempt = true;

            if (xNode == null) return;

            foreach (XmlAttribute xAttr in xNode.Attributes)
            {
                switch (xAttr.Name)
                {
                    case "Name":
                        Name = xAttr.Value;
                        break;
                    default:
                        ProcessUnknownAttribute(xAttr);
                        break;
                }
            }

            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "Transaction":
                            _Transaction = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                            break;
                        case "ConnectionProperties":
                            try
                            {
                                ConnectionProperties = new ConnectionProperties(r,
                                                                                this, xNodeLoop);
                            }
                            catch (Exception ex)
                            {
                                // Only the unsupported-provider failure is downgraded to a report
                                // warning; any other parse error propagates. The provider name is
                                // read from the inner exception, so that exception must carry one.
                                if (ex.Message ==
                                    "DataProvider is not supported")
                                {
                                    bFirstAttempt = false;
                                    OwnerReport._Warning.Add
                                    ("DataProvider \"" + ex.InnerException.Message
                                     + "\" is not supported");
                                }
                                else throw;
                            }
                            break;
                        case "DataSourceReference":
                            _DataSourceReference = xNodeLoop.InnerText.Trim();
                            break;
                        case "ObjectId":
                        case "nds:ObjectId":
                            _ObjectId = new Guid(xNodeLoop.InnerText.Trim());
                            break;
                        case "MetaData":
                        case "nds:MetaData":
                            _MetaDataString = xNodeLoop.InnerText.Trim();
                            break;
                        case "DisplayName":
                        case "nds:DisplayName":
                            DisplayName = xNodeLoop.InnerText.Trim();
                            break;
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }
            // The name is checked after all children are read because it comes from an attribute
            // and may be missing entirely.
            if (_Name == null)
                RDLExceptionHelper.WriteOneItemMissingRequiredFieldMessage("Name",
                                                                           this.GetType
                                                                               ().Name);
            // A data source without a display name shows its Name, so DisplayName is never left
            // empty after parsing.
            if (String.IsNullOrEmpty(_DisplayName))
                DisplayName = _Name;

            // Gives a data source whose provider was rejected an empty connection so it can still
            // be edited and saved, unless a reference or other connection was supplied.
            if (bFirstAttempt == false
                && _ConnectionProperties == null && _DataSourceReference == null)
                ConnectionProperties = new ConnectionProperties(OwnerReport, this);
        }

        /// <summary>
        /// The name of a data source schema definition. The name must be unique 
        /// within the schema definition. The value of the Name property must be a 
        /// valid Microsoft Visual Basic .NET identifier. This name will be used as 
        /// a DataSource for DataSets.
        /// </summary>		
        public String Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    string originalName = _Name;
                    // A value that is not word characters with at least one inner word or space
                    // character (such as a single character) sets "DataSource" here, but the next
                    // statement overwrites it, so the check only affects the result when neither
                    // branch below assigns.
                    if (!Regex.IsMatch(value, @"^\w+[\w| ]+\w+$"))
                        _Name = "DataSource";
                    // Clone and factory reports, and elements not yet in a collection, keep the
                    // name as given; otherwise the parent collection resolves it so no two data
                    // sources share a name.
                    if (OwnerReport == Report.ReportForClone ||
                        OwnerReport == Report.ReportForFactory || ParentElement == null)
                        _Name = value;
                    else
                        _Name = ((DataSources)ParentElement).ResolveName(value);
                    // Datasets are retargeted only when the stored name actually changed, which
                    // includes the case where resolving altered the requested value.
                    if (originalName != _Name)
                        UpdateDataSourceName(originalName);
                }
            }
        }

        /// <summary>
        /// Pretty data source name for displaying
        /// </summary>
        public String DisplayName
        {
            get { return _DisplayName; }
            set
            {
                // Throws on a null value before any comparison; an empty or whitespace value is
                // reported through the helper.
                if (String.IsNullOrEmpty(value.Trim()))
                    RDLExceptionHelper.WriteArgumentNullMessage("DataSource", "DisplayName");

                if (_DisplayName != value)
                {
                    string originalName = _DisplayName;
                    // ClsCompliant is switched off only while the display name is resolved, so
                    // names that are not CLS identifiers are accepted for display, and it is
                    // restored afterwards.
                    OwnerReport.ClsCompliant = false;

                    // Report.NameNeedResolving selects report-wide resolution against grouping and
                    // dataset names instead of resolution within this collection alone.
                    if (OwnerReport == Report.ReportForClone ||
                        OwnerReport == Report.ReportForFactory || ParentElement == null)
                        _DisplayName = value;
                    else if (Report.NameNeedResolving)
                        _DisplayName = OwnerReport.ResolveElementName
                            (GlobalNameCategory.GroupingDataset, value, this, true);
                    else
                        _DisplayName = ((DataSources) ParentElement).ResolveName(value);
                    OnPropertyChanged("DisplayName");

                    OwnerReport.ClsCompliant = true;

                    // Datasets that referred to the old display name follow the rename so their
                    // query still points here.
                    if (originalName != _DisplayName)
                        UpdateDataSourceDisplayName(originalName);
                }
            }
        }

        /// <summary>
        /// The transaction setting for the connection. If false, the default, the 
        /// connection does not require a transaction. If true, the connection
        /// requires a transaction. When Transaction is set to true, Report Server 
        /// database commands are executed between BeginTransaction and CommitTransaction
        /// commands. If any of the command executions fail, a RollBackTransaction
        /// command is run, and the entire report fails.
        /// </summary>
        public bool Transaction
        {
            get { return _Transaction; }
            set
            {
                if (_Transaction != value)
                {
                    _Transaction = value;
                    // Datasets reading from this source are marked stale so they refetch with the
                    // new transaction setting.
                    DataSetCacheChanged();
                }
            }
        }

        /// <summary>
        /// The properties of a connection to a data source.
        /// </summary>
        public ConnectionProperties ConnectionProperties
        {
            get { return _ConnectionProperties; }
            internal set
            {
                // Setting the inline connection also makes it the current connection used to get
                // the provider.
                _ConnectionProperties = value;
                _CurrentConnectionProperties = _ConnectionProperties;
                DataSetCacheChanged();
            }
        }

        /// <summary>
        /// The reference to a valid data source definition that will be copied to 
        /// this DataSource element.
        /// </summary>
        public String DataSourceReference
        {
            get { return _DataSourceReference; }
            set
            {
                // Clearing the reference falls back to an inline connection, created empty if none
                // exists, so the source always has one of the two.
                if (String.IsNullOrEmpty(value))
                {
                    if (ConnectionProperties == null)
                        ConnectionProperties = new ConnectionProperties(OwnerReport, this);
                    _DataSourceReference = null;
                }
                else
                {
                    // A reference replaces any inline connection; the current connection becomes a
                    // fresh empty ConnectionProperties rather than one loaded from the reference.
                    if (ConnectionProperties != null)
                        ConnectionProperties = null;
                
                    _DataSourceReference = value;
                    _CurrentConnectionProperties =
                        new ConnectionProperties(OwnerReport, this);
                }
                DataSetCacheChanged();
            }
        }

        /// <summary>
        /// A GUID uniquely identifying the shared data source
        /// </summary>
        public Guid ObjectId
        {
            get { return _ObjectId; }
            set
            {
                if (_ObjectId != value)
                {
                    _ObjectId = value;
                }
            }
        }

        /// <summary>
        /// Meta data for the dataset
        /// </summary>
        public IMetaDataProperties MetaData
        {
            get
            {
                // Built lazily from the text read at parse time; until read, WritePropertyRDL
                // writes that text as it was read.
                if (_MetaData == null)
                    _MetaData = new MetaDataProperties(this, _MetaDataString);
                return _MetaData;
            }
        }

        /// <summary>
        /// get the DbDataProvider from the ConnectionProperties or 
        /// the DataSourceReference ConnectionProperties
        /// </summary>
        public DbDataProvider DbDataProvider
        {
            get
            {
                // The provider is resolved once and cached; it stays null while there is no
                // current connection, and DataSetCacheChanged drops it when the connection changes.
                if (_dbDataProvider == null && _CurrentConnectionProperties != null)
                    _dbDataProvider =
                        DataAccessEngineImpl.Instance.GetDataProvider(this);
                return _dbDataProvider;
            }
        }

        /// <summary>
        /// return the current connection properties 
        /// </summary>
        public ConnectionProperties CurrentConnectionProperties
        {
            get { return _CurrentConnectionProperties; }
        }

        /// <summary>
        /// show if the NeedCredentials event has subscribers.
        /// </summary>
        internal bool NeedCredentialsHasSubscribers
        {
            get { return (_NeedLogonCredentials != null); }
        }

        /// <summary>
        /// The validating event that should be raised when one needs as server 
        /// that requires authentication.
        /// </summary>
        public event NeedLogonCredentialsEventHandler NeedLogonCredentials
        {
            // Synchronized accessors lock the instance so concurrent subscribe and unsubscribe
            // calls do not lose handlers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _NeedLogonCredentials += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _NeedLogonCredentials -= value; }
        }

        #region RDL Generation
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            rdlWriter.WriteAttributeString("Name", _Name);
            // Transaction is written only when true, since false is the default.
            if (_Transaction)
                rdlWriter.WriteElementString("Transaction", RDLUtil.ToString(_Transaction));
            if (!String.IsNullOrEmpty(_DataSourceReference))
            {
                rdlWriter.WriteElementString("DataSourceReference", _DataSourceReference);
            }
            if (_ObjectId != Guid.Empty)
            {
                // Designer-specific elements are prefixed with the owner report's NDS namespace;
                // reading accepts both prefixed and unprefixed tags.
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "ObjectId",
                                             RDLUtil.ToString(_ObjectId));
            }
            if (_MetaData != null)
            {
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "MetaData", _MetaData.Xml);
            }
            else if (_MetaDataString != null)
            {
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "MetaData", _MetaDataString);
            }
            // DisplayName is always written so it survives a round trip even when it equals Name.
            rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "DisplayName", _DisplayName);
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_ConnectionProperties != null)
                _ConnectionProperties.WriteRdl(rdlWriter);
        }

        #endregion

        #region Post InitXX Methods
        /// <summary>
        /// On Resolve, both names are made unique within the collection, with the global resolving
        /// flag raised for the duration and CLS checking relaxed for the display name.
        /// </summary>
        internal override void SyncNames(SyncType type)
        {
            if (type == SyncType.Resolve)
            {
                Report.NameNeedResolving = true;
                _Name = ((DataSources)ParentElement).ResolveName(_Name);

                OwnerReport.ClsCompliant = false;
                _DisplayName = ((DataSources)ParentElement).ResolveName(_DisplayName);
                OwnerReport.ClsCompliant = true;

                Report.NameNeedResolving = false;
            }
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);
            if (_ConnectionProperties != null)
                _ConnectionProperties.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// once the total report is parsed, find the references and validate
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_ConnectionProperties != null)
                ConnectionProperties.UpdateNamedReferences();

        }
        #endregion

        protected override void DEBUGConstraint()
        {
            if (OwnerReport != Report.ReportForClone)
            {
                string caller =
                    (new System.Diagnostics.StackTrace().GetFrame(1)).GetMethod()
                    .Name;
                System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " +
                                                   GetTag() + " called by " + caller);
            }
        }

        private void UpdateDataSourceName(string originalName)
        {
            // Renames every dataset query that used the old name; matching is exact and
            // case-sensitive, unlike the collection lookup.
            for (int i = 0; i < OwnerReport.DataSets.Count; i++)
                if (originalName == OwnerReport.DataSets[i].Query.DataSourceName)
                    OwnerReport.DataSets[i].Query.DataSourceName = _Name;
        }

        private void UpdateDataSourceDisplayName(string originalName)
        {
            for (int i = 0; i < OwnerReport.DataSets.Count; i++)
                if (originalName ==
                    OwnerReport.DataSets[i].Query.DataSourceDisplayName)
                    OwnerReport.DataSets[i].Query.DataSourceDisplayName = _DisplayName;
        }

        private ConnectionProperties getDataSourceReferenceConnectionProperties(string
                                                                                    fileName)
        {
            return null;
        }

        /// <summary>
        /// Raise the NeedLogonCredentials event.
        /// </summary>
        /// <returns>true if continue, false to cancel</returns>
        internal protected bool FireOnNeedLogonCredentials(bool isFirstAttempt)
        {
            NeedCredentialsEventArgs args =
                new NeedCredentialsEventArgs(this, isFirstAttempt);
            OnNeedLogonCredentials(args);
            // Returns false when any subscriber cancelled; with no subscribers it returns true.
            return !args.Cancel;
        }

        /// <summary>
        /// Invoke any subscribers to the NeedLogonCredentials event.
        /// </summary>
        /// <param name="args">NeedCredentialsEventArgs</param>
        internal protected void OnNeedLogonCredentials(NeedCredentialsEventArgs args)
        {
            if (_NeedLogonCredentials != null)
                _NeedLogonCredentials(this, args);
        }

        internal void DataSetCacheChanged()
        {
            _dbDataProvider = null;
            foreach (DataSet ds in OwnerReport.DataSets)
            {
                // Only datasets whose query names this source are marked stale, compared by Name,
                // not display name.
                if (ds.Query.DataSourceName == Name)
                    ds.HasLatestData = false;
            }
        }
    }

    /// <summary>
    /// RDL DataSources Element Class.
    /// Defines DataSources element of RDL
    /// </summary>
    public sealed class DataSources : ReportLinkCollection<DataSource>
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="p">Parent report element for this element</param>
        internal DataSources(Report r, ReportLink p) : base(r, p)
        {
        }

        /// <summary>
        /// Constructor from parsing RDL
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="xNode">The xml node to parse</param>
        /// <param name="p">Parent report element for this element</param>
        internal DataSources(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode)
        {
        }

        protected override DataSource CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new DataSource(r, p, xNode);
        }

        /// <summary>
        /// Search For Specific Datasource from a collection
        /// return null if not found - assuming the calling function may want to extend
        /// search to other collections for a match
        /// </summary>
        public DataSource this[string name]
        {
            get { return find(name); }
            // The setter only performs a lookup and stores nothing.
            set { find(name); }
        }

        DataSource find(string name)
        {
            // Matching ignores case under the current UI culture, so "Sales" and "SALES" find the
            // same source; the first match wins.
            foreach (DataSource ds in this)
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare
                        (ds.Name, name, CompareOptions.IgnoreCase) == 0)
                    return ds;
            return null;
        }

        /// <summary>
        /// Create the DataSource from the connectionstring and type
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataProvider">Type of the connection</param>
        /// <param name="connectionString">Connection string</param>
        /// <returns>the created DataSource</returns>
        internal DataSource Add(String displayname, String name,
             DataProviderType dataProvider, string connectionString)
        {
            DataSource ds = new DataSource(OwnerReport, this, displayname, name,
                                           dataProvider, connectionString);
            this.Items.Add(ds);
            return ds;
        }

        /// <summary>
        /// Create the DataSource with a datasource file name and override signiture
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataSourceReference"></param>
        /// <returns>the created DataSource</returns>
        internal DataSource Add(String displayname, String name,
                                 string dataSourceReference)
        {
            DataSource ds = new DataSource(OwnerReport, this, displayname, name,
                                           dataSourceReference, true);
            this.Items.Add(ds);
            return ds;
        }

        internal DataSource Add(XmlNode xNode)
        {
            DataSource ds = new DataSource(OwnerReport, this, xNode);
            this.Items.Add(ds);
            return ds;
        }

        protected override void RemoveItem(int index)
        {
            // Each dataset still using the source is reported through the helper before removal;
            // the loop does not stop at the first.
            string name = this[index].Name;
            foreach (DataSet ds in OwnerReport.DataSets)
            {
                if (ds.Query.DataSourceName ==
                    name)
                    RDLExceptionHelper.NameUsedMessage("DataSource", this[index].DisplayName, ds.DisplayName);
            }

            base.RemoveItem(index);
            return;
        }
    }

    /// <summary>
    /// RDL DataValue Element Class.
    /// Defines DataValue element of RDL
    /// </summary>
    [Serializable]
    public sealed class DataValue : ReportLink
    {
        Expression _Value;
        Expression _Name;

        internal DataValue(Report r, IReportLink p, String value) : base(r, p)
        {
            // Reading Value creates the expression on first use and hooks change notification
            // before the source is set.
            Value.SetSourceAndValidate(value);
        }

        internal DataValue(Report r, IReportLink p, XmlNode xNode) : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "Value":
                            Value.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                            break;
                        case "Name":
                            Name.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                            break;
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }
            // Value is only created when a Value element is present, so its absence is detectable
            // here.
            if (_Value == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Value",
                                                                        this.GetType
                                                                            ().Name);
        }

        void Value_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                    // A value must never be cleared to null; the change is reported before the
                    // Value change notification is raised.
                    if (((Expression)sender).Source == null)
                        RDLExceptionHelper.WriteNoNullAllowedMessage("Value", "DataValue");

                    OnPropertyChanged("Value");
                    break;
            }
        }

        void Name_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                    OnPropertyChanged("Name");
                    break;
            }
        }

        /// <summary>
        /// Name of the DataSet to use to retrieve the data for a qredefined set of 
        /// values for a parameter
        /// </summary>
        public Expression Value
        {
            get
            {
                if (_Value == null)
                {
                    Value = new Expression(OwnerReport, this, "", ExpressionType.Variant);
                }
                return _Value;
            }
            private set
            {
                _Value = value;
                _Value.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Value_PropertyChanged);
            }
        }

        /// <summary>
        /// An expression that evaluates to the field that contains the labels 
        /// (the display values) of the valid values for this parameter.
        /// </summary>
        public Expression Name
        {
            get
            {
                if (_Name == null)
                {
                    _Name = new Expression(OwnerReport, this, "", ExpressionType.String);
                    _Name.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Name_PropertyChanged);
                }
                return _Name;
            }
        }

        #region RDL Generation
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Value is written unconditionally and so must exist; an element built from XML
            // without a Value fails here.
            rdlWriter.WriteElementString("Value", _Value.Source);
            
            // Name is optional and omitted when empty.
            if (_Name != null && !String.IsNullOrEmpty(_Name.Source))
                rdlWriter.WriteElementString("Name", _Name.Source);
        }
        #endregion

        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();

            // Built under the clone report so naming rules are skipped; UpdateOwner later rebinds
            // it to the target report.
            DataValue newDataValue = new DataValue(Report.ReportForClone, parentLink, "");
            newDataValue.Value.Source = _Value.Source;
            if (_Name != null)
                newDataValue._Name = (Expression)_Name.Clone(newDataValue);
            return newDataValue;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);
            _Value.UpdateOwner(ownerReport);
            if (_Name != null) _Name.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// once the total report is parsed, find the references and validate
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_Value != null)
                Value.Validate(true);
            if (_Name != null)
                Name.Validate(true);
        }

        protected override void DEBUGConstraint()
        {
            string caller =
                (new System.Diagnostics.StackTrace().GetFrame(1)).GetMethod()
                    .Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " +
                                               GetTag() + " called by " + caller);
        }
    }

    /// <summary>
    /// RDL DataValues Element Class.
    /// Defines DataValues element of RDL
    /// </summary>
    [Serializable]
    public sealed class DataValues : RDLReadOnlyCollection<DataValue>
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="p">Parent report element for this element</param>
        internal DataValues(Report r, IReportLink p) : base(r, p)
        {
        }

        /// <summary>
        /// Constructor from parsing RDL
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="xNode">The xml node to parse</param>
        /// <param name="p">Parent report element for this element</param>
        internal DataValues(Report r, IReportLink p, XmlNode xNode) : base(r, p, xNode)
        {
        }

        protected override DataValue CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new DataValue(r, p, xNode);
        }

        internal DataValue Add(String value)
        {
            DataValue dv = new DataValue(OwnerReport, this, value);
            this.Items.Add(dv);
            return dv;
        }

        internal override object Clone(IReportLink parentLink)
        {
            DataValues newDataValues = new DataValues(Report.ReportForClone, parentLink);
            return DeepClone(newDataValues);
        }
    }

    /// <summary>
    /// RDL DefaultValue Element Class.
    /// Defines DefaultValue element of RDL
    /// </summary>
    [Serializable]
    public sealed class DefaultValue : ReportLink
    {
        DataSetReference _DataSetReference;
        Values _Values;

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="p">Parent report element for this element</param>
        public DefaultValue(Report r, ReportLink p) : base(r, p)
        {
            Values = new Values(r, this);
        }

        /// <summary>
        /// Constructor from parsing RDL
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="xNode">The xml node to parse</param>
        /// <param name="p">Parent report element for this element</param>
        public DefaultValue(Report r, ReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "DataSetReference":
                            // Only the first of DataSetReference and Values is kept; a later
                            // conflicting element is ignored, so the either-or check below can
                            // only catch the case where neither is present.
                            if (_Values == null)
                                _DataSetReference = new DataSetReference(r, this, 
                                                                         xNodeLoop);
                            break;
                        case "Values":
                            if (_DataSetReference == null)
                                _Values = new Values(r, this, xNodeLoop);
                            break;
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }
            if ((_DataSetReference == null && _Values == null) ||
                (_DataSetReference != null && _Values != null))
                RDLExceptionHelper.WriteEitherOrExistingMessage("DataSetReference",
                                                                "Value",
                                                                this.GetType().Name);
        }

        /// <summary>
        /// an object used to place the default values's data in a specific dataset and field
        /// </summary>
        public DataSetReference DataSetReference
        {
            get { return _DataSetReference; }
            set
            {
                // Assigning one of the two sources clears the other; null is ignored, so neither
                // can be cleared by assignment.
                if (value != _DataSetReference && value != null)
                {
                    _Values = null;
                    _DataSetReference = value;
                }
            }
        }

        /// <summary>
        /// An expression value that defines the default values for for this report parameter, 
        /// under what circumstances the default is used is determined by the implementing server.
        /// </summary>
        public Values Values
        {
            get { return _Values; }
            set
            {
                if (value != _Values && value != null)
                {
                    _DataSetReference = null;
                    _Values = value;
                }
            }
        }

        internal void AddValue(String value)
        {
            if (_Values == null)
                Values = new Values(OwnerReport, this);

            // The expression is added to the collection before its source is set, so validation
            // sees it with its parent in place.
            Expression val = new Expression(OwnerReport, _Values);
            _Values.Add(val);
            val.SetSourceAndValidate(value);
        }

        internal void AddDataSetReference(string dataSetName, string valueField,
                                          string labelField)
        {
            // Creating a reference discards any Values through the setter; empty arguments leave
            // the existing fields unchanged.
            if (_DataSetReference == null)
                DataSetReference = new DataSetReference(OwnerReport, this);
            if (!String.IsNullOrEmpty(dataSetName))
                _DataSetReference.DataSetName = dataSetName;
            if (!String.IsNullOrEmpty(valueField))
                _DataSetReference.ValueField = valueField;
            if (!String.IsNullOrEmpty(labelField))
                _DataSetReference.LabelField = labelField;
        }

        #region RDL Generation
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (this.DataSetReference != null)
                this.DataSetReference.WriteRdl(rdlWriter);
            if (this.Values != null)
                this.Values.WriteRdl(rdlWriter);
        }
        #endregion

        #region Post InitXX Methods

        protected internal override bool IsDefault()
        {
            // Treated as default when the either-or rule is broken: neither source, or both.
            return (_DataSetReference == null && _Values == null) ||
                   (_DataSetReference != null && _Values != null);
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);
            if (_DataSetReference != null) _DataSetReference.UpdateOwner(ownerReport);
            if (_Values != null) _Values.UpdateOwner(ownerReport);
        }
        #endregion

        protected override void DEBUGConstraint()
        {
            string caller =
                (new System.Diagnostics.StackTrace().GetFrame(1)).GetMethod()
                    .Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " +
                                               GetTag() + " called by " + caller);
            HasSubElement(_DataSetReference);
            if (HasSubElement(_Values))
            {
                int count = _Values.Count;
            }
        }

        /// <summary>
        /// once the total report is parsed, find the references and validate
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            // After parsing, a dataset reference follows the first recorded dataset rename whose
            // old name matches exactly.
            if (_DataSetReference != null && !String.IsNullOrEmpty(_DataSetReference.DataSetName))
            {
                foreach (ObjectReplacement objRep in OwnerReport.ObjectReplacementList)
                {
                    if (objRep.type == ReportElementType.DataSet &&
                        objRep.oldName.Equals(_DataSetReference.DataSetName))
                    {
                        _DataSetReference.DataSetName = objRep.newName;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// RDL Details Element Class.
    /// Defines Details element of RDL
    /// </summary>
    [Serializable]
    public sealed class Details : ReportLink, ISortable, ITableRowSection
    {
        TableRows _TableRows;
        Grouping _Grouping;
        Sorting _Sorting;
        Visibility _Visibility;

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="p">Parent report element for this element</param>
        internal Details(Report r, IReportLink p) : base(r, p)
        {
            _TableRows = new TableRows(r, this);
        }

        /// <summary>
        /// Constructor from parsing RDL
        /// </summary>
        /// <param name="r">Report to which this element belongs</param>
        /// <param name="xNode">The xml node to parse</param>
        /// <param name="p">Parent report element for this element</param>
        internal Details(Report r, ReportLink p, XmlNode xNode) : base(r, p)
        {
            // Grouping is parsed in a first pass so it exists before TableRows, Sorting and
            // Visibility are built, regardless of element order in the XML.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                switch (xNodeLoop.Name)
                {
                    case "Grouping":
                        _Grouping = new Grouping(r, this, xNodeLoop);
                        break;
                }
            }
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "Grouping":
                            break;
                        case "TableRows":
                            _TableRows = new TableRows(r, this, xNodeLoop);
                            break;
                        case "Sorting":
                            _Sorting = new Sorting(r, this, xNodeLoop);
                            break;
                        case "Visibility":
                            _Visibility = new Visibility(r, this, xNodeLoop);
                            break;
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }
            if (_TableRows == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("TableRows",
                                                                        this.GetType
                                                                            ().Name);
        }

        /// <summary>
        /// TableRows collection
        /// </summary>
        public TableRows TableRows
        {
            get
            {
                if (_TableRows == null)
                {
                    _TableRows = new TableRows(OwnerReport, this);
                }
                return _TableRows;
            }
        }

        /// <summary>
        /// Grouping element
        /// </summary>
        public Grouping Grouping
        {
            get { return _Grouping; }
        }

        /// <summary>
        /// Sorting element
        /// </summary>
        public bool HasSorting
        {
            get { return (_Sorting != null); }
        }

        /// <summary>
        /// SortBy element
        /// </summary>
        public Sorting Sorting
        {
            get
            {
                // Reading Sorting creates an empty one, after which HasSorting is true and it is
                // written out; use HasSorting to test without creating.
                if (_Sorting == null)
                {
                    _Sorting = new Sorting(OwnerReport, this, 
                                           ExpressionFactory.CreateExpression
                                               (string.Empty));
                }
                return _Sorting;
            }
        }

        /// <summary>
        /// Visibility element
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                if (_Visibility == null)
                {
                    _Visibility = new Visibility(OwnerReport, this);
                }
                return _Visibility;
            }
        }

        #region RDL Generation
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            // TableRows is written first and always; the constructors and the getter make sure it
            // exists.
            _TableRows.WriteRdl(rdlWriter);
            if (_Grouping != null) _Grouping.WriteRdl(rdlWriter);
            if (_Sorting != null) _Sorting.WriteRdl(rdlWriter);
            if (_Visibility != null) _Visibility.WriteRdl(rdlWriter);
        }
        #endregion

        #region Add/Delete Methods
        /// <summary>
        /// Create Grouping element
        /// </summary>
        /// <param name="groupingName"></param>
        /// <param name="groupExpression"></param>
        /// <returns></returns>
        public Grouping CreateGrouping(string groupingName, Expression groupExpression)
        {
            if (_Grouping == null)
            {
                _Grouping = new Grouping(OwnerReport, this, groupingName, groupExpression);
                OnPropertyChanged("Grouping");
            }
            return _Grouping;
        }

        /// <summary>
        /// Delete Grouping from Details element
        /// </summary>
        public void DeleteGrouping()
        {
            if (_Grouping != null)
            {
                // Names registered by the grouping are released before it is dropped so they can
                // be reused.
                _Grouping.SyncNames(SyncType.Remove);
                _Grouping = null;
                OnPropertyChanged("Grouping");
            }
        }

        /// <summary>
        /// Create Sorting element
        /// </summary>
        /// <param name="sortExpression"></param>
        /// <returns></returns>
        public Sorting CreateSorting(Expression sortExpression)
        {
            if (_Sorting == null)
            {
                _Sorting = new Sorting(OwnerReport, this, sortExpression);
                OnPropertyChanged("Sorting");
            }
            return _Sorting;
        }

        /// <summary>
        /// Delete Sorting element
        /// </summary>
        public void DeleteSorting()
        {
            if (_Sorting != null)
            {
                _Sorting = null;
                OnPropertyChanged("Sorting");
            }
        }
        #endregion

        #region Post InitXX Methods

        internal override void SyncNames(SyncType type)
        {
            _TableRows.SyncNames(type);
            if (_Grouping != null)
                _Grouping.SyncNames(type);
        }

        internal override IPersistible FindBy(object key)
        {
            return _TableRows.FindBy(key);
        }

        internal override object Clone(IReportLink parent)
        {
            DEBUGConstraint();

            // The new instance starts with empty rows, which are then replaced by the cloned rows.
            Details newDetails = new Details(Report.ReportForClone, parent);
            if (_Grouping != null)
                newDetails._Grouping = (Grouping)_Grouping.Clone(newDetails);
            if (_Sorting != null)
                newDetails._Sorting = (Sorting)_Sorting.Clone(newDetails);
            if (_Visibility != null)
                newDetails._Visibility = (Visibility)_Visibility.Clone(newDetails);
            newDetails._TableRows = (TableRows)_TableRows.Clone(newDetails);
            return newDetails;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);
            _TableRows.UpdateOwner(ownerReport);
            if (_Grouping != null) _Grouping.UpdateOwner(ownerReport);
            if (_Sorting != null) _Sorting.UpdateOwner(ownerReport);
            if (_Visibility != null) _Visibility.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// once the total report is parsed, find the references and validate
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_TableRows != null)
                TableRows.UpdateNamedReferences();
            if (_Grouping != null)
                Grouping.UpdateNamedReferences();
            if (_Sorting != null)
                Sorting.UpdateNamedReferences();
            if (_Visibility != null)
                Visibility.UpdateNamedReferences();
        }

        #endregion

        protected override void DEBUGConstraint()
        {
            string caller =
                (new System.Diagnostics.StackTrace().GetFrame(1)).GetMethod()
                    .Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " +
                                               GetTag() + " called by " + caller);
        }
    }
}
