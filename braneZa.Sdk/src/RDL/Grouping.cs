/*
 * Models a report grouping: its name and display name, group expressions, optional label, page
 * breaks, filters, parent-group expression, custom properties and data element metadata. It is
 * built either from arguments or from an RDL XML node. Each constructor then finds the innermost
 * data region above it and adds itself to that region's GroupingList, unless the owner is the
 * clone or factory report. Name and DisplayName changes go through the owner report's name
 * resolving or renaming in the GroupingDataset category, and SyncNames keeps the region's list in
 * step with those names. WriteRdl emits the element, and Clone, UpdateOwner and
 * UpdateNamedReferences carry their operation to each child that exists.
 */
using System;
using System.ComponentModel;
using System.Xml;
using TorriRa.BusinessLayer.Report;
using BL = TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    [Serializable]
    public sealed class Grouping : ReportLink, IIdentifiable, BL.IRdlBase, INotifyPropertyChanged
	{
		private string _Name;
		// elements
		private Expression _Label;
		private bool _PageBreakAtStart;
		private bool _PageBreakAtEnd;
		private CustomProperties _CustomProperties;
		private Filters _Filters;
		private Expression _Parent;
		/// <summary>
		/// The last Parent source that was accepted and announced; Parent_PropertyChanged restores
		/// it when a change has to be undone.
		/// </summary>
		private string _ParentSource;
		// extended metadata
		private string _DataElementName;
		private string _DataCollectionName;
		private BL.DataElementOutputNormal _DataElementOutput;
		private GroupExpressions _GroupExpressions;
		private string _DisplayName;
		/// <summary>
		/// The innermost data region found at construction; SyncNames uses its GroupingList without
		/// a null check.
		/// </summary>
		private DataRegion _ParentDataRegion;

		/// <summary>
		/// Used by Clone: the default name and empty group expression are placeholders that Clone
		/// overwrites, and because the owner is the clone report, no name registration or region
		/// registration happens.
		/// </summary>
		private Grouping(Report r, IReportLink p) : this(r, p, "Grouping", ExpressionFactory.CreateExpression(""))
		{
			 
		}

        public Grouping(Report r, IReportLink p, string name, Expression groupExpression) : base(r, p)
		{
			// Name is assigned before NameNeedResolving is raised, so outside the clone and
			// factory reports it goes through RenameElement with a null old name.
			this.Name = name;
			_GroupExpressions = new GroupExpressions(r, this, groupExpression);
			
			// The flag is raised only around the DisplayName assignment, so the display name goes
			// through ResolveElementName, whose returned string may differ from the one given; the
			// flag is lowered right after.
			Report.NameNeedResolving = true;
			this.DisplayName = _Name;
			Report.NameNeedResolving = false;

			_ParentDataRegion = RDLUtil.InnerMostDataRegion(ParentElement);
			if (_ParentDataRegion != null)
            {
                // Groupings owned by the clone or factory report are not added to the region's
                // GroupingList.
                if (OwnerReport != Report.ReportForClone && OwnerReport != Report.ReportForFactory)
                {
				    _ParentDataRegion.GroupingList.Add(this);
                }
            }
		}

		/// <summary>
		/// Grouping for RDL string
		/// </summary>
		/// <param name="r">Report</param>
		/// <param name="p">Parent ReportLink calling this constructor</param>
		/// <param name="xNode">XmlNode with definition of Grouping</param>
		public Grouping(Report r, ReportLink p, XmlNode xNode) : base(r, p)
		{
			// Name is the only attribute kept; any other attribute goes to
			// ProcessUnknownAttribute.
			foreach(XmlAttribute xAttr in xNode.Attributes)
			{
				switch(xAttr.Name)
				{
					case "Name":
						Name = xAttr.Value.Trim();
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
						case "Label":
                            Label.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
							break;
						case "GroupExpressions":
							_GroupExpressions = new GroupExpressions(r, this, xNodeLoop);
							break;
						case "PageBreakAtStart":
							PageBreakAtStart = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
							break;
						case "PageBreakAtEnd":
							PageBreakAtEnd = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
							break;
						case "CustomProperties":
							_CustomProperties = new CustomProperties(r, this, xNodeLoop);
							break;
						case "Filters":
							_Filters = new Filters(r, this, xNodeLoop);
							break;
						case "Parent":
							// Parent is assigned through the private setter, which records the
							// source and subscribes the change handler.
							Parent = new Expression(OwnerReport, this, xNodeLoop.InnerText.Trim(), ExpressionType.Variant);
							break;
						case "DataElementName":
							DataElementName = xNodeLoop.InnerText.Trim();
							break;
						case "DataCollectionName":
							DataCollectionName = xNodeLoop.InnerText.Trim();
							break;
						case "DataElementOutput":
							DataElementOutput = RDLUtil.ConvertToEnum<BL.DataElementOutputNormal>(xNodeLoop);
							break;
						case "DisplayName":
						// The display name is accepted with or without the nds prefix.
						case "nds:DisplayName":
							DisplayName = xNodeLoop.InnerText.Trim();
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}
				}
			}
			#region Required Element Checks
			if (_Name == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Name", this.GetType().Name);
			}
			if (_GroupExpressions == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("GroupExpressions", this.GetType().Name);
			}
			#endregion
			// When no DisplayName element was given, it falls back to the name through the
			// DisplayName setter and its name handling.
			if (_DisplayName == null)
			{
				DisplayName = _Name;
			}	 
			_ParentDataRegion = RDLUtil.InnerMostDataRegion(ParentElement);
			if (_ParentDataRegion != null)
			{
                if (OwnerReport != Report.ReportForClone && OwnerReport != Report.ReportForFactory)
                {
				    _ParentDataRegion.GroupingList.Add(this);
                }
			}
		}

		private void Parent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Source")
            {
                // A parent-group change is published only when there is exactly one group
                // expression. Otherwise the sender is reset, without raising its events again, to
                // the last published source of the Parent, or to empty if there is none.
                if ((GroupExpressions != null) && (GroupExpressions.Count == 1))
                {
                    // The stored source is what a later rejected change returns to; for example,
                    // with Parent at "=A" and two group expressions, setting it to "=B" puts it
                    // back to "=A".
                    _ParentSource = _Parent.Source;
                    this.OnPropertyChanged("Parent");
                }
                else
                {
                    ((Expression)sender).IgnorePropertyChanges = true;
                    if (_Parent != null)
                    {
                        ((Expression)sender).SetSourceAndValidate(_ParentSource);
                    }
                    else
                    {
                        ((Expression)sender).SetSourceAndValidate(string.Empty);
                    }
                    ((Expression)sender).IgnorePropertyChanges = false;
                }
            }

		}

		#region Properties
		/// <summary>
		/// Name of the Grouping
		/// </summary>
		public string Name
		{
			get {return _Name; }
			set				
			{

				// Setting the same name does nothing; a new name is checked for CLS compliance
				// before any name registration.
				if (_Name  != value)
				{
					// Check CLS
					ClsCompliantIdentifier.Check(value);

                    // Clone and factory groupings store the name as given. While NameNeedResolving
                    // is set, the report may return an adjusted name, which is the one kept.
                    // Otherwise the report is told the old and new names, and the given value is
                    // kept.
                    if (OwnerReport == Report.ReportForClone || OwnerReport == Report.ReportForFactory)
                    {
                        _Name = value;
                    }
                    else if (Report.NameNeedResolving)
					{       
						_Name = OwnerReport.ResolveElementName(GlobalNameCategory.GroupingDataset, value, this, true);
                    }
                    else
                    {
                        OwnerReport.RenameElement(GlobalNameCategory.GroupingDataset, _Name, value, this);
                        _Name = value;
                    }

                    OnPropertyChanged("Name");
				}
			}
		}

		public string DisplayName
		{
			get	{return _DisplayName; }
			set				
			{
				if(_DisplayName != value)
				{
                    // ClsCompliant is set to true again once the update finishes, whatever it was
                    // before.
                    OwnerReport.ClsCompliant = false; // Turn off CLS checking: DisplayName does not need to be CLS

                    // The three branches match those of Name, applied to the display name in the
                    // same GroupingDataset category.
                    if (OwnerReport == Report.ReportForClone || OwnerReport == Report.ReportForFactory)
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
		}

		internal bool HasLabel
		{
			get	{ return _Label != null; }
		}

		/// <summary>
		/// Optional Label for the Grouping.
		/// </summary>
		public Expression Label
		{
			get 
			{ 
				if (_Label == null)
				{
					_Label = new Expression(OwnerReport, this, "", ExpressionType.String); 
				}
				return _Label; 
			}		
		}

		/// <summary>
		/// GroupExpression required Expression such as ProductID
		/// </summary>
		public GroupExpressions GroupExpressions
		{
			get {return _GroupExpressions; }
		}

		/// <summary>
		/// Opional flag to signify a Page Break at the start of the Grouping.  Valid values are
		/// "true" or "false".
		/// </summary>
		public bool PageBreakAtStart
		{
			get {return _PageBreakAtStart; }
			set				
			{
				if (_PageBreakAtStart != value)
				{
					// Inside a Matrix a change is dropped with no notification, so reading the
					// property back shows the old value.
					if (RDLUtil.ItemIsIn<Matrix>(this) == false)
					{
						_PageBreakAtStart = value;
						OnPropertyChanged("PageBreakAtStart");
					}
				}
			}
		}

		/// <summary>
		/// Optional flag to signify a Page Break at the end of the Group.  Default is false.
		/// </summary>
		public bool PageBreakAtEnd
		{
			get {return _PageBreakAtEnd; }
			set				
			{
				if (_PageBreakAtEnd != value)
				{
					// Same Matrix rule as PageBreakAtStart.
					if (RDLUtil.ItemIsIn<Matrix>(this) == false)
					{
						_PageBreakAtEnd = value;
						OnPropertyChanged("PageBreakAtEnd");
					}
				}
			}
		}

		/// <summary>
		/// Optional CustomProperties
		/// </summary>
		public CustomProperties Custom
		{
			get 
			{ 
				if (_CustomProperties == null)
				{
					_CustomProperties = new CustomProperties(OwnerReport, this); 
				}
				return _CustomProperties; 
			}
		}

		/// <summary>
		/// Optional Filters
		/// </summary>
		public Filters Filters
		{
			get {return _Filters; }
		}

		/// <summary>
		/// Optional Expression that represents the Parent Group
		/// </summary>
		public Expression Parent
		{
			get 
			{						
				// The lazy default goes through the private setter, so even an empty Parent has
				// the change handler attached.
				if (_Parent == null)
				{
					Parent = new Expression(OwnerReport, this, "", ExpressionType.Variant);					
				}
				return _Parent; 
			}
			private set
			{
				// _ParentSource starts at the new expression's source, so a rejected edit has a
				// value to return to.
				_Parent = value;
				_ParentSource = value.Source;

				_Parent.PropertyChanged += new PropertyChangedEventHandler(Parent_PropertyChanged);
			}
		}

		/// <summary>
		/// Optional DataElementName which defaults to the Name
		/// </summary>
		public string DataElementName
		{
			get 
			{ 
				// The default is copied from _Name on first read and then kept, so a later rename
				// does not change it; for a grouping named "Group1" it reads "Group1". Once read,
				// WritePropertyRDL emits it because the field is no longer null.
				if (_DataElementName == null)
				{
					_DataElementName = _Name;
				}
				return _DataElementName; 
			}
			set
			{
				if (_DataElementName != value)
				{
					_DataElementName = value;
					OnPropertyChanged("DataElementName");
				}
			}
		}

		/// <summary>
		/// Optional DataCollectionName which defaults to the DataElementName + "_Collection"
		/// </summary>
		public string DataCollectionName
		{
			get 
			{ 
				// Built from DataElementName on first read, so "Group1" gives "Group1_Collection";
				// like DataElementName it is cached and then written out.
				if (_DataCollectionName == null)
				{
					_DataCollectionName = DataElementName + "_Collection";
				}
				return _DataCollectionName; 
			}
			set
			{
				if (_DataCollectionName != value)
				{
					_DataCollectionName = value;
					OnPropertyChanged("DataCollectionName");
				}
			}
		}

		/// <summary>
		/// Optional DataElementOutput
		/// </summary>
		public BL.DataElementOutputNormal DataElementOutput
		{
			get 
			{
				return _DataElementOutput; 
			}
			set
			{
				if (_DataElementOutput != value)
				{
					_DataElementOutput = value;
					OnPropertyChanged("DataElementOutput");
				}
			}
		}
		#endregion

		#region Methods

        public override void WriteRdl(XmlTextWriter rdlWriter)
		{
			DEBUGConstraint();
			// Nothing is written when IsDefault reports true or there are no group expressions;
			// the element name comes from the type, Grouping.
			if (! IsDefault() && this.GroupExpressions != null && this.GroupExpressions.Count > 0)
			{
				rdlWriter.WriteStartElement(this.GetType().Name);
				// Properties go first because the Name attribute must be written while the start
				// tag is still open, before any child element.
				WritePropertyRDL(rdlWriter);
				WriteElementRDL(rdlWriter);
				rdlWriter.WriteEndElement();
			}
		}
		
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			// Optional elements appear only when they hold a non-default value: a non-empty label
			// or parent, true page breaks, non-empty data names, and an output other than Output.
			// DisplayName is always written, with the report's NDSNamespace string put in front of
			// the element name.
			rdlWriter.WriteAttributeString("Name", _Name);
			if (_Label != null  && ! string.IsNullOrEmpty(_Label.Source))
			{
				rdlWriter.WriteElementString("Label", _Label.Source);
			}
			if (_PageBreakAtStart)
			{
				rdlWriter.WriteElementString("PageBreakAtStart", RDLUtil.ToString(_PageBreakAtStart));
			}
			if (_PageBreakAtEnd)
			{
				rdlWriter.WriteElementString("PageBreakAtEnd", RDLUtil.ToString(_PageBreakAtEnd));
			}
			if (_Parent != null  && ! string.IsNullOrEmpty(_Parent.Source))
			{
				rdlWriter.WriteElementString("Parent", _Parent.Source);
			}
			if (!string.IsNullOrEmpty(_DataElementName))
			{
				rdlWriter.WriteElementString("DataElementName", _DataElementName);
			}
			if (!string.IsNullOrEmpty(_DataCollectionName))
			{
				rdlWriter.WriteElementString("DataCollectionName", _DataCollectionName);
			}
			if (_DataElementOutput != BL.DataElementOutputNormal.Output)
			{
				rdlWriter.WriteElementString("DataElementOutput", RDLUtil.ToString(_DataElementOutput));
			}
			rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "DisplayName", _DisplayName);
		}

		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			if (_CustomProperties != null)
			{
				_CustomProperties.WriteRdl(rdlWriter);
			}
			if (_Filters != null)
			{
				_Filters.WriteRdl(rdlWriter);
			}
			// GroupExpressions is written unconditionally and last, after custom properties and
			// filters.
			_GroupExpressions.WriteRdl(rdlWriter);
		}

		#endregion

		internal override void SyncNames(SyncType type)
		{
			// The grouping leaves the region's list before its names are resolved and, for Resolve
			// and Add, joins it again afterward, so the list holds it under its final names.
			if (type == SyncType.Remove)
			{
				_ParentDataRegion.GroupingList.Remove(this);
			}
			if (type == SyncType.Resolve)
			{
				if (_ParentDataRegion.GroupingList.Contains(this))
				{
					_ParentDataRegion.GroupingList.Remove(this);
				}
			}
			// ClsCompliant is true while Name is resolved and false while DisplayName is resolved,
			// matching the checks the two setters apply, and it is left true at the end.
			OwnerReport.ClsCompliant = true;

			_Name = ResolveNames(type);

			OwnerReport.ClsCompliant = false;

			_DisplayName = ResolveNames(type);

			OwnerReport.ClsCompliant = true;
			if (type == SyncType.Resolve)
			{
				_ParentDataRegion.GroupingList.Add(this);
			}
			if (type == SyncType.Add)
			{
				_ParentDataRegion.GroupingList.Add(this);
			}
		}

        internal override object Clone(BL.IReportLink parentLink)
        {
            DEBUGConstraint();
            // The private constructor gives a placeholder grouping under the clone report; fields
            // are then copied directly, so no renaming, Matrix check or notification runs.
            Grouping g = new Grouping(Report.ReportForClone, parentLink);
            g = (Grouping)base.Clone(g);

            if (_Label != null)
                g._Label = (Expression)_Label.Clone(g);

            g._PageBreakAtStart = _PageBreakAtStart;
            g._PageBreakAtEnd = _PageBreakAtEnd;

            if (_CustomProperties != null)
                g._CustomProperties = (CustomProperties)_CustomProperties.Clone(g);
            if (_Filters != null)
                g._Filters = (Filters)_Filters.Clone(g);
            if (_Parent != null)
                g.Parent = (Expression)_Parent.Clone(g);

            g._DataElementName = _DataElementName;
            g._DataCollectionName = _DataCollectionName;
            g._DataElementOutput = _DataElementOutput;

            // required!
            g._GroupExpressions = (GroupExpressions)_GroupExpressions.Clone(g);

            // Names are copied last and straight into the fields, replacing the placeholder name
            // without registering it with any report.
            g._DisplayName = _DisplayName;
            g._Name = _Name;
            return g;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            // _GroupExpressions is passed on unconditionally; the other children are passed on
            // only when they have been created.
            _GroupExpressions.UpdateOwner(ownerReport);
            if (_CustomProperties != null)
                _CustomProperties.UpdateOwner(ownerReport);
            if (_Filters != null)
                _Filters.UpdateOwner(ownerReport);
            if (_Label != null)
                _Label.UpdateOwner(ownerReport);
            if (_Parent != null)
                _Parent.UpdateOwner(ownerReport);
        }


        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // Fields are tested first so that the lazy getters for Label, Parent and Custom do not
            // create empty objects here.
            if (_Label != null)
                Label.Validate(true);   // update: validate with recursive=true
            if (_Parent != null)
                Parent.Validate(true);   // update: validate with recursive=true
            if (_GroupExpressions != null)
                GroupExpressions.UpdateNamedReferences();
            if (_CustomProperties != null)
                Custom.UpdateNamedReferences();
            if (_Filters != null)
                Filters.UpdateNamedReferences();
        }

        protected override void DEBUGConstraint()
        {
            // Unlike Filter, this traces every call, clones included, naming the caller from the
            // stack frame one level up.
            string callingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() +
                " called by " + callingMethod);
        }

	}
}
