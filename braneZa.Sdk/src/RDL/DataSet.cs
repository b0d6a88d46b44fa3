using System;
using System.Collections.Generic;
using System.Xml;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using TorriRa.SemanticEngine;
using System.Data;
using log4net;
using TorriRa.RDLReportEngine.DataAccess;
using TorriRa.RDL;
using System.ComponentModel;

namespace TorriRa.RDL
{
	[Serializable]
	public sealed class DataSet:
		ReportLink,
        IPersistible,
		System.ComponentModel.INotifyPropertyChanged
	{

		private bool _HasLatestData=false;
        private readonly object _hasLatestDataLock = new object();
        private readonly object _gettingDataLock = new object();
        private bool _getDataCancelled=false;
		private string _Name;
		private Fields _Fields;
		private Query _Query;
		private AutoBool  _CaseSensitivity = AutoBool.Auto;
		private string _Collation;
		private AutoBool  _AccentSensitivity = AutoBool.Auto;
		private AutoBool  _KanatypeSensitivity = AutoBool.Auto;
		private AutoBool  _WidthSensitivity = AutoBool.Auto;
		private Filters _Filters;
        private Guid _ObjectId;
        private string _MetaDataString;
        private IMetaDataProperties _MetaData;
 		private System.Data.DataSet _msDataSet=null;
        private System.Data.DataRow _msDataRow = null;
        private readonly GetDataDelegate _gettingDataHandler;
        private GetCustomDataDelegate _customGettingDataHandler=null;
        private string _DisplayName;

        public System.Data.DataRow DataRow { get { return _msDataRow; } set { _msDataRow=value; } }

        private Dictionary<string, List<object>> _paramValues;

        /// <summary>
        /// Creates a new data set bound to a data source and command.
        /// </summary>
        /// <param name="r">Owner report owenr of the DataSource: this can be null - in which case this report will become the owner</param>
        /// <param name="p">the reference to the DataSet parent - can be null if we are detached from the parent</param>
        /// <param name="displayname">the name visible to the report User</param>
        /// <param name="name">the name used in the RDL File must match the STongly Type field name</param>
        /// <param name="dataSourceName">the data source name that this data set is using. To persist, this will be matched up with the DataSource Object === needed by the Data Engine to retrieve the data.</param>
        /// <param name="commandText">the SQL Statment used to retrieve the Dataset from the dataSource</param>
        /// <param name="commandType">most commands Types are Text - we do not really support these other types for ReporttEngine created DataSets.</param>
        public DataSet(Report r,IReportLink p,string displayname, string name, string dataSourceName, string commandText, System.Data.CommandType commandType)
            : this(r, p, null)
        {
            Name = RDLUtil.convertToClsComplaintName(name);
            // Query itself leaves a null or empty data source name unset, so a data set made
            // without one still has the Query that writing, owner updates and reading need.
            _Query = new Query(r, this, dataSourceName, commandText, commandType);
            DisplayName= string.IsNullOrEmpty(displayname) ? _Name : displayname;
        }

		/// <summary>
		/// Builds the data set from its RDL node. A null node gives an empty data set for the other
		/// constructor to fill in.
		/// </summary>
		public  DataSet(Report r,IReportLink p,XmlNode xNode):base(r,p)
		{
            _gettingDataHandler = new GetDataDelegate(GetDataImpl);
            if (xNode == null) return;

			// Get Name attribute
            foreach (XmlAttribute xAttr in xNode.Attributes)
            {
                switch (xAttr.Name)
                {
                    case "Name":
                        this.Name = xAttr.Value.Trim();
                        break;
                    default:
                        ProcessUnknownAttribute(xAttr);
                        break;
                }
            }

            // Fields are read in a separate first pass so they exist before Query and Filters are
            // built, whatever the element order in the RDL.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{
				string nodeName = xNodeLoop.Name;

				switch (nodeName)
				{
					case "Fields":
                        _Fields = new Fields(r, this, xNodeLoop);
						break;
					default:
						break;
				}
			}

            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element) continue;

