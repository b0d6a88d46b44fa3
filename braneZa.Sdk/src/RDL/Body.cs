/*
 * Models the body region of a report: its report items, height, column count, column spacing and
 * style. A Body is built either from a height string or from a Body XML element. Parts that are
 * absent are created with defaults the first time their getter is called. Each size object's
 * change events are passed on as a change of the matching property on the body. When the report is
 * saved, Height, Columns and ColumnSpacing are written as property elements and ReportItems and
 * Style as child elements. Owner changes, name synchronisation and lookups are handed down to the
 * child containers.
 */
using System;
using System.Xml;
using Models = TorriRa.BusinessLayer.Report;
using RDL = TorriRa.RDL;

namespace TorriRa.RDL
{
    /// <summary>
    /// Describes the body of a report.
    /// </summary>
    /// <remarks>
    /// ReportItems
    /// Height
    /// Columns
    /// ColumnSpacing
    /// Style
    /// </remarks>
    public sealed class Body : ReportLink, Models.IRdlReportRegion, Models.IHasReportItems, Models.IReportItemContainer
    {
        /// <summary>
        /// Each backing field stays null until XML fills it or a getter first creates it. The
        /// write, sync and lookup methods test these fields rather than the getters, so they create
        /// nothing. Height is the exception: the writer reads it through its getter.
        /// </summary>
        private ReportItems _ReportItems;
        private RDLSize _Height;
        /// <summary>
        /// Defaults to one column, and WritePropertyRDL leaves Columns out while the value is still
        /// 1.
        /// </summary>
        private int _Columns = 1;
        private RDLSize _ColumnSpacing;
        private Style _Style;

        public Body(Report r, string height)
            : base(r, null)
        {
            // A null or empty height leaves _Height null, so a later call to the Height getter
            // supplies the 8 in default.
            if (!string.IsNullOrEmpty(height))
            {
                _Height = new RDLSize(OwnerReport, height);
                // Passes any change inside the size object on as a Height change of the body.
                _Height.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
                {
                    OnPropertyChanged("Height");
                };
            }
        }

        public Body(Report r, XmlNode xNode)
            : base(r, null)
        {
            // Read the height first
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                // Going through the Height getter first creates the default size with its change
                // relay, then overwrites its inches with the parsed value. If there are several
                // Height elements, the last one wins.
                if (xNodeLoop.Name == "Height")
                {
                    RDLSize rSize = new RDLSize(r, xNodeLoop);
                    Height.Inches = rSize.Inches;
                }
            }
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element) // Ignore comments
                    continue;

                switch (xNodeLoop.Name)
                {
                    // Height was already handled in the first pass.
                    case "Height":
                        continue;
                    case "ReportItems":
                        _ReportItems = new ReportItems(r, this, xNodeLoop);
                        break;
                    case "Columns":
                        // This goes through the Columns setter, so a value outside 1 to 1000
                        // throws while the XML is being read.
                        Columns = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                        break;
                    case "ColumnSpacing":
                        this._ColumnSpacing = new RDLSize(r, xNodeLoop);
                        // Passes changes inside the spacing object on as a ColumnSpacing change of
                        // the body.
                        this._ColumnSpacing.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
                        {
                            OnPropertyChanged("ColumnSpacing");
                        };
                        break;
                    case "Style":
                        _Style = new Style(r, this, xNodeLoop);
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
            // _Height can still be null here only when no Height element was found, because the
            // first pass assigns it through the getter.
            if (_Height == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Height", this.GetType().Name);
        }

        #region Public Properties

        /// <summary>
        /// Container for report items that appear in the body.
        /// </summary>
        public ReportItems ReportItems
        {
            get
            {
                // The getter creates an empty container on first access, so it never returns null.
                if (_ReportItems == null)
                    _ReportItems = new ReportItems(OwnerReport, this);
                return _ReportItems;
            }
        }

        /// <summary>
        /// Height of the body.
        /// </summary>
        public RDLSize Height
        {
            get
            {
                // The first access without a height creates an 8 in size and hooks up the relay,
                // so callers never get null.
                if (_Height == null)
                {
                    _Height = new RDLSize(OwnerReport, "8 in");
                    _Height.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
                    {
                        OnPropertyChanged("Height");
                    };
                }
                return _Height;
            }
        }

        /// <summary>
        /// Number of columns the body is to be divided into.
        /// </summary>
        public int Columns
        {
            get { return _Columns; }
            set
            {
                // The equality check comes before the range test, so assigning the current value
                // raises no event. Example: setting 3 on a one-column body stores 3 and raises
                // Columns, while 0 or 1001 throws.
                if (_Columns == value)
                    return;
                if (value < 1 || value > 1000)
                {
                    throw new ArgumentOutOfRangeException("The value must be between 1 and 1000. Parameter name: Columns");
                }
                _Columns = value;
                OnPropertyChanged("Columns");
            }
        }

        /// <summary>
        /// Spacing between columns in the body.
        /// </summary>
        public RDLSize ColumnSpacing
        {
            get
            {
                if (_ColumnSpacing == null)
                {
                    // The 0.5 in default is created only on first access.
                    _ColumnSpacing = new RDLSize(OwnerReport, ".5 in");

                    _ColumnSpacing.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
                    {
                        OnPropertyChanged("ColumnSpacing");
                    };
                }
                return _ColumnSpacing;
            }
        }

        /// <summary>
        /// Style information for the body.
        /// </summary>
        public Style Style
        {
            get
            {
                if (_Style == null)
                    _Style = new Style(this.OwnerReport, this);
                return _Style;
            }
        }

        #endregion //Public Properties

        #region Non-Public Properties

        internal RDLSize Width
        {
            // The body keeps no width of its own; the owning report's width is returned.
            get { return OwnerReport.Width; }
        }

        #endregion

        #region Methods

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Height is always written; when none was read or given, the default size is used.
            rdlWriter.WriteElementString("Height", RDLUtil.ToString(Height));
            // Example: 2 columns writes a Columns element with 2, while the default of 1 writes
            // nothing.
            if (_Columns != 1)
                rdlWriter.WriteElementString("Columns", RDLUtil.ToString(_Columns));
            // Spacing is written only once it has been created, and only when its text form is not
            // exactly 0.5in.
            if (_ColumnSpacing != null && _ColumnSpacing.ToString() != "0.5in")
                rdlWriter.WriteElementString("ColumnSpacing", RDLUtil.ToString(_ColumnSpacing));
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            // Child elements are written only for containers that already exist.
            if (_ReportItems != null)
                _ReportItems.WriteRdl(rdlWriter);

            if (_Style != null)
                _Style.WriteRdl(rdlWriter);
        }
        #endregion // Methods

        #region Internal Members

        internal override void SyncNames(SyncType type)
        {
            if (_ReportItems != null)
                _ReportItems.SyncNames(type);
        }

        internal override Models.IPersistible FindBy(Object key)
        {
            // Only the report items are searched. The result is null while no items container has
            // been created.
            if (_ReportItems != null)
                return _ReportItems.FindBy(key);

            return null;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            // Traces the call before the owner is switched.
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            // The children follow the body to the new report, the style first and then the items.
            if (this._Style != null)
                this._Style.UpdateOwner(ownerReport);
            if (_ReportItems != null)
                _ReportItems.UpdateOwner(ownerReport);

        }
        #endregion

        protected override void DEBUGConstraint()
        {
            var stackTrace = new System.Diagnostics.StackTrace();
            // Frame 1 is the caller, so the trace names the method that ran this check, such as
            // UpdateOwner.
            string methodName = stackTrace.GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + methodName);

        }
    }
}
