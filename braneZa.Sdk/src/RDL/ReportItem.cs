using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.ComponentModel;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL 1.0: The ReportItem element acts a substitution group for Rectangle, Textbox,  Image, line, subreport, and dataregion.
    /// </summary>
    [Serializable]
    public abstract class ReportItem : ReportLink, BusinessLayer.Report.IPersistible
    {
        #region Field
        private string _Name;      // string => A string value that uniquely names an element in the report.
        private Style _Style;
        private Action _Action;
        private bool _ActionEnabled;
        private RDLSize _Top;        // Location of top-left corner of item, relative to top-left of body. Default = 0pt
        private RDLSize _Left;       // Location of top-left corner of item, relative to left of body. Default = 0pt
        private RDLSize _HeightActual;     // Size of item in the vertical dimension; cannot be negative. This value will be the actual string in the rdl file which may be empty          
        private RDLSize _Height;     // Size of item in the vertical dimension; cannot be negative. This value will be the value used in the engine
        private RDLSize _WidthActual;      // Size of item in the horizontal dimension; cannot be negative. This value will be the actual string in the rdl file which may be empty 
        private RDLSize _Width;      // Size of item in the horizontal dimension; cannot be negative. This value will be the value used in the engine
        private bool _WidthEnabled;   // Indicating whether Width is enabled or not
        private int _ZIndex;           // default = 0 A non-negative integer indicating the relative order in which ReportItems are drawn if they overlap one another. 
        private Visibility _Visibility; // Rules for how reportitem appears when rendered
        private Expression _ToolTip;        // Tool-tip to display. Default: none
        private bool _ToolTipEnabled;       // Is ToolTip turn on or not
        private Expression _Label;
        private bool _LabelEnabled;       // Is lable turn on or not
        private string _LinkToChild;       // string => A string value that uniquely names an element in the report.
        private bool _LinkToChildEnabled; // Is LinksToChild turn on or not
        private Expression _Bookmark;       // Defines this ReportItem as the start of a new named section in a report.
        private bool _BookmarkEnabled;       // Is bookmark turn on or not
        private string _RepeatWith;         // string => A string value that uniquely names an element in the report.
        private bool _RepeatWidthEnabled;    // Is RepeatWidth turn on or not
        private CustomProperties _CustomProperties;
        private string _DataElementName;
        private bool _DataElementNameEnabled; // Is data element name turn on or not
        private BusinessLayer.Report.DataElementOutputBase _DataElementOutput;
        private bool _DataElementOutputEnabled; // Is data element output controller turned on or not
        private Guid _ObjectId; // The Nds ObjectId of a chart
        private string _MetaDataString; // The Nds MetaData of a chart
        private BusinessLayer.Repository.IMetaDataProperties _MetaData; // The NdsMetaData of a chart interpreted as a MetaDataProperties
        private string _DisplayName;
        #endregion

        #region Property
        /// <summary>
        /// The name of an element in the report
        /// </summary>
        public string ProtectedName
        {
            get { return _Name; }
            protected set { _Name = value; }
        }
        
        /// <summary>
        /// The name of an element in the report
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name == value)
                    return;

                // The identifier check runs before any registration, so a rejected value leaves
                // both the field and the report's name registry untouched.
                ClsCompliantIdentifier.Check(value);

                GlobalNameCategory globalCategory = (this is DataRegion ? GlobalNameCategory.DataRegion : GlobalNameCategory.ReportItem);
                // Clone and factory reports skip name registration; the value is stored as given,
                // with no uniqueness check against other elements.
                if (this.OwnerReport == Report.ReportForClone || this.OwnerReport == Report.ReportForFactory)
                    _Name = value;
                else if (Report.NameNeedResolving)
                    _Name = OwnerReport.ResolveElementName(globalCategory, value, this, true);
                else
                {
                    // The rename is registered with the owner report before the field changes, so
                    // the old name is still known when the registry entry is replaced.
                    OwnerReport.RenameElement(globalCategory, _Name, value, this);
                    _Name = value;
                }

                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The DisplayName of an element in the report
        /// </summary>
        protected internal string ProtectedDisplayName
        {
            get { return _DisplayName; }
            protected set { _DisplayName = value; }
        }

        /// <summary>
        /// The DisplayName of an element in the report
        /// </summary>
        public virtual string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                if (_DisplayName == value)
                    return;

                GlobalNameCategory globalCategory = (this is DataRegion ? GlobalNameCategory.DataRegion : GlobalNameCategory.ReportItem);


                // ClsCompliant is cleared while the display name is resolved and set back to true
                // afterwards. A display name need not be a CLS-compliant identifier, while Name
                // must be.
                OwnerReport.ClsCompliant = false;
                if (this.OwnerReport == Report.ReportForClone || this.OwnerReport == Report.ReportForFactory)
                    _DisplayName = value;
                else if (Report.NameNeedResolving)
                    _DisplayName = OwnerReport.ResolveElementName(globalCategory, value, this, false);
                else
                {
                    if (this is Textbox)
                    {
                        // While the Textbox rename flag is set, the requested value is replaced by
                        // a default name generated from it, so the item never takes the literal
                        // value.
                        if (Textbox._NeedRenameTextBox)
                        {
                            value = OwnerReport.CreateDefaultElementName(GlobalNameCategory.ReportItem, value);
                        }
                    }

                    OwnerReport.RenameElement(globalCategory, _DisplayName, value, this);
                    _DisplayName = value;
                }

                OnPropertyChanged("DisplayName");
                OwnerReport.ClsCompliant = true;
            }
        }

        /// <summary>
        /// map to reportItem.Style
        /// </summary>
        public bool HasStyle
        {
            get
            {
                return !(_Style == null);
            }
        }
        public Style Style
        {
            get
            {
                if (_Style == null)
                    _Style = new Style(this.OwnerReport, this);
                return _Style;
            }
        }

        /// <summary>
        /// map to reportItem.Action
        /// </summary>
        public bool HasAction
        {
            get
            {
                return !(_Action == null);
            }
        }
        public Action Action
        {
            get
            {
                if (_Action == null)
                    _Action = new Action(this.OwnerReport, this);
                return _Action;
            }
            set
            {
                _Action = value;
                OnPropertyChanged("Action");
            }
        }

        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool ActionEnabled
        {
            get { return _ActionEnabled; }
            protected set { _ActionEnabled = value; }
        }

        /// <summary>
        /// The Top position for a report item
        /// </summary>
        public RDLSize Top
        {
            get 
            {
                if (_Top == null)
                {
                    // Setting through the private setter also hooks PropertyChanged, so later
                    // edits to the size raise "Top" on this item.
                    this.Top = new RDLSize(OwnerReport, "0 pt");
                }
                return _Top; 
            }
            private set 
            {
                _Top = value;
                _Top.PropertyChanged += (s, e) =>
                    {OnPropertyChanged("Top");};
            }
        }

        /// <summary>
        /// The Left position for a report item
        /// </summary>
        public RDLSize Left
        {
            get 
            {
                if (_Left == null)
                {
                    this.Left = new RDLSize(OwnerReport, "0 pt");
                }
                return _Left; 
            }
            private set 
            { 
                _Left = value;
                _Left.PropertyChanged += 
                    (s, e) => { OnPropertyChanged("Left"); };
            }
        }

        /// <summary>
        /// The height of the reportitem
        /// </summary>
        public RDLSize Height
        {
            get
            {
                if (_Height == null)
                {
                    this.Height = new RDLSize(OwnerReport, "0in");
                }

                // With no explicit height, the item fills its container from its own Top downward.
                // Matrix and Table keep their stored height and are never resized from the
                // container.
                if (_HeightActual == null)
                {
                    // Every read re-imports the container height, so the returned value follows
                    // changes to the container or to Top.
                    if (!(this is Matrix) && !(this is Table))
                        _Height.Import(GetContainerHeight());
                }
                else
                {
                    // An explicit height is re-imported on each read. _HeightActual is the value
                    // written to the file, and _Height is the value the engine uses.
                    if (!(this is Matrix) && !(this is Table))
                        _Height.Import(_HeightActual);
                }
                return _Height; 
            }
            private set 
            {
                if (value != null)
                {
                    _Height = value;
                    // Only a non-null size is hooked. Assigning null leaves the current size and
                    // its handler in place.
                    _Height.PropertyChanged += new PropertyChangedEventHandler(HeightPropertyChanged);
                }
            }
        }

        internal void SetToContainerHeight()
        {
            if (this is Textbox)
            {
                // This applies only to a Textbox whose container is a one-item container. It is
                // pinned to the container's top-left corner and given the remaining height.
                if (ParentElement != null && ParentElement.ParentElement is RDLOneItemContainer)
                {
                    this.Left.Inches = 0;
                    this.Top.Inches = 0;
                    // _Height is used directly, so it must already exist, which happens after
                    // Height has been read at least once.
                    _Height.Import(GetContainerHeight());
                }
            }
        }

        /// <summary>
        /// The Width of the ReportItem
        /// </summary>
        public RDLSize Width
        {
            get
            {
                if (_Width == null)
                {
                    this.Width = new RDLSize(OwnerReport, "0in");
                }

                // Unlike Height, an explicit width is not re-imported on read, so _Width keeps
                // whatever was last imported or set.
                if (_WidthActual == null)
                {
                    if (!(this is Matrix) && !(this is Table))
                        _Width.Import(GetContainerWidth());
                }
                return _Width; 
            }
            private set 
            {
                if (value != null)
                {
                    _Width = value;
                    _Width.PropertyChanged += new PropertyChangedEventHandler(WidthPropertyChanged);
                }
            }
        }

        internal void SetToContainerWidth(RDLSize width)
        {
            if (this is Textbox)
            {
                if (ParentElement != null && ParentElement.ParentElement is RDLOneItemContainer)
                {
                    this.Left.Inches = 0;
                    this.Top.Inches = 0;
                    // Only the inch value is copied, so the unit of _Width stays as it was.
                    _Width.Inches = width.Inches;
                }
            }
        }

        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool WidthEnabled
        {
            get { return _WidthEnabled; }
            protected set { _WidthEnabled = value; }
        }

        /// <summary>
        /// The Z-order position for the reportitem
        /// </summary>
        public int ZIndex
        {
            get { return _ZIndex; }
            set
            {
                // Zero is accepted; only negative values throw. The zero default is never written
                // to RDL.
                if (value < 0)
                    throw new InvalidDataException("Only positive integer allowed");

                if (_ZIndex != value)
                {
                    this._ZIndex = value;
                    OnPropertyChanged("ZIndex");
                }
            }
        }

        /// <summary>
        /// The Visibility Element
        /// </summary>
        public Visibility Visibility
        {
            get 
            {
                if (_Visibility == null)
                {
                    this.Visibility = new Visibility(OwnerReport, this);
                }
                return _Visibility; 
            }
            private set 
            {
                _Visibility = value;
                _Visibility.PropertyChanged += 
                    (s, e) => {OnPropertyChanged("Visibility");};
            }
        }

        /// <summary>
        /// Tool-tip to display. Default: none
        /// </summary>
        public Expression ToolTip
        {
            get
            {
                if (_ToolTip == null)
                {
                    _ToolTip = new Expression(OwnerReport, this, "", BusinessLayer.Report.ExpressionType.String);
                    _ToolTip.ParentElement = this;
                }
                    
                return _ToolTip;
            }
        }

        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool ToolTipEnabled
        {
            get { return _ToolTipEnabled; }
            protected set { _ToolTipEnabled = value; }
        }

        internal bool HasLabel
        {
            get
            {
                return !(_Label == null);
            }
        }

        /// <summary>
        /// Label to display next to or in place of a ReportItem
        /// </summary>
        public Expression Label
        {
            get 
            {
                if (_Label == null)
                {
                    _Label = new Expression(OwnerReport, this, "", BusinessLayer.Report.ExpressionType.String);
                    _Label.ParentElement = this;
                }
                return _Label; 
            }
        }

        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool LabelEnabled
        {
            get { return _LabelEnabled; }
            protected set { _LabelEnabled = value; }
        }

        /// <summary>
        /// The ReportItem name in a SubReport to use as the child ReportItem
        /// </summary>
        public string LinkToChild
        {
            get { return _LinkToChild; }
            set 
            {
                if (_LinkToChild != value)
                {
                    _LinkToChild = value;
                    OnPropertyChanged("LinkToChild");
                }
            }
        }

        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool LinkToChildEnabled
        {
            get { return _LinkToChildEnabled; }
            protected set { _LinkToChildEnabled = value; }
        }

        /// <summary>
        /// Defines this ReportItem as the start of a new named section in a report.
        /// </summary>
        public Expression Bookmark
        {
            get 
            {
                if (_Bookmark == null)
                {
                    _Bookmark = new Expression(OwnerReport, this, "", BusinessLayer.Report.ExpressionType.String);
                    _Bookmark.ParentElement = this;
                }
                return _Bookmark;
            }
        }
        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool BookmarkEnabled
        {
            get { return _BookmarkEnabled; }
            protected set { _BookmarkEnabled = value; }
        }

        /// <summary>
        /// The ReportItem in a SubReport to use as the child ReportItem
        /// </summary>
        public string RepeatWith
        {
            get { return _RepeatWith; }
            set
            {
                if (_RepeatWith != value)
                {
                    _RepeatWith = value;
                    OnPropertyChanged("RepeatWith");
                }
            }
        }

        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool RepeatWidthEnabled
        {
            get { return _RepeatWidthEnabled; }
            protected set { _RepeatWidthEnabled = value; }
        }

        /// <summary>
        /// Custom properties
        /// </summary>
        public CustomProperties Custom
        {
            get { return _CustomProperties; }
        }

        private bool _CustomEnabled = true;

        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool CustomEnabled
        {
            get { return _CustomEnabled; }
            protected set { _CustomEnabled = value; }
        }

        /// <summary>
        /// Sets name of item when output to XML (overrides the Name)
        /// </summary>
        public string DataElementName
        {
            get
            {
                // Until a value is set, the getter falls back to the current Name and stores it,
                // so later renames no longer flow through.
                if (_DataElementName == null)
                    _DataElementName = _Name;
                return _DataElementName;
            }
            set 
            {
                if (_DataElementName == value)
                    return;

                ClsCompliantIdentifier.Check(value);
                
                _DataElementName = value;
                OnPropertyChanged("DataElementName");
            }
        }

        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool DataElementNameEnabled
        {
            get { return _DataElementNameEnabled; }
            protected set { _DataElementNameEnabled = value; }
        }

        /// <summary>
        /// The output control of DataElements
        /// </summary>
        public BusinessLayer.Report.DataElementOutputBase DataElementOutput
        {
            get { return _DataElementOutput; }
            set 
            {
                if (_DataElementOutput != value)
                {
                    _DataElementOutput = value;
                    OnPropertyChanged("DataElementOutput");
                }
            }
        }

        /// <summary>
        /// activate the Get/Set property
        /// </summary>
        public bool DataElementOutputEnabled
        {
            get { return _DataElementOutputEnabled; }
            protected set { _DataElementOutputEnabled = value; }
        }

        /// <summary>
        /// The Nds ObjectId of a chart
        /// </summary>
        public Guid ObjectId
        {
            get { return _ObjectId; }
            set
            {
                if (_ObjectId != value)
                {
                    _ObjectId = value;
                    OnPropertyChanged("ObjectId");
                }
            }
        }

        /// <summary>
        /// The Nds MetaData of a chart
        /// </summary>
        public BusinessLayer.Repository.IMetaDataProperties MetaData
        {
            get
            {
                if (_MetaData == null)
                {
                    // The metadata is built lazily from the string read out of the RDL. Once
                    // built, changes to _MetaDataString have no effect.
                    _MetaData = new SemanticEngine.MetaDataProperties(this, _MetaDataString);
                }
                return _MetaData;
            }
        }
        #endregion

        #region Constructor 
        /// <summary>
        /// maintained for use by report type
        /// </summary>
        protected internal ReportItem()
            : base()
        {
            // serialization needs the empty default constructor
            _Name = GetTag().ToLower();
        }

        /// <summary>
        /// The name is created before InitializeProperties, so derived initialisation can rely on
        /// Name and DisplayName being set.
        /// </summary>
        protected internal ReportItem(Report r, BusinessLayer.Report.IReportLink p)
            : base(r, p)
        {
            CreateDefaultName();         
            InitializeProperties();
        }

        /// <summary>
        /// Parse 
        /// </summary>
        /// <param name="r"></param>
        /// <param name="p"></param>
        /// <param name="xNode"></param>
        protected ReportItem(Report r, BusinessLayer.Report.IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            // Going through the Name setter registers the parsed name with the report, or resolves
            // it. Attributes other than Name go to ProcessUnknownAttribute.
            foreach (XmlAttribute xA in xNode.Attributes)
            {
                switch (xA.Name)
                {
                    case "Name":
                        Name = (xA.Value);                        
                        break;

                    #region Not Expecting others
                    default:
                        ProcessUnknownAttribute(xA);
                        break;

                        #endregion
                }
            }

            InitializeProperties();
        }
        
        /// <summary>
        /// Defir in derived type
        /// </summary>
        protected abstract void InitializeProperties();
        #endregion

        #region Methods
        /// <summary>
        /// create default name
        /// </summary>
        protected virtual void CreateDefaultName()
        {
            // This variation allows rendering to have images names not based on the generated report names
            if (this.OwnerReport == Report.ReportForFactory)
                _Name = this.GetType().Name + "1";            
            else if (this.OwnerReport == Report.ReportForClone)
                _Name = string.Empty;
            else
                _Name = OwnerReport.CreateDefaultElementName(GlobalNameCategory.ReportItem, this.GetTag().ToLower() + "1", this, true);

            // The display name starts equal to the generated name.
            _DisplayName = _Name;            
        }

        protected virtual void HeightPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If a line then no limit cause I am going to set if CanGrow is turn on cause it is use for size determination later
            if ((this is Line) || ((this._Height.Inches != 0) || this._HeightActual != null))
            {
                this._HeightActual = _Height;
            }            

            if (this is Textbox)
            {
                if (ParentElement == null || !(ParentElement.ParentElement is RDLOneItemContainer))
                {
                    // With both CanGrow and CanShrink set, the height snaps to the content height.
                    // The inequality test stops re-entry, because Import raises this handler
                    // again.
                    if (((Textbox)this).CanGrow && ((Textbox)this).CanShrink)
                    {
                        double rHeight = this.Height.Points;
                        double rContentHeight = ((Textbox)this).ContentHeight.Points;
                        if (rHeight != rContentHeight)
                            this.Height.Import(((Textbox)this).ContentHeight);
                    }

                    // Resize textbox if overflow by giving rest of container size
                    if (ParentElement != null && ParentElement.ParentElement != null)
                    {
                        ReportLink rl = (ReportLink)ParentElement.ParentElement;
                        if (rl is Body)
                        {
                            // This problem should already be fixed but just in case; don't want to resize body
                            if ((this.Height.Points + this.Top.Points) > ((Body)rl).Height.Points)
                                this.Height.Import(((Body)rl).Height - this.Top);
                        }
                        else if (rl is PageHeaderOrFooter)
                        {
                            if ((this.Height.Points + this.Top.Points) > ((PageHeaderOrFooter)rl).Height.Points)
                                this.Height.Import(((PageHeaderOrFooter)rl).Height - this.Top);
                        }
                    }
                }
            }

            OnPropertyChanged("Height");
        }

        protected virtual void WidthPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If a line then no limit cause I am going to set if CanGrow is turn on cause it is use for size determination later
            if ((this is Line) || ((this._Width.Inches != 0) || this._WidthActual != null))
            {
                this._WidthActual = _Width;
            }

            OnPropertyChanged("Width");

            // A width change re-measures the textbox content and resets its height to the default
            // height, which in turn raises HeightPropertyChanged.
            if (this is Textbox)
            {
                ((Textbox)this).ContentHeight.Import(((Textbox)this).TextBoxContentHeight());
                
                Height.Points = ((Textbox)this).GetDefaultHeight().Points;
            }
        }
        #endregion

        /// <summary>
        /// clone the reportitem
        /// </summary>
        /// <param name="reportLink"></param>
        /// <returns></returns>
        internal virtual object Clone(BusinessLayer.Report.IReportLink reportLink, BusinessLayer.Report.IReportLink parentLink)
        {
            // Cloning runs twice: first into the consumer report with its container, then from
            // that container into the final result. ParentElement has to be set before base.Clone.
            DEBUGConstraint();

            // Clone happens twice - 1st is to clone into the new consumer report with the container and the 2nd is to clone from the consumer report container to final result
            // Size/Position object don't clone for the 1st clone and reset Owner from other
            reportLink.ParentElement = parentLink;
            
            ReportItem c = (ReportItem)base.Clone(reportLink);
            if (_Style != null)
                c._Style = (Style)_Style.Clone(c);
            if (_Action != null)
                c._Action = (Action)_Action.Clone(c);

            // Sizes are imported into the clone's own lazily created RDLSize objects rather than
            // shared, so the clone's change handlers stay attached to the clone.
            if (_Top != null)
                c.Top.Import(this._Top);
            if (_Left != null)
                c.Left.Import(_Left);
            // The actual sizes are copied before Height and Width are imported. Otherwise the
            // import would promote a container-derived size to an explicit one, or leave it unset.
            c._HeightActual = _HeightActual; 
            c._WidthActual = _WidthActual;
            if (_Height != null)
                c.Height.Import(_Height);
            if (_Width != null)
                c.Width.Import(_Width);
            c._ZIndex = _ZIndex;
            if (_Visibility != null)
                c.Visibility = (Visibility)_Visibility.Clone(c);
            if (_ToolTip != null)
                c._ToolTip = (Expression)_ToolTip.Clone(c);
            if (_Label != null)
                c._Label = (Expression)_Label.Clone(c);
            c._LinkToChild = _LinkToChild;
            if (_Bookmark != null)
                c._Bookmark = (Expression)_Bookmark.Clone(c);
            c._RepeatWith = _RepeatWith;
            if (_CustomProperties != null)
                c._CustomProperties = (CustomProperties)_CustomProperties.Clone(c);
            c._DataElementName = _DataElementName;
            c._ObjectId = _ObjectId;
            // The metadata object is shared with the clone, not copied.
            c._MetaData = _MetaData;
            c._MetaDataString = _MetaDataString;
            return c;
        }

        protected void ParseReportItemElements(XmlNode xNodeLoop)
        {
            switch (xNodeLoop.Name)
            {
                // Processed elements for a reportitem
                case "Style":
                    _Style = new Style(OwnerReport, this, xNodeLoop);
                    break;
                case "Top":
                    Top.Import(new RDLSize(OwnerReport, xNodeLoop));
                    break;
                case "Left":
                    Left.Import(new RDLSize(OwnerReport, xNodeLoop));
                    break;
                case "Height":
                    // The raw value is kept for writing back. Table and Matrix do not import it
                    // here; only their unit is taken, after the switch.
                    _HeightActual = new RDLSize(OwnerReport, xNodeLoop);
                    // For other items the value is imported into the engine size as well, which
                    // raises the change handler.
                    if (!(this is Table) && !(this is Matrix)) // Because a size is not specify will default to container width in Get/Set
                        Height.Import(new RDLSize(OwnerReport, xNodeLoop));                    
                    break;
                case "Width":
                    _WidthActual = new RDLSize(OwnerReport, xNodeLoop);
                    if (!(this is Table) && !(this is Matrix)) // Because a size is not specify will default to container width in Get/Set
                        Width.Import(new RDLSize(OwnerReport, xNodeLoop));                    
                    break;
                case "Action":
                    _Action = new Action(OwnerReport, this, xNodeLoop);
                    break;
                case "Visibility":
                    // Parsed visibility goes through the property setter so the clone keeps
                    // raising "Visibility" changes.
                    Visibility = new Visibility(OwnerReport, this, xNodeLoop);
                    break;
                case "ToolTip":
                    ToolTip.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                    break;
                case "ZIndex":
                    // ZIndex is stored directly, bypassing the setter's non-negative check and
                    // change notification.
                    _ZIndex = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                    break;
                case "Label":
                    Label.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                    break;
                case "LinkToChild":
                    _LinkToChild = xNodeLoop.InnerText.Trim();
                    break;
                case "Bookmark":
                    Bookmark.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                    break;
                case "RepeatWith":
                    _RepeatWith = xNodeLoop.InnerText.Trim();
                    break;
                case "CustomProperties":
                    _CustomProperties = new CustomProperties(OwnerReport, this, xNodeLoop);
                    break;
                case "DataElementName":
                    // The setter applies the CLS identifier check to the parsed DataElementName.
                    DataElementName = xNodeLoop.InnerText.Trim();
                    break;
                case "DataElementOutput":
                    _DataElementOutput = RDLUtil.ConvertToEnum<BusinessLayer.Report.DataElementOutputBase>(xNodeLoop);
                    break;
                case "ObjectId":
                case "nds:ObjectId":
                    // new Guid throws FormatException if the text is not a valid GUID.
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

                #region Not Expecting others
                default:
                    this.ProcessUnknownElement(xNodeLoop);
                    break;

                #endregion
            }

            if ((this is Table) || (this is Matrix))
            {
                if (xNodeLoop.Name == "Height")
                    Height.UnitType = _HeightActual.UnitType;
                else if (xNodeLoop.Name == "Width")
                    Width.UnitType = _WidthActual.UnitType;
            }
        }

        public void DeleteWidth()
        {
            _WidthActual = null;
        }

        public void DeleteHeight()
        {
            _HeightActual = null;
        }

        /// <summary>
        /// If remove change to a textBox and if still in a OneItemContainer
        /// </summary>
        private void ProcessSource()
        {
            // When the source container is a one-item container, the item is replaced by a fresh
            // default textbox rather than removed, so the container is never left empty.
            ReportItems r = (ReportItems)this.ParentElement;
            if (r != null && (r.ParentElement is RDLOneItemContainer))
            {
                Textbox t = (Textbox)ReportItemFactory.CreateReportItem(BusinessLayer.Report.ReportItemType.TextBox);
                t.Name = OwnerReport.DefaultName(BusinessLayer.Report.IdentifiableKeyType.Name, BusinessLayer.Report.IdentifiableElementType.Textbox);
                t.DisplayName = OwnerReport.DefaultName(BusinessLayer.Report.IdentifiableKeyType.DisplayName, BusinessLayer.Report.IdentifiableElementType.Textbox);
                    ((RDLOneItemContainer)r.ParentElement).ReportItem = t;
                    ((RDLOneItemContainer)r.ParentElement).SignalItemChange();
            }
            else
                ((ReportLinkCollection<ReportItem>)this.ParentElement).Remove(this);
        }

        /// <summary>
        /// Move reportitem to a different container
        /// </summary>
        /// <param name="reportItemContainer"></param>
        /// <returns>if return OneItemContainer that call would need to delete it (it had already been removed) here</returns>
        public ReportItem MoveTo(BusinessLayer.Report.IReportItemContainer reportItemContainer)
        {
            ReportLink rL = reportItemContainer as ReportLink;
            // If the container is null, rL is null, and the dereference that follows depends on
            // WriteArgumentNullMessage throwing.
            if (reportItemContainer == null)
                RDLExceptionHelper.WriteArgumentNullMessage("MoveTo", this.GetType().Name);

            // Moving into a container that is no longer in its parent list is an internal error.
            if (rL.ParentElement is IList && !((IList)rL.ParentElement).Contains(rL))
            {
                LOGGER.Error(string.Format("MoveTo(): reportItemContainer no longer belongs to a report...?!"));
                throw new RDLException("RDLEngine.Error.InternalError");
            }

            ReportItem ri = null;
            ReportItems riT = (ReportItems)this.ParentElement;
            // Placement rules are checked before the item is taken out of its source, so a
            // rejected move leaves the item where it was.
            CheckConstrain(reportItemContainer);

            // Items owned by the factory report have no real source container to detach from.
            if (this.OwnerReport != Report.ReportForFactory)
            {
                if (this.ParentElement != null)
                    ProcessSource();
            }
            // Give Container the reportitem if it is a OneItemContainer
            if (reportItemContainer is RDLOneItemContainer)
            {
                // The item displaced from the one-item container is detached and returned; the
                // caller is responsible for deleting it.
                RDLOneItemContainer oic = (RDLOneItemContainer)reportItemContainer;
                ri = oic.ReportItem;
                ri.ParentElement = null;
                oic.ReportItem = this;
                
                oic.SignalItemChange();
            }
            else // give the list the reportitem if a multiitem container
                ((BusinessLayer.Report.IHasReportItems)reportItemContainer).ReportItems.Add(this); // Check Add handle this.ParentElement = null; 

            return ri;
        }

        /// <summary>
        /// Enforce following constraint:
        /// Group - You can not put a subtable/matrix in side a Group that is contain in Detail
        /// </summary>
        /// <param name="reportItemContainer"></param>
        private void CheckConstrain(BusinessLayer.Report.IReportItemContainer reportItemContainer)
        {
            ReportLink rL = reportItemContainer as ReportLink;
            // The container counts as inside a group in Details when Details is four parent levels
            // up. Inside a MatrixCell, data regions are also refused.
            bool bInGroup = ((rL.ParentElement != null && rL.ParentElement.ParentElement != null && rL.ParentElement.ParentElement.ParentElement != null) &&
                rL.ParentElement.ParentElement.ParentElement.ParentElement is Details);
            
            bool bMatrix = (rL.ParentElement != null && rL.ParentElement.ParentElement is MatrixCell);

            if (bInGroup || bMatrix)
            {
                if (this is DataRegion)
                    RDLExceptionHelper.WriteNoDataRegionsAllowedMessage(this.GetType().Name);
            }
        }

        /// <summary>
        /// This returns false only for a Chart without a matching label. Otherwise it ensures a
        /// Label holding DisplayName exists and returns true.
        /// </summary>
        internal bool HasItemLabel()
        {
            bool bReturn = false;
            if (HasLabel && !string.IsNullOrEmpty(this.Label.Source) && (Label.Source == DisplayName))
                bReturn = true;
            else if (this is Chart)
                bReturn = false;
            else
            {
                if (_Label == null)
                    _Label = new Expression(OwnerReport, this, DisplayName, BusinessLayer.Report.ExpressionType.Variant);
                else
                    _Label.SetSourceAndValidate(DisplayName);
                    
                bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// Get the default value for a ReportItem which is based on the ReportItem Container
        /// </summary>
        /// <returns></returns>
        private RDLSize GetContainerHeight()
        {
            RDLSize h = new RDLSize();
            if (this.ParentElement == null || this.ParentElement.ParentElement == null)
                return h;

            ReportLink rl = (ReportLink)this.ParentElement.ParentElement;
            // If the container's own parent is an empty collection, the container is treated as
            // detached and the size is zero.
            if (rl.ParentElement is ICollection && ((ICollection)rl.ParentElement).Count == 0)
                return h;

            if (rl is RDLOneItemContainer)
                h = ((RDLOneItemContainer)rl).Height;
            else if (rl is List)
                h = ((List)rl).Height;
            else if (rl is Rectangle)
                h = ((Rectangle)rl).Height;
            else if (rl is Body)
                h = ((Body)rl).Height;
            else if (rl is PageHeaderOrFooter)
                h = ((PageHeaderOrFooter)rl).Height;

            // The available height is the container height minus Top. For example, a 5in body with
            // Top at 1.5in gives 3.5in.
            return h - Top;
        }

        private RDLSize GetContainerWidth()
        {
            RDLSize w = new RDLSize();
            if (this.ParentElement == null || this.ParentElement.ParentElement == null)
                return w;

            ReportLink rl = (ReportLink)this.ParentElement.ParentElement;
            if (rl.ParentElement is ICollection && ((ICollection)rl.ParentElement).Count == 0)
                return w;

            if (rl is RDLOneItemContainer)
                w = ((RDLOneItemContainer)rl).Width;
            else if (rl is List)
                w = ((List)rl).Width;
            else if (rl is Rectangle)
                w = ((Rectangle)rl).Width;
            else if (rl is Body)
                w = ((Body)rl).Width;
            else if (rl is PageHeaderOrFooter)
                w = ((PageHeaderOrFooter)rl).Width;

            // The available width is the container width minus Left. For example, an 8in body with
            // Left at 2in gives 6in.
            return w - Left;
        }
        /// <summary>
        /// Write properties specific for the reportitem
        /// </summary>
        /// <param name="rdlWriter"></param>
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            rdlWriter.WriteAttributeString("Name", _Name);
            if (this.Top.Points != 0)
                rdlWriter.WriteElementString("Top", RDLUtil.ToString(_Top));
            if (this.Left.Points != 0)
                rdlWriter.WriteElementString("Left", RDLUtil.ToString(_Left));
            // A Textbox inside a one-item container never writes its size, because the size comes
            // from the container.
            if (!(this is Textbox) || ParentElement == null || !(ParentElement.ParentElement is RDLOneItemContainer))
            {
                // Height is written only when it was explicit. Container-derived heights are left
                // out so they can be derived again on load.
                if (_HeightActual != null) // Because a size is not specify will default to container width in Get/Set
                    rdlWriter.WriteElementString("Height", RDLUtil.ToString(_Height));
            }
            if (!(this is Textbox) || ParentElement == null || !(ParentElement.ParentElement is RDLOneItemContainer))
            {
                // Width also needs WidthEnabled, unlike Height.
                if (_WidthEnabled && _WidthActual != null) // Because a size is not specify will default to container width in Get/Set
                    rdlWriter.WriteElementString("Width", RDLUtil.ToString(_Width));
            }
            if (this.ZIndex != 0)
                rdlWriter.WriteElementString("ZIndex", RDLUtil.ToString(_ZIndex));
            if (_ToolTipEnabled && _ToolTip != null && !string.IsNullOrEmpty(_ToolTip.Source))
                rdlWriter.WriteElementString("ToolTip", _ToolTip.Source);
            if (_LabelEnabled && _Label != null && !string.IsNullOrEmpty(_Label.Source))
                rdlWriter.WriteElementString("Label", _Label.Source);
            if (_LinkToChildEnabled && this.LinkToChild != null && this.LinkToChild != "")
                rdlWriter.WriteElementString("LinkToChild", _LinkToChild);
            if (_BookmarkEnabled && _Bookmark != null && !string.IsNullOrEmpty(_Bookmark.Source))
                rdlWriter.WriteElementString("Bookmark", _Bookmark.Source);
            if (_RepeatWidthEnabled && this.RepeatWith != null && this.RepeatWith != "")
                rdlWriter.WriteElementString("RepeatWith", _RepeatWith);
            // DataElementName is written only when it differs from Name, because on read a missing
            // value falls back to Name.
            if (_DataElementNameEnabled && this.DataElementName != null && this.DataElementName != this.Name)
                rdlWriter.WriteElementString("DataElementName", _DataElementName);
            if (_DataElementOutputEnabled && this.DataElementOutput != BusinessLayer.Report.DataElementOutputBase.Auto)
                rdlWriter.WriteElementString("DataElementOutput", RDLUtil.ToString(_DataElementOutput));
            
            if (_ObjectId != Guid.Empty)
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "ObjectId", RDLUtil.ToString(this.ObjectId));
            if (_MetaData != null || _MetaDataString != null)
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "MetaData", this.MetaData.Xml);

            // DisplayName is always written, even when it equals Name.
            rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "DisplayName", this.DisplayName);
        }

        /// <summary>
        /// Write UPDATED RDL for reportitem object back to file (called by recursion through the report)
        /// </summary>
        /// <param name="rdlWriter"></param>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_ActionEnabled && _Action != null)
                _Action.WriteRdl(rdlWriter);
            if (_Visibility != null)
                _Visibility.WriteRdl(rdlWriter);

            if (this._Style != null)
                _Style.WriteRdl(rdlWriter);
            if (_CustomEnabled && this._CustomProperties != null)
                _CustomProperties.WriteRdl(rdlWriter);
        }

        internal override void SyncNames(SyncType type)
        {
            // The Name is resolved under CLS-compliant rules and the display name without them,
            // and the flag ends at true.
            OwnerReport.ClsCompliant = true;
            _Name = base.ResolveNames(type);
            
            OwnerReport.ClsCompliant = false;
            _DisplayName = base.ResolveNames(type);
            OwnerReport.ClsCompliant = true;
        }
        /// <summary>
        /// Change/Set report
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);

            if (_Style != null)
                _Style.UpdateOwner(ownerReport);
            if (_Action != null)
                _Action.UpdateOwner(ownerReport);
            if (_Visibility != null)
                _Visibility.UpdateOwner(ownerReport);
            if (_Label != null)
                _Label.UpdateOwner(ownerReport);
            if (_Bookmark != null)
                _Bookmark.UpdateOwner(ownerReport);
            if (_CustomProperties != null)
                _CustomProperties.UpdateOwner(ownerReport);
            if (_ToolTip != null)
                _ToolTip.UpdateOwner(ownerReport);
        }
        /// <summary>
        /// FixUp names because of object duplication
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            // Only the first replacement matching the old RepeatWith name is applied.
            if (!string.IsNullOrEmpty(_RepeatWith))
                foreach (BusinessLayer.Report.ObjectReplacement repl in OwnerReport.ObjectReplacementList)
                    if (repl.type == BusinessLayer.Report.ReportElementType.ReportItem && repl.oldName.Equals(this._RepeatWith))
                    {
                        this.RepeatWith = repl.newName;
                        break; // We done
                    }

            if (_ToolTip != null)
                _ToolTip.Validate(true);
            if (_Label != null)
                _Label.Validate(true);
            if (_Bookmark != null)
                _Bookmark.Validate(true);
            if (_Style != null)
                this.Style.UpdateNamedReferences();
            if (_Action != null)
                _Action.UpdateNamedReferences();
            // Reading Visibility creates it if missing, so this test is always true.
            if (this.Visibility != null)
                this.Visibility.UpdateNamedReferences();
            if (_CustomProperties != null)
                this.Custom.UpdateNamedReferences();
        }

        /// <summary>
        /// Display in app's Output what method is entering. To locate ReportItem constraint
        /// </summary>
        protected override void DEBUGConstraint()
        {
            // Frame 1 is the immediate caller of this method.
            String sMethod = (new StackTrace()).GetFrame(1).GetMethod().Name;
            Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + sMethod);
        }
    }
}