                switch (xNodeLoop.Name)
                {
                    case "Fields":
                        break; // already handled
                    case "Name":
                        // Assigns the field directly, bypassing the Name setter, so a Name element
                        // skips identifier checks and rename bookkeeping. The attribute above goes
                        // through the setter.
                        _Name =xNodeLoop.InnerText.Trim();
                        break;
                    case "Query":
                        _Query = new Query(r, this, xNodeLoop);
                        break;
                    case "CaseSensitivity":
                        _CaseSensitivity = RDLUtil.ConvertToEnum<AutoBool>(xNodeLoop);
                        break;
                    case "Collation":
                        _Collation =xNodeLoop.InnerText.Trim();
                        break;
                    case "AccentSensitivity":
                        _AccentSensitivity = RDLUtil.ConvertToEnum<AutoBool>(xNodeLoop);
                        break;
                    case "KanatypeSensitivity":
                        _KanatypeSensitivity = RDLUtil.ConvertToEnum<AutoBool>(xNodeLoop);
                        break;
                    case "WidthSensitivity":
                        _WidthSensitivity = RDLUtil.ConvertToEnum<AutoBool>(xNodeLoop);
                        break;
                    case "Filters":
                        _Filters = new Filters(r, this, xNodeLoop);
                        break;
                    case "ObjectId":
                    case "nds:ObjectId":
                        // Throws FormatException if the text is not a valid Guid, which aborts
                        // loading this data set.
                        _ObjectId = new Guid(xNodeLoop.InnerText.Trim());
                        break;
                    case "MetaData":
                    case "nds:MetaData":
                        // To be resolved later - when the SemanticQuery is loaded.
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
            if (_Name == null)
            {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Name", this.GetType().Name);
            }

            if (_Query == null)
            {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Query", this.GetType().Name);
            }
            // A data set saved without a display name shows its RDL name instead.
            if (string.IsNullOrEmpty(_DisplayName)) DisplayName = _Name;
		}

        public string Name
        {
            get { return  _Name; }
            set 
            {
                // Name changes go through the report's name registry so data set names stay
                // unique. Clones, factory instances and detached data sets (no parent) skip
                // registration.
                if (_Name == value) return;

                string oldName = _Name;// to update references

                ClsCompliantIdentifier.Check(value);

                if (this.OwnerReport == Report.ReportForClone 
                    || this.OwnerReport == Report.ReportForFactory
                    || this.ParentElement == null)
                {
                    _Name = value;
                }
                else if (Report.NameNeedResolving)
                {
                    // When names need resolving, the report may return an altered name rather than
                    // the one requested, so _Name is taken from the result.
                    _Name = OwnerReport.ResolveElementName(GlobalNameCategory.GroupingDataset, value, this, true);
                }
                else
                {
                    OwnerReport.RenameElement(GlobalNameCategory.GroupingDataset, _Name, value, this);
                    _Name = value;
                }

                // Data regions that pointed to the old name are repointed to the new one. With a
                // null oldName, regions that have no data set name will be bound to this one.
                UpdateDataSetNameInDataRegions(oldName);
                OnPropertyChanged("Name");
            }
        }

        public string DisplayName
        {
            get { return _DisplayName; }
            set 
            {
                // Throws NullReferenceException on a null value before the empty check is reached.
                if (string.IsNullOrEmpty(value.Trim()))
                {
                    RDLExceptionHelper.WriteArgumentNullMessage("DataSet", "DisplayName");
                }

                if (_DisplayName == value) return;

                // ClsCompliant is switched off around display-name registration, presumably so
                // free-text names are accepted. It is not restored if RenameElement throws.
                OwnerReport.ClsCompliant = false;

                if (this.OwnerReport == Report.ReportForClone
                    || this.OwnerReport == Report.ReportForFactory
                    || this.ParentElement == null)
                {
                    _DisplayName = value;
                }
                else if (Report.NameNeedResolving)
                {
                    _DisplayName = OwnerReport.ResolveElementName(GlobalNameCategory.GroupingDataset, value, this, true);
                }
                else
                {
                    OwnerReport.RenameElement(GlobalNameCategory.GroupingDataset, _DisplayName, value, this);
                    _DisplayName = value;
                }
                OnPropertyChanged("DisplayName");

                OwnerReport.ClsCompliant = true;
                
            }
        }

		public Fields Fields 
		{
			get 
			{ 
				if (_Fields == null) 
                    _Fields = new Fields(OwnerReport, this);
				return _Fields;
			}
		}

