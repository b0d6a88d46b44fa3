/*
 * Models a list data region that repeats its contained report items, with an optional grouping and
 * sorting. The XML constructor reads Grouping in a separate first pass, then the remaining
 * children, and hands anything unrecognised to the data-region parser. Grouping and sorting are
 * created and removed through the Create and Delete methods, each raising PropertyChanged only
 * when something actually changes, while the ReportItems getter creates its collection on first
 * read. Writing, cloning, name syncing, searching and owner or reference updates all check the
 * backing fields first, so absent parts are skipped instead of created.
 */
using System;
using TorriRa.BusinessLayer.Report;
using System.Xml;
using System.Diagnostics;

namespace TorriRa.RDL
{
    /// <summary>
    /// Represents the List element.
    /// </summary>
    [Serializable]
    public sealed class List : DataRegion,
            ISortable,			// Holds sorting informatio
            IRdlGrouping,		// ability to handle groups
            IHasReportItems		// Has ReportItems
    {
        #region Fields
        private Grouping _Grouping;
        private Sorting _Sorting;
        private ReportItems _ReportItems;		// list of ReportItems (Rectangle, Image, etc)
        /// <summary>
        /// Null means unset; the property then reports "Item", and writing treats "Item" as the
        /// default.
        /// </summary>
        private string _DataInstanceName;
        private DataElementOutputNormal _DataInstanceElementOutput;
        #endregion 

        #region Constructor	
        public List(Report r, IReportLink p) :
            base(r, p)
        {
        }

        /// <summary>
        /// The first pass builds _Grouping before any other child, including ReportItems and
        /// Sorting, is parsed, whatever the element order in the XML; the second pass therefore
        /// skips Grouping.
        /// </summary>
        public List(Report r, IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
            //Need to do 'grouping'	and 'sorting'  and 'report items' first
            foreach (XmlNode xNodLoop in xNode.ChildNodes)
            {
                switch (xNodLoop.Name)
                {
                    case "Grouping":
                        _Grouping = new Grouping(r, this, xNodLoop);
                        break;
                    default:
                        break;
                }
            }

            // Handle those elements not already parsed
            foreach (XmlNode xNodLoop in xNode.ChildNodes)
            {
                if (xNodLoop.NodeType != XmlNodeType.Element)
                    continue;

                switch (xNodLoop.Name)
                {
                    case "Grouping":
                        // handled above
                        break;
                    case "DataInstanceName":
                        DataInstanceName = xNodLoop.InnerText.Trim();
                        break;
                    case "Sorting":
                        _Sorting = new Sorting(r, this, xNodLoop);
                        break;

                    case "DataInstanceElementOutput":
                        DataInstanceElementOutput = RDLUtil.ConvertToEnum<DataElementOutputNormal>(xNodLoop);
                        break;
                    case "ReportItems":
                        _ReportItems = new ReportItems(r, this, xNodLoop);
                        break;
                    default:
                        ParseDataRegionElement(xNodLoop);               // catch all
                        break;
                }
            }

            // Set the Display Name if Someone hasn't changed it
            if (String.IsNullOrEmpty(ProtectedDisplayName))
                DisplayName = Name;

        }
        #endregion

        public string DataInstanceName
        {
            get
            {
                // Example: when the XML has no DataInstanceName the field stays null, this returns
                // "Item", and WritePropertyRDL omits the element.
                if (_DataInstanceName == null)
                    return "Item";
                return _DataInstanceName;
            }

            set
            {
                if (_DataInstanceName != value)
                {
                    _DataInstanceName = value;
                    OnPropertyChanged("DataInstanceName");
                }
            }
        }
        public ReportItems ReportItems
        {
            get
            {
                // Created empty on first read. Writing and cloning test _ReportItems instead, so
                // reading this property alone is enough to make them include an empty collection.
                if (_ReportItems == null)
                    _ReportItems = new ReportItems(OwnerReport, this);
                return _ReportItems;
            }
        }

        public Grouping Grouping
        {
            get
            {
                // OK for this to be null
                return _Grouping;
            }
        }

        public Sorting Sorting
        {
            get
            {
                // OK for this to be null
                return _Sorting;
            }
        }

        public DataElementOutputNormal DataInstanceElementOutput
        {
            get
            {
                return _DataInstanceElementOutput;
            }

            set
            {
                if (_DataInstanceElementOutput != value)
                {
                    _DataInstanceElementOutput = value;
                    OnPropertyChanged("DataInstanceElementOutput");
                }
            }
        }

        protected override void InitializeProperties()
        {
            this.ActionEnabled = false;
            this.BookmarkEnabled = true;
            this.CustomEnabled = true;
            this.DataElementNameEnabled = true;
            this.DataElementOutputEnabled = true;
            this.LabelEnabled = true;
            this.LinkToChildEnabled = false;
            this.RepeatWidthEnabled = false;
            this.ToolTipEnabled = true;
            this.WidthEnabled = true;
        }

        /// <summary>
        /// Base properties are written first, then DataInstanceName and DataInstanceElementOutput
        /// only when they differ from "Item" and Output. Setting the name explicitly to "Item"
        /// therefore writes nothing, the same as leaving it unset.
        /// </summary>
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            DEBUGConstraint();
            base.WritePropertyRDL(rdlWriter);

            if (DataInstanceName != "Item")
                rdlWriter.WriteElementString("DataInstanceName", DataInstanceName);
            if (DataInstanceElementOutput != DataElementOutputNormal.Output)
                rdlWriter.WriteElementString("DataInstanceElementOutput", RDLUtil.ToString(this._DataInstanceElementOutput));
        }

