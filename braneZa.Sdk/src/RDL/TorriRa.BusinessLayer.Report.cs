namespace TorriRa.RDL
{
	using System;
	using System.Diagnostics;
	using System.Xml;
	using TorriRa.BusinessLayer.Report; 
	
	
	#region CLASS_CustomData
	[Serializable]
	public sealed class CustomData : ReportLink 
	{
		private string	_DataSetName;
		private	DataColumnGroupings	_DataColumnGroupings;
		private	DataRowGroupings	_DataRowGroupings;
		private	DataRows			_DataRows;
		private Filters				_Filters;
		
		public CustomData(Report r, ReportLink p, string DataSetName) : base(r,p)
		{
			if (DataSetName != null && DataSetName != "")
			{
				this._DataSetName = DataSetName;
			}
		}
		
		public CustomData(Report r, ReportLink p, XmlNode xNode) : base(r,p)
		{
			foreach(XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element) 
				{
					switch (xNodeLoop.Name) 
					{
						case "DataSetName":
							_DataSetName = xNodeLoop.InnerText.Trim();
							break;
						case "Filters":
							_Filters = new Filters(r, this, xNodeLoop);
							break;
						case "DataColumnGroupings":
							_DataColumnGroupings = new DataColumnGroupings(r, this, xNodeLoop);
							break;
						case "DataRowGroupings":
							_DataRowGroupings = new DataRowGroupings(r, this, xNodeLoop);
							break;
						case "DataRows":
							_DataRows = new DataRows(r, this, xNodeLoop);
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}
				}
			}

		}
		#region Properties
		public	string		DataSetName
		{
			get {return this._DataSetName; }
			set	{this._DataSetName = value;}
		}
		
		public Filters Filters
		{
			get { return _Filters; }
		}
		
		public DataColumnGroupings	DataColumnGroupings
		{
			get {return _DataColumnGroupings; }
		}
		
		public DataRowGroupings	DataRowGroupings
		{
			get {return _DataRowGroupings; }
		}
		
		public DataRows	DataRows
		{
			get {return _DataRows; }
		}
		
		#region GETTAG
		public override string GetTag()
		{
			return "CustomData";
		}			
		#endregion
		
		#endregion

		#region THING_START_RDLXWRITE
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			rdlWriter.WriteElementString("DataSetName", RDLUtil.ToString(this.DataSetName));
		}

		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			base.WriteElementRDL(rdlWriter);
			
			if (this.Filters != null)
			{
				this.Filters.WriteRdl(rdlWriter);
			}
			if (this.DataColumnGroupings != null)
			{
				this.DataColumnGroupings.WriteRdl(rdlWriter);
			}
			if (this.DataRowGroupings != null)
			{
				this.DataRowGroupings.WriteRdl(rdlWriter);
			}
			if (this.DataRows != null)
			{
				this.DataRows.WriteRdl(rdlWriter);
			}
		}			
		#endregion
		
		#region THING_START_CLONE
		internal override object Clone(IReportLink parentLink)
		{
			CustomData		copy = new CustomData(Report.ReportForClone, (ReportLink) parentLink, this._DataSetName);
			
			if (this._Filters != null)
			{
				copy._Filters = (Filters) this._Filters.Clone(copy);
			}
			if (this._DataColumnGroupings != null)
			{
				copy._DataColumnGroupings = (DataColumnGroupings) this._DataColumnGroupings.Clone(copy);
			}
			if (this._DataRowGroupings != null)
			{
				copy._DataRowGroupings = (DataRowGroupings) this._DataRowGroupings.Clone(copy);
			}
			if (this._DataRows != null)
			{
				copy._DataRows = (DataRows) this._DataRows.Clone(copy);
			}
			
			return base.Clone(copy);
		}
		#endregion
		
		#region THING_START_NamedRef
		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences();
			
			if (!string.IsNullOrEmpty(this._DataSetName))
			{
				foreach(TorriRa.BusinessLayer.Report.ObjectReplacement oR in this.OwnerReport.ObjectReplacementList)
				{
					if (oR.type == ReportElementType.DataSet && oR.oldName.Equals(this._DataSetName))
					{
						this.DataSetName = oR.newName;
						break; 
					}
				}
			}
		}
		
		#endregion
	}
	
	
	
	#endregion
	
	#region CLASS_CustomProperties
	public sealed class CustomProperties: TorriRa.RDL.ReportLinkCollection<CustomProperty>
	{
		#region CONSTRUCTOR
		public CustomProperties(Report r, IReportLink p):base(r,p){}
		
		public CustomProperties(Report r, IReportLink p, XmlNode xNode):base(r,p, xNode){}
		#endregion		
		
		#region METHODS
		protected override CustomProperty CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			return new CustomProperty(r,p,xNode);
		}
		#endregion

        public CustomProperty Add(string name, string value)
        {
            CustomProperty newProperty = new CustomProperty(OwnerReport, this);
            newProperty.Name.SetSourceAndValidate(name);
            newProperty.Value.SetSourceAndValidate(value);
            this.Items.Add(newProperty);
            return newProperty;
        }
		
		#region THING_START_NamedRef
		internal bool Contains(string name)
		{
			foreach(CustomProperty	a in this)
			{
				if (a.Name.Source == name)
				{
					return true;
				}
			}
			
			return false;
		}
		#endregion
		
		#region THING_START_CLONE
		internal override object Clone(IReportLink parentLink)
		{
			CustomProperties		copy = new CustomProperties(Report.ReportForClone, parentLink);
			
			return	DeepClone(copy);
		}
		#endregion
	}
	#endregion
	
	#region CLASS_CustomReportItem
	[Serializable]
	public sealed class CustomReportItem : ReportItem
	{
		private string				_Type;
		private	AltReportItem		_AltReportItem;
		private	CustomData			_CustomData;
	
		public CustomReportItem(Report r, IReportLink p, string Type):base(r,p)
		{
			if (Type != null && Type != "")
			{
				this._Type = Type;
			}
		}
	
		public CustomReportItem(Report r, IReportLink p, XmlNode xNode):base(r,p,xNode)
		{
			// Iterate thru the attributes
			foreach(XmlAttribute xAttr in xNode.Attributes)
			{
				switch (xAttr.Name)
				{
					case "Name":
						this.Name = xAttr.Value;
						break;
					default:
						ProcessUnknownAttribute(xAttr);
						break;
				}
			}
		   // Iterate thru the child nodes
			foreach(XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element) 
				{
					switch(xNodeLoop.Name)
					{
						case "Type":
							this._Type = xNodeLoop.InnerText.Trim().ToString();
							break;
						case "AltReportItem":
							this._AltReportItem = new AltReportItem(r, this, xNodeLoop);		
							break;
						case "CustomData":
							this._CustomData = new CustomData(r, this, xNodeLoop);		
							break;
						default:
							ParseReportItemElements(xNodeLoop);
							break;
					}
				}
			}
			
			if (this._Type == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Type", this.GetType().Name);
			}
			
			// Setup DisplayName instance if needed
			if (string.IsNullOrEmpty(this.ProtectedDisplayName))
			{
				this.DisplayName = this.Name;
			}
		}
		
		#region Properties
		public string Type
		{
			get { return this._Type; }
			set {this._Type = value; }
		}
		#region ALTREPORTITEM
		public AltReportItem	AltReportItem
		{
			get {return this._AltReportItem; }
		}
		#endregion
		#region CUSTOMDATA
		public CustomData CustomData
		{
			get { return this._CustomData; }
		}
		#endregion
		#endregion 
    
		#region THING_START_RDLXWRITE
		protected override void	InitializeProperties()
		{
			this.ActionEnabled = false;
			this.BookmarkEnabled = false;
			this.CustomEnabled = false;
			this.DataElementNameEnabled = false;
			this.DataElementOutputEnabled = false;
			this.LabelEnabled = false;
			this.LinkToChildEnabled = false;
			this.RepeatWidthEnabled = true;
			this.ToolTipEnabled = false;
			this.WidthEnabled = true;
		}
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			base.WritePropertyRDL(rdlWriter);
			rdlWriter.WriteElementString("Type", RDLUtil.ToString(this._Type));
		}

		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			base.WriteElementRDL(rdlWriter);

			if (this._AltReportItem != null)
			{
				_AltReportItem.WriteRdl(rdlWriter);
			}
			if (this._CustomData != null)
			{
				_CustomData.WriteRdl(rdlWriter);
			}
		}			
		#endregion
		
		#region THING_START_CLONE
		internal override object Clone(IReportLink parentLink)
		{
			DEBUGConstraint();

			CustomReportItem		copy = new CustomReportItem(Report.ReportForClone, parentLink, this._Type);
			
			if (this._AltReportItem != null)
			{
				copy._AltReportItem = (AltReportItem) this._AltReportItem.Clone(copy);
			}
			if (this._CustomData != null)
			{
				copy._CustomData = (CustomData) this._CustomData.Clone(copy);
			}			

			return copy;
		}
		#endregion
		
		#region THING_START_OwnerReport
		internal override void UpdateOwner(Report ownerReport)
		{
			this.DEBUGConstraint();

            base.UpdateOwner(ownerReport);
			
			if (this._AltReportItem != null)
			{
				this._AltReportItem.UpdateOwner(ownerReport);
			}			
			if (this._CustomData != null)
			{
				this._CustomData.UpdateOwner(ownerReport);
			}			
		}
		#endregion
		
		#region THING_START_AssertDEBUG
		protected override void DEBUGConstraint()
		{
			#if DEBUG
			string	MethodName = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + MethodName);
			#endif
		}
		#endregion
		
		#region THING_START_NamedRef
		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences();
			
			if (_CustomData != null)
			{
				this._CustomData.UpdateNamedReferences();
			}
		}
		#endregion
	}
	#endregion
	
	#region CLASS_DataCell
	[Serializable]
	public sealed class DataCell : TorriRa.RDL.RDLReadOnlyCollection<DataValue>
	{
		internal DataCell(Report r, IReportLink p):base(r,p){}
		
		internal DataCell(Report r, IReportLink p, XmlNode xNode):base(r,p, xNode){}

		protected override DataValue CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			return new DataValue(r, p, xNode);
		}
		
		#region METHODS
		public DataValue Add(string value)
		{
            DataValue dataValue = new DataValue(OwnerReport, this, value);
            Items.Add(dataValue);
            return dataValue;
		}
		
		#region THING_START_CLONE
		internal override object Clone(IReportLink parentLink)
		{
			DataCell		copy = new DataCell(Report.ReportForClone, parentLink);
			
			return	DeepClone(copy);
		}
		#endregion
		
		#endregion		
	}	
	#endregion	

	#region CLASS_DataColumnGroupings
	[Serializable]
	public sealed class DataColumnGroupings: ReportLink
	{
		private	DataGroupings			_DataGroupings;
		
		#region CONSTRUCTOR
		internal DataColumnGroupings(Report r, IReportLink p):base(r,p)
		{
			this._DataGroupings = new DataGroupings(this.OwnerReport, this);
		}
		internal DataColumnGroupings(Report r, IReportLink p, XmlNode xNode):base(r, p) 
		{
			// Loop thru all the child nodes
			foreach(XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element) 
				{
					switch (xNodeLoop.Name)
					{
						case "DataGroupings":
							this._DataGroupings = new DataGroupings(r, this, xNodeLoop);
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}
				}
			}

			// Check for required properties
			if (this._DataGroupings == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("DataGroupings", this.GetType().Name);
			}
		}			
		#endregion CONSTRUCTOR
		
		#region Properties
		public	DataGroupings			DataGroupings
		{
			get {return this._DataGroupings;}
		}
		#endregion Properties

		#region THING_START_RDLXWRITE
		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			this._DataGroupings.WriteRdl(rdlWriter);
		}
		#endregion
		
		#region THING_START_CLONE
		internal override object Clone(IReportLink parentLink)
		{
			this.DEBUGConstraint();

			DataColumnGroupings		copy = new DataColumnGroupings(Report.ReportForClone, parentLink);
			
			copy._DataGroupings						= (DataGroupings) this._DataGroupings.Clone(copy);
			
			return copy;
		}
		#endregion
		#region THING_START_OwnerReport
		internal override void UpdateOwner(Report ownerReport)
		{
			this.DEBUGConstraint();

            base.UpdateOwner(ownerReport);
			this._DataGroupings.UpdateOwner(ownerReport);
		}
		#endregion
		#region THING_START_AssertDEBUG
		protected override void DEBUGConstraint()
		{
			#if DEBUG
			string	MethodName = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + MethodName);
			#endif
		}
		#endregion		
	}
	#endregion CLASS_DataColumnGroupings
	
	#region CLASS_DataGroupings
	[Serializable]
	public sealed class DataGroupings: ReportLinkCollection<DataGrouping>
	{
		#region CONSTRUCTOR
		internal DataGroupings(Report r, IReportLink p):base(r,p){}
		
		internal DataGroupings(Report r, IReportLink p, XmlNode xNode):base(r,p, xNode){}

		protected override DataGrouping CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			return new DataGrouping(r,p,xNode);
		}
		#endregion CONSTRUCTOR
		
		#region METHODS
		public DataGrouping Add(string value)
		{
            DataGrouping dataGrouping = new DataGrouping(OwnerReport, this);
            Items.Add(dataGrouping);
			
            return dataGrouping;
		}
		#region THING_START_CLONE
		internal override object Clone(IReportLink parentLink)
		{
			DataGroupings		copy = new DataGroupings(Report.ReportForClone, parentLink);
			
			return	DeepClone(copy);
		}
		#endregion
		#endregion METHODS
	}	
	#endregion CLASS_DataGroupings
}