		public Query Query
		{
			get { return  _Query; }
		}

		public AutoBool CaseSensitivity
		{
			get { return  _CaseSensitivity; }
			set 
			{
				if (_CaseSensitivity != value)
				{
					_CaseSensitivity = value;
					// Collation and sensitivity settings change how the data compares, so any
					// change drops the cached rows.
					HasLatestData=false;
				}
			}
		}

		public string Collation
		{
			get { return  _Collation; }
			set 
			{ 
				if (_Collation != value)
				{
					_Collation = value;
					HasLatestData=false;
				}
			}
		}

		public AutoBool AccentSensitivity
		{
			get { return  _AccentSensitivity; }
			set 
			{
				if (_AccentSensitivity != value)
				{
					_AccentSensitivity = value;
					HasLatestData=false;
				}
			}
		}

		public AutoBool KanatypeSensitivity
		{
			get { return  _KanatypeSensitivity; }
			set 
			{
				if (_KanatypeSensitivity != value)
				{
					_KanatypeSensitivity = value;
					HasLatestData=false;
				}
			}
		}

		public AutoBool WidthSensitivity
		{
			get { return  _WidthSensitivity; }
			set 
			{
				if (_WidthSensitivity != value)
				{
					_WidthSensitivity = value;
					HasLatestData=false;
				}
			}
		}

		/// <summary>
        /// Looks up the data source named by this data set's query in the OwnerReport.DataSources collection
		/// </summary>
		internal DataSource DataSource
		{
			get
			{
                if (OwnerReport != null 
                    && OwnerReport.DataSources != null
                    && this.Query != null)
                {
                    // Returns null when no query exists. The lookup's result for an unknown data
                    // source name depends on DataSources.
                    return OwnerReport.DataSources[this.Query.DataSourceName];
                }
                return null;
			}
		}
		public Filters Filters
		{
			get 
			{ 
				if (_Filters == null) 
                    _Filters = new Filters(OwnerReport, this);
				return _Filters;
			}
		}

        /// <summary>
        /// Two locks are used: _hasLatestDataLock guards only the flag so reads never wait on a
        /// slow fetch, and _gettingDataLock serialises changes to _msDataSet with GetDataImpl. Both
        /// are taken on the same thread in GetDataImpl, which is possible because C# locks are
        /// re-entrant.
        /// </summary>
        public bool HasLatestData 
        {
            get
            {
                bool result;
                lock (_hasLatestDataLock) result = _HasLatestData;
                return result;
            }

            set
            {
                // Setting the current value is a no-op. Because of this, the Disposed handler
                // calling back with false after the dispose in the else branch has no further
                // effect.
                if (HasLatestData == value)
                    return;

                lock (_gettingDataLock)
                {
                    // Checked again, and the flag set, under the lock, so two threads
                    // invalidating at once do not both reach the else branch.
                    if (HasLatestData == value)
                        return;

                    if (value)
                    {
                        if (_msDataSet == null)
                            throw new InvalidOperationException();
                        // If the cached DataSet is disposed by anyone else, HandleDataDisposed
                        // clears the flag so stale rows are not returned.
                        _msDataSet.Disposed += HandleDataDisposed;
                    }
                    else
                    {
                        if (LOGGER.IsInfoEnabled)
                            LOGGER.Info("Invalidating dataset: " + Name);
                        // The handler is unhooked before Dispose so that Dispose does not re-enter
                        // this setter. This branch needs _msDataSet to be non-null; it is only
                        // reached after a true value, and setting true required data.
                        _msDataSet.Disposed -= HandleDataDisposed;
                        _msDataSet.Dispose();
                        _msDataSet = null;
                    }

                    lock (_hasLatestDataLock)
                        _HasLatestData = value;
                }
            }
        }

        public bool GetDataCancelled
		{
			get { return  _getDataCancelled;}
			internal set { _getDataCancelled = value; }
		}

        public Guid ObjectId
        {
            get { return _ObjectId; }
            set
            {
                if (_ObjectId != value)
                {
                    _ObjectId = value;
                    HasLatestData = false;
                }
            }
        }

