/*
 * Models a rectangle container report item for RDL, built either empty or by parsing an existing
 * XML node, with two page-break flags and an optional nested ReportItems collection. Writing, name
 * syncing, key lookup, cloning, owner updates and named-reference updates each run the base
 * ReportItem step first, then pass on to the nested collection when it exists. Code that reads
 * _ReportItems directly treats null as having no children, while the public getter creates an
 * empty collection on first read.
 */
#region Using directives

using System;
using System.Xml;

#endregion

namespace TorriRa.RDL
{
    [Serializable] 
    public sealed class Rectangle : ReportItem, TorriRa.BusinessLayer.Report.IHasReportItems, IRdlGrouping, System.ICloneable, TorriRa.BusinessLayer.Report.IRdlBase
    {
        #region Rectangle Specific
        private ReportItems _ReportItems;
        private bool _PageBreakAtStart;
        private bool _PageBreakAtEnd;

        // Constructor used when creating a new one
        public Rectangle(Report r, TorriRa.BusinessLayer.Report.IReportLink p) : base(r,p)
        {
        }

        // Constructor used when parsing an existing RDL
        public Rectangle(Report r, TorriRa.BusinessLayer.Report.IReportLink p, XmlNode xNode) : base(r,p,xNode)
        {
            // Only element children are considered, and any element not handled here goes to the
            // shared ReportItem parser, so common properties and rectangle-specific ones can
            // appear in any order.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;

                switch (xNodeLoop.Name)
                {
                    case "PageBreakAtStart":
                        // Assigning through the property means a true value raises a change
                        // notification even while parsing.
                        this.PageBreakAtStart = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "PageBreakAtEnd":
                        this.PageBreakAtEnd = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "ReportItems":
                        // If the node holds more than one ReportItems element, the last one parsed
                        // replaces the earlier ones.
                        _ReportItems = new ReportItems(r, this, xNodeLoop);
                        break;
                    default:
                        this.ParseReportItemElements(xNodeLoop);    // Parse the common ReportItem elements
                        break;
                }
            }
            // A rectangle with no display name in the RDL falls back to its Name.
            if (string.IsNullOrEmpty(this.ProtectedDisplayName))
            {
                this.DisplayName = this.Name;    // giving container a default displayname
            }
            return;
        }

        public bool PageBreakAtStart
        {
            get { return _PageBreakAtStart; }
            set
            {
                // The comparison keeps notifications to real changes, so setting the same value
                // twice raises nothing.
                if (_PageBreakAtStart != value)
                {
                    _PageBreakAtStart = value;
                    OnPropertyChanged("PageBreakAtStart");
                }
            }
        }
        public bool PageBreakAtEnd
        {
            get { return _PageBreakAtEnd; }
            set
            {
                if (_PageBreakAtEnd != value)
                {
                    _PageBreakAtEnd = value;
                    OnPropertyChanged("PageBreakAtEnd");
                }
            }
        }
        public ReportItems ReportItems
        {
            get {
                // Reading this getter creates an empty collection, after which WriteElementRDL
                // will also write it, since the field is no longer null.
                if (_ReportItems == null)
                {
                    _ReportItems = new ReportItems(this.OwnerReport, this);
                }
                return _ReportItems; 
            }
        }
        
        protected override void InitializeProperties()
        {
            // Action is the only one of these properties switched off for rectangles.
            ActionEnabled = false;
            BookmarkEnabled = true;
            CustomEnabled = true;
            DataElementNameEnabled = true;
            DataElementOutputEnabled = true;
            LabelEnabled = true;
            LinkToChildEnabled = true;
            RepeatWidthEnabled = true;
            ToolTipEnabled = true;
            WidthEnabled = true;
            return;
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            base.WritePropertyRDL(rdlWriter);

            // Only true flags are written; false is left out, which the parser reads back as the
            // default false.
            if (_PageBreakAtStart)
                rdlWriter.WriteElementString("PageBreakAtStart", RDLUtil.ToString(_PageBreakAtStart));
            if (_PageBreakAtEnd)
                rdlWriter.WriteElementString("PageBreakAtEnd", RDLUtil.ToString(_PageBreakAtEnd));
            return;
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            base.WriteElementRDL(rdlWriter);
            if (_ReportItems != null)
                _ReportItems.WriteRdl(rdlWriter);
            return;
        }

        internal override void SyncNames(SyncType type)
        {
            base.SyncNames(type);
            if (this._ReportItems != null)
            {
                _ReportItems.SyncNames(type);
            }
            return;
        }

        internal override TorriRa.BusinessLayer.Report.IPersistible FindBy(object key)
        {
            // The rectangle's own key is checked first, and only when it misses are the nested
            // items searched.
            TorriRa.BusinessLayer.Report.IPersistible p = base.FindBy(key);   // check against our primary key
            if (p == null && this._ReportItems != null)
                p = _ReportItems.FindBy(key);
            return p;
        }

        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink)
        {
            DEBUGConstraint();
            // A fresh rectangle tied to the clone report receives the common state from the base
            // Clone, and the rectangle-specific parts are copied after it.
            Rectangle dst = new Rectangle(Report.ReportForClone, parentLink);  // need a new ReportItem
            dst = (Rectangle) base.Clone(dst, parentLink);
            if (this._ReportItems != null)
                dst._ReportItems = (ReportItems)this._ReportItems.Clone(dst);

            // Fields are set directly, so the clone raises no change notifications.
            dst._PageBreakAtStart = this._PageBreakAtStart;
            dst._PageBreakAtEnd = this._PageBreakAtEnd;
            return dst;
        }
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            if (this._ReportItems != null)
                this._ReportItems.UpdateOwner(ownerReport);

            return;
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // The null check comes first, so this getter call never creates an empty collection.
            if (this._ReportItems != null)
                this.ReportItems.UpdateNamedReferences();
        }
        #endregion

        /// <summary>
        /// Check the internal consistency of the object.
        /// </summary>
        override protected void DEBUGConstraint()
        {
            // Frame 1 of the stack is the method that called this check, and its name goes into
            // the trace line.
            string sCaller = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine(string.Concat("Entering Check Constraint for ", GetTag(), " called by ", sCaller));
            return;
        }
    }
}