        /// <summary>
        /// Child elements follow the base elements in the order ReportItems, Grouping, Sorting,
        /// each only if its field is set.
        /// </summary>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            DEBUGConstraint();
            base.WriteElementRDL(rdlWriter);
            if (this._ReportItems != null)
                this.ReportItems.WriteRdl(rdlWriter);
            if (this._Grouping != null)
                _Grouping.WriteRdl(rdlWriter);
            if (_Sorting != null)
                this.Sorting.WriteRdl(rdlWriter);
        }

        #region  Grouping & Sorting Handling

        /// <summary>
        /// If a grouping already exists it is returned unchanged and the passed name and expression
        /// are ignored; only a newly created grouping raises PropertyChanged.
        /// </summary>
        public Grouping CreateGrouping(string groupingName, Expression groupExpression)
        {
            if (this._Grouping == null)
            {
                this._Grouping = new Grouping(OwnerReport, this, groupingName, groupExpression);
                this.OnPropertyChanged("Grouping");
            }
            return _Grouping;
        }

        /// <summary>
        /// The grouping's names are synced with SyncType.Remove before the reference is dropped.
        /// Deleting when no grouping exists does nothing.
        /// </summary>
        public void DeleteGrouping()
        {
            if (this._Grouping != null)
            {
                this._Grouping.SyncNames(SyncType.Remove);
                this._Grouping = null;
                this.OnPropertyChanged("Grouping");
            }

        }


        /// <summary>
        /// As with CreateGrouping, an existing sorting is returned as is, and the expression is
        /// used only when none exists.
        /// </summary>
        public Sorting CreateSorting(Expression sortExpression)
        {
            if (this._Sorting == null)
            {
                this._Sorting = new Sorting(OwnerReport, this, sortExpression);
                this.OnPropertyChanged("Sorting");
            }
            return _Sorting;
        }

        public void DeleteSorting()
        {
            if (this._Sorting != null)
            {
                _Sorting = null;
                this.OnPropertyChanged("Sorting");
            }
        }


        /// <summary>
        /// After the base class, the sync type is passed down to the grouping and the report items;
        /// sorting takes no part.
        /// </summary>
        internal override void SyncNames(SyncType type)
        {
            base.SyncNames(type);
            if (this._Grouping != null)
                _Grouping.SyncNames(type);
            if (this._ReportItems != null)
                this._ReportItems.SyncNames(type);
        }

        /// <summary>
        /// Example: for a list named List1 the candidate is "List1_Details_Group", which
        /// OwnerReport.CreateDefaultElementName turns into the returned name within the
        /// grouping-dataset category.
        /// </summary>
        public string NextDefaultGroupingName()
        {
            string nextName = Name + "_Details_Group";
            return OwnerReport.CreateDefaultElementName(GlobalNameCategory.GroupingDataset, nextName);
        }
        #endregion

        #region  Searching
        /// <summary>
        /// The base lookup wins. Only when it finds nothing are the contained report items
        /// searched, and null is returned if neither matches.
        /// </summary>
        internal override IPersistible FindBy(object key)
        {
            IPersistible ip = base.FindBy(key);
            if (ip == null && _ReportItems != null)
                ip = _ReportItems.FindBy(key);
            return ip;
        }
        #endregion


        #region ICloneable Members

        /// <summary>
        /// The base Clone copies the data-region state into cl. Grouping, sorting and report items
        /// are then cloned with cl as parent, and the raw _DataInstanceName is copied so that an
        /// unset name stays null rather than becoming "Item".
        /// </summary>
        override internal object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();
            List cl = new List(Report.ReportForClone, parentLink);
            cl = (List)base.Clone(cl, parentLink);
            if (this._Grouping != null)
                cl._Grouping = (Grouping)this._Grouping.Clone(cl);
            if (this._Sorting != null)
                cl._Sorting = (Sorting)this._Sorting.Clone(cl);
            if (this._ReportItems != null)
                cl._ReportItems = (ReportItems)this._ReportItems.Clone(cl);
            cl._DataInstanceName = this._DataInstanceName;
            cl._DataInstanceElementOutput = this._DataInstanceElementOutput;

            return cl;
        }

        #endregion

        #region IReportLink overloads
        /// <summary>
        /// The owner change goes to the base first, then to each part that exists.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            if (this._Grouping != null)
                this._Grouping.UpdateOwner(ownerReport);
            if (this._Sorting != null)
                this._Sorting.UpdateOwner(ownerReport);
            if (this._ReportItems != null)
                this._ReportItems.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences ();
            if (this._Grouping != null)
                this.Grouping.UpdateNamedReferences ();
            if (this._Sorting != null)
                this.Sorting.UpdateNamedReferences();
            if (this._ReportItems != null)
                this.ReportItems.UpdateNamedReferences();
        }

        /// <summary>
        /// Calls the base check, then traces the name of the method found in stack frame 1 together
        /// with this element's tag.
        /// </summary>
        protected override void DEBUGConstraint()
        {
            base.DEBUGConstraint();
            System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
            string methodCalled = st.GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + methodCalled);
        }
        #endregion
    }
}