        public IMetaDataProperties MetaData 
        {
            get 
            {
                if (_MetaData == null)
                {
                    _MetaData = new MetaDataProperties(this, _MetaDataString);
                }
                return _MetaData;
            }
        }

         /// <summary>
        /// Sets the handler used to create a custom data set
        /// </summary>
        public void SetCustomGettingDataHandler(GetCustomDataDelegate customGetDataHandler)
        {
            _customGettingDataHandler = customGetDataHandler;
        }

        /// <summary>
        /// This writes out the RDL and is used to serialize the class
        /// </summary>
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			rdlWriter.WriteAttributeString("Name",Name);
			if (CaseSensitivity != AutoBool.Auto)
				rdlWriter.WriteElementString("CaseSensitivity",CaseSensitivity.ToString());
			if (Collation != null)
				rdlWriter.WriteElementString("Collation",Collation.ToString());
			if (AccentSensitivity != AutoBool.Auto)
				rdlWriter.WriteElementString("AccentSensitivity",AccentSensitivity.ToString());
			if (KanatypeSensitivity != AutoBool.Auto)
				rdlWriter.WriteElementString("KanatypeSensitivity",KanatypeSensitivity.ToString());
			if (WidthSensitivity != AutoBool.Auto)
				rdlWriter.WriteElementString("WidthSensitivity",WidthSensitivity.ToString());

            if (this.ObjectId != Guid.Empty)
            {
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "ObjectId", ObjectId.ToString()); 
            }
            // MetaData is created lazily on first access, so this condition is always true and the
            // element is always written, even when no metadata was loaded.
            if (MetaData != null)
            {
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "MetaData", MetaData.Xml);
            }

            // DisplayName is always written so reloading does not fall back to the RDL name.
            rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "DisplayName", _DisplayName);
        }

        /// <summary>
        /// This writes out the child nodes to teh RDL - thismethod is used to serialize the class
        /// </summary>
		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			// Write the Fields
            if (_Fields != null)
                _Fields.WriteRdl(rdlWriter);

            _Query.WriteRdl(rdlWriter);

            if (_Filters != null)
				_Filters.WriteRdl(rdlWriter);

        }
        
        /// <summary>
		  /// Updates both the name and the display name
        /// </summary>
		internal override void SyncNames(SyncType type)
		{
			// Both names are set from the same resolved value. Display-name registration is done
			// with ClsCompliant off, as in the DisplayName setter.
			_Name = ResolveNames(type);
            OwnerReport.ClsCompliant = false;
            _DisplayName = ResolveNames(type);
            OwnerReport.ClsCompliant = true;
		}

		/// <summary>
		/// update the owner for an item that has been created
		/// differntly then intended, this is real ugly, but it works
		/// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            //Update the parents first
            base.UpdateOwner(ownerReport);

            if (_Fields != null)
                _Fields.UpdateOwner(ownerReport);

            if (_Filters != null)
                _Filters.UpdateOwner(ownerReport);

            _Query.UpdateOwner(ownerReport);
        }

        
        /// <summary>
		/// Update the owner reference on all of the items that we own including
		/// butnot limit to report items parameters etc..
		/// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            if (_Fields != null)
			    this.Fields.UpdateNamedReferences();
            
            if ( _Query != null )
                this.Query.UpdateNamedReferences();
            
            if (_Filters != null)
			    this.Filters.UpdateNamedReferences();
            
        }
        private void UpdateDataSetNameInDataRegions(string oldName)
        {
            foreach (IReportLink item  in OwnerReport.ReportItemsAggrDict.Values)
            {

                if (item is DataRegion && ((DataRegion)item).DataSetName == oldName)
                    ((DataRegion)item).DataSetName = _Name;
            }
        }

        /// <summary>
		/// Put in a contraint for testing
		/// </summary>
		protected override void DEBUGConstraint()
		{
			System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();

			string called = trace.GetFrame(1).GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + called);
         }

        /// <summary>
        /// Returns true if the dataset is used, either in a datarigion or a textbox
        /// written to cover the RDL pre clone restructure
        /// </summary>
        /// <returns></returns>
        public bool IsDataSetUsed()
        {
            // A single data set counts as used even if no item references it.
            if (OwnerReport.DataSets.Count == 1)
            {// if there is only one then it has to be used somewhere
                // even if it is the DEFAULT dataset
                return true;
            }

            if (IsDataSetUsedInReportItems(this, OwnerReport.Body.ReportItems))
            {
                return true;
            }
            if (OwnerReport.PageHeader != null)
            {
                if (IsDataSetUsedInReportItems(this, OwnerReport.PageHeader.ReportItems))
                {
                    return true;
                }
            }
            if (OwnerReport.PageFooter != null)
            {
                if (IsDataSetUsedInReportItems(this, OwnerReport.PageFooter.ReportItems))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Recursively goes through all of the ReportItems wihin the specified 
        /// collection to see if the specified dataset has been used
        /// </summary>
        internal bool IsDataSetUsedInReportItems(DataSet dataSet, ReportItems rptItems)
        {
            if (rptItems == null)
            {// if there is no collection, then obviously we would not use the dataset in the collection
                return false;
            }
            foreach (ReportItem ri in rptItems)
            {
                if (ri is DataRegion)
                {// if the reportItem is a data region, we must check to see if the dataset is being used
                    if (((DataRegion)ri).DataSetName == dataSet.Name)
                    {
                        return true;
                    }
                }
                else if (ri is Textbox)
                {// if it is a textbox we must check to see if the dataset is referenced in the Expression
                    // A textbox counts only through the single data set name its expression
                    // reports.
                    if (((Textbox)ri).DataSetName() == dataSet.Name)
                    {
                        return true;
                    }
                }
                else if (ri is Rectangle)
                {// Recursively calling this method for a rectangle - since it can also have fields being used
                    // that are part of a dataset.
                    if (IsDataSetUsedInReportItems(dataSet, ((Rectangle)ri).ReportItems))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private delegate Exception GetDataDelegate();
        private Exception GetDataImpl()
        {
            try
            {
                // Holding _gettingDataLock means a concurrent fetch or invalidation cannot swap or
                // dispose _msDataSet between the staleness check and the reload.
                lock (_gettingDataLock)
                {
                    // Cached rows are reused only while the report parameters referenced by the
                    // query give the same values as at the last fetch. A changed value marks the
                    // cache stale, and that disposes the old result.
                    Dictionary<string, List<object>> newParams = BuildParamValues();
                    if (HasLatestData)
                    {
                        if (!ValuesMatch(_paramValues, newParams))
                        {
                            HasLatestData = false;
                        }
                    }

                    if (!HasLatestData)
                    {
                        // The new snapshot is stored before every reload so the next call
                        // compares against the values this fetch used. If the fetch throws,
                        // the snapshot is kept anyway and the stale flag stays set, so the
                        // next call retries.
                        _paramValues = newParams;

                        if (_msDataSet != null)
                        {
                            _msDataSet.Dispose();
                            _msDataSet = null;
                        }

                        if (_customGettingDataHandler == null)
                        {
                            _msDataSet = DataAccessEngineImpl.Instance.GetDataForDataSet(this);
                        }
                        else
                        {
                            _msDataSet = _customGettingDataHandler(this);
                        }

                        // A null result leaves HasLatestData false, so the next call fetches again
                        // instead of caching "no data". The setter throws when asked for true with
                        // no data set, so this order matters.
                        HasLatestData = (_msDataSet != null);
                    }
                }
                return null;
            }
            catch(Exception e)
            {
                return e;
            }
        }

        private static void AddExpressionParameterValues(Expression expr, Dictionary<string, List<object>> paramValues)
        {
            foreach (ObjectDependency dependency in expr.ObjectDependencyList)
            {
                // A parameter named in both the command text and a query parameter is recorded
                // once; the first occurrence wins. Parameters not found in the report are skipped,
                // so they never affect cache invalidation.
                if (dependency.Type == ReportElementType.ReportParameter && !paramValues.ContainsKey(dependency.Name))
                {
                    ReportParameter reportParam = expr.OwnerReport.ReportParameters.FindBy(dependency.Name) as ReportParameter;
                    if (reportParam != null)
                    {
                        List<object> paramValue = new List<object>();
                        // The chosen values are copied into a new list so the snapshot is not
                        // aliased to the parameter's own collection.
                        paramValue.AddRange(reportParam.ChosenValue);
                        paramValues.Add(dependency.Name, paramValue);
                    }
                }
            }
        }

        public Dictionary<string, List<object>> BuildParamValues()
        {
            Dictionary<string, List<object>> paramValues = new Dictionary<string, List<object>>();

            AddExpressionParameterValues(this.Query.CommandText, paramValues);

            foreach (QueryParameter queryParam in this.Query.QueryParameters)
            {
                AddExpressionParameterValues(queryParam.Value, paramValues);
            }

            return paramValues;
        }

        /// <summary>
        /// Compares parameter snapshots as sets of values per name, ignoring order. For example
        /// {"P":[1,2]} matches {"P":[2,1]}. A null old snapshot matches an empty new one, so a
        /// query with no parameters keeps its first fetch cached.
        /// </summary>
        public static bool ValuesMatch(Dictionary<string, List<object>> oldParams, Dictionary<string, List<object>> newParams)
        {
            if (oldParams == null && newParams != null && newParams.Count == 0)
            {
                return true;
            }
            else if (oldParams == null || newParams == null)
            {
                return false;
            }
            else if (oldParams.Count != newParams.Count)
            {
                return false;
            }

            foreach (string key in oldParams.Keys)
            {
                if (!newParams.ContainsKey(key))
                {
                    return false;
                }

                List<object> oldParamValues = oldParams[key];
                List<object> newParamValues = newParams[key];

                if (oldParamValues.Count != newParamValues.Count)
                {
                    return false;
                }

                // Checking in both directions plus the count check above catches most differences.
                // Duplicates can still slip through: [1,1,2] and [1,2,2] have equal counts and
                // each value is contained in the other list.
                foreach (object value in oldParamValues)
                {
                    if (!newParamValues.Contains(value))
                    {
                        return false;
                    }
                }

                foreach (object value in newParamValues)
                {
                    if (!oldParamValues.Contains(value))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public System.Data.DataSet GetData()
        {
            Exception ex = GetDataImpl();
            if( ex != null)
            {
                throw ex;
            }
            // Returns the field rather than a local result, so a concurrent invalidation can make
            // this null or disposed by the time the caller uses it.
            return _msDataSet;
        }

        /// <summary>
        /// This method will asynchronously setup the DataTable for the specified dataset.
        /// Use this method instead of the GetData when you don't know how long it might take
        /// to retrieve the data.
        /// </summary>
		public IAsyncResult BeginGetData(AsyncCallback callback, object state)
		{
			// The delegate is created once in the constructor, so BeginInvoke and the matching
			// EndInvoke in EndGetData use the same instance, as the APM pattern requires.
			return _gettingDataHandler.BeginInvoke(callback, state);
		}

        /// <summary>
        /// This cancels the GetData method indiscriminately
        /// </summary>
		public void CancelGetData()
		{
            // Only sets the flag; nothing in this class reads it during GetDataImpl, so any
            // stopping depends on whoever checks GetDataCancelled.
            _getDataCancelled = true;
		}

        /// <summary>
        /// This method will setup the DataTable for the specified dataset - 
        /// exception if one occurs.
        /// </summary>
		public System.Data.DataSet EndGetData(IAsyncResult asyncResult)
		{
			Exception ex = _gettingDataHandler.EndInvoke(asyncResult);

            if (ex != null)
            {
                throw ex;
            }
            return _msDataSet;
        }

        private void HandleDataDisposed(object sender, EventArgs e)
        {
            HasLatestData = false;
        }

        public void UpdateFields()
        {
            DataAccessEngineImpl.Instance.UpdateDataSetFieldsCollection(this);
        }
            
    }

    [Serializable]
    public sealed class DataSetReference: ReportLink
    {
        private string _DataSetName;
        private string _ValueField;
        private string _LabelField;

        public DataSetReference(Report r, ReportLink p, string dataSetName, string valueField):base(r, p)
        {
            _LabelField = string.Empty;
            _DataSetName = dataSetName;
            _ValueField = valueField;
        }

        internal DataSetReference(Report r, ReportLink p):base(r, p)
        {
            _LabelField = string.Empty;
            _DataSetName = string.Empty;
            _ValueField = string.Empty;
        }

        internal DataSetReference()
        {
            _LabelField = string.Empty;
            _DataSetName = string.Empty;
            _ValueField = string.Empty;
        }
        
        /// <summary>
		/// This loads from the rdl into the class
		/// </summary>
		internal DataSetReference(Report r, ReportLink p, XmlNode xNode):base(r, p)
		{
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element) continue;

                switch (xNodeLoop.Name)
                {
                    case "DataSetName":
                        _DataSetName = xNodeLoop.InnerText.Trim();
                        break;
                    case "ValueField":
                        _ValueField = xNodeLoop.InnerText.Trim();
                        break;
                    case "LabelField":
                        _LabelField = xNodeLoop.InnerText.Trim();
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }

            if (string.IsNullOrEmpty(_DataSetName))
            {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("DataSetName", this.GetType().Name);
            }
            if (string.IsNullOrEmpty(_ValueField))
            {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("ValueField", this.GetType().Name);
            }
		}

		public string DataSetName
		{
			get { return  _DataSetName; }
			set 
			{
				_DataSetName = value; 
				OnPropertyChanged("DataSetName");
			}
		}

		public string ValueField
		{
			get { return  _ValueField; }
			set 
			{
				_ValueField = value; 
				OnPropertyChanged("ValueField");
			}
		}

		public string LabelField
		{
			get { return  _LabelField; }
			set 
			{
				_LabelField = value;
				OnPropertyChanged("LabelField");
			}
		}

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            rdlWriter.WriteElementString("DataSetName", _DataSetName);
            rdlWriter.WriteElementString("ValueField", _ValueField);
            if (!string.IsNullOrEmpty(_LabelField))
                rdlWriter.WriteElementString("LabelField", _LabelField);
        }

    }

    /// <summary>
	/// Strongly Typed Collection for DataSet Class
	/// </summary>
    public sealed class DataSets : ReportLinkCollection<DataSet>
    {
        public DataSets(Report r, ReportLink p)
            : base(r, p)
        {
        }

        public DataSets(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }

        protected override DataSet CreateItem(Report r, IReportLink p, System.Xml.XmlNode xNode)
        {
            return new DataSet(r, p, xNode);
        }

        public DataSet this[string name]
        {
            get
            {
                return find(name);
            }
            set
            {
                // The setter only performs a lookup and discards the assigned value.
                find(name);
            }
        }

        /// <summary>
        /// override the Remove to put in verification that the DataSet is not being used in a DataRegion
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // Logs a message for each data region still using the data set, but still removes it.
            string dataSetName = this[index].Name;
            foreach (IReportLink item in OwnerReport.ReportItemsAggrDict.Values)
            {
                if (item is DataRegion && ((DataRegion)item).DataSetName == dataSetName)
                    RDLExceptionHelper.NameUsedMessage("DataSet", this[index].DisplayName, ((DataRegion)item).DisplayName);
            }
            
            base.RemoveItem(index);
            ValidateTextboxes();
        }

        internal void ValidateTextboxes()
        {
            foreach (IReportLink item in OwnerReport.ReportItemsDict.Values)
            {
                if (item is Textbox)
                {
                    switch (((Textbox)item).Value.SubType)
                    {
                        case ExpressionSubType.Text:
                            break;
                    }
                }
            }
        }

        private DataSet find(string name)
        {

            foreach (DataSet ds in this)
            {
                // Lookup ignores case and uses the current UI culture's comparison rules, so the
                // result can vary with culture.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(ds.Name, name, System.Globalization.CompareOptions.IgnoreCase) == 0)
                {
                    return ds;
                }
            }

            return null;
        }

        // both of the following are internal since we do not want the user to be adding nodes out of context -
        // only the report should be able to do this.
        internal DataSet Add(string displayname, string rdlname, string dataSourceName, string commandText, System.Data.CommandType commandType)
        {
            DataSet newDs = new DataSet(OwnerReport, this, displayname, rdlname, dataSourceName, commandText, commandType);
            // Items.Add skips the collection's insert hooks. The name is registered by the Name
            // setter only if the new data set has a parent.
            Items.Add(newDs);
            return newDs;
        }

        internal DataSet Add(XmlNode xNode)
        {
            DataSet newDs = new DataSet(OwnerReport, this, xNode);
            Items.Add(newDs);
            return newDs;
        }
    }
}
