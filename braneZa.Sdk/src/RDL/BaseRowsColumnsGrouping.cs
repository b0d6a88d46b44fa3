using System.Diagnostics;
using System.Xml;
using log4net;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// Cell-level grouping and sorting within a matrix. Note that you can have a matrix with both fields for matrixRow and fields for matrixColumn,
    /// containing no row or column group grouping.
    /// </summary>
    public abstract class BaseRowsColumnsGrouping : RDLOneItemContainer, ISortable
    {
        private Grouping _Grouping;
        private Sorting _Sorting;
        private Subtotal _Subtotal;
        private Visibility _Visibility;
        /// <summary>
        /// Keeps the subtotal across disable and enable, so turning it back on restores the earlier
        /// content.
        /// </summary>
        private Subtotal cachedSubtotal;

        /// <summary>
        /// Constructor to create from scratch.
        /// </summary>
        /// <param name="r">The containing report</param>
        internal BaseRowsColumnsGrouping(Report r, IReportLink p, string groupingName, Expression groupExpression)
            : base(r, p)
        {
            // The cached subtotal starts out owned by the factory report and stays detached until
            // EnableSubtotal moves it.
            this._Grouping = new Grouping(r, this, groupingName, groupExpression);
            this.cachedSubtotal = new Subtotal(Report.ReportForFactory, this);
        }

        /// <summary>
        /// Constructor to create from xml.Used when parsing xml
        ///
        /// property MyProperty return  (MyTag != null)?MyTag.InnerText:null;
        ///
        /// </summary>
        /// <param name="r">The containing report</param>
        /// <param name="xNode">The xml node </param>
        internal BaseRowsColumnsGrouping(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
            // By this point the base constructor has already run PreProcessElement and
            // ProcessExtraElement, so _Subtotal and _Grouping are set from XML. A parsed subtotal
            // becomes the cache.
            this.cachedSubtotal = (this._Subtotal == null) ? new Subtotal(Report.ReportForFactory, this) : this._Subtotal;
            if (this._Grouping == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Grouping", this.GetType().Name);
        }

        /// <summary>
        /// This first pass reads Grouping before any other child is built, so it is in place when
        /// the main loop runs.
        /// </summary>
        protected override void PreProcessElement(XmlNode xNode)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                switch (xNodeLoop.Name)
                {
                    case "Grouping":
                        this._Grouping = new Grouping(this.OwnerReport, this, xNodeLoop);
                        break;
                }
            }
        }

        protected override void ProcessExtraElement(XmlNode xNodeLoop)
        {
            switch (xNodeLoop.Name)
            {
                // Already read in PreProcessElement, so it is skipped here to avoid a second
                // Grouping.
                case "Grouping":
                    break;
                case "Sorting":
                    this._Sorting = new Sorting(this.OwnerReport, this, xNodeLoop);
                    break;
                case "Subtotal":
                    this._Subtotal = new Subtotal(this.OwnerReport, this, xNodeLoop);
                    break;
                case "ReportItems":
                    this.ReportItems = new ReportItems(this.OwnerReport, this, xNodeLoop);
                    break;
                case "Visibility":
                    this._Visibility = new Visibility(this.OwnerReport, this, xNodeLoop);
                    break;
                default:
                    ProcessUnknownElement(xNodeLoop);
                    break;
            }
        }

        /// <summary>
        /// An RDL Size. e.g "1.23in"
        /// 
        /// Overriden as need to size the column the same as the matrix column
        /// But, cannot define it directly, so need to look up.
        /// 
        /// You can specify the Width property with each grouping defined for the column; however, the width will come from the column that is defined in the MatrixColumn property, and you will receive an error message if the cell Width property is different than the column width as defined in the MatrixColumn property.
        /// Partner property precalced.
        /// </summary>
        internal override RDLSize Width
        {
            get
            {
                // Assumes the great-grandparent is a Matrix; the width always comes from the
                // matrix columns, never from this grouping.
                Matrix matrix = ((Matrix)(this.ParentElement.ParentElement.ParentElement));
                return matrix.MatrixColumns.Width;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public Grouping Grouping
        {
            get { return this._Grouping; }
        }

        /// <summary>
        /// Accessor.  May be null.
        /// </summary>
        public Sorting Sorting
        {
            get { return this._Sorting; }
        }

        /// <summary>
        /// Returns true if Subtotal is defined.
        /// </summary>
        public bool HasSubtotal
        {
            get { return this._Subtotal != null; }
        }

        /// <summary>
        /// The subtotal of the grouping. May be null.
        /// </summary>
        public Subtotal Subtotal
        {
            get { return this._Subtotal; }
        }

        /// <summary>
        /// For matrix column groupings and matrix row groupings, an visibility setting that indicates whether the column or row will be rendered in the report.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                if (this._Visibility == null)
                    this._Visibility = new Visibility(OwnerReport, this);
                return this._Visibility;
            }
        }

        /// <summary>
        /// Scale the width of the text box assuming the width of the inside matrix has changed
        /// </summary>
        /// <param name="scale">New width/old width</param>
        internal void ScaleWidth(double scale)
        {
            // The scale factor is not passed on; the subtotal recomputes its own width.
            if (this._Subtotal != null)
                this._Subtotal.ChangeWidth();
        }

        internal void ScaleHeight(double scale)
        {
            if (this._Subtotal != null)
                this._Subtotal.ChangeHeight();
        }

        /// <summary>
        /// Enables summarizing hierarchical data and compute subtotals at every level in the hierarchical data. 
        /// </summary>
        public Subtotal EnableSubtotal()
        {
            // The cached subtotal is reused and not recreated. It moves into this report and its
            // names are resolved before the matrix is resized and listeners are told.
            if (this._Subtotal == null)
            {
                this._Subtotal = this.cachedSubtotal;
                this._Subtotal.UpdateOwner(OwnerReport);
                this._Subtotal.SyncNames(SyncType.Resolve);

                // when subtotal enabled/disabled need to update height or width of matrix.
                if (this is DynamicRows)
                {
                    ((Matrix)(this.ParentElement.ParentElement.ParentElement)).UpdateHeight();
                }
                else if (this is DynamicColumns)
                {
                    ((Matrix)(this.ParentElement.ParentElement.ParentElement)).UpdateWidth();
                }
                // Old value null and new value the subtotal mark an enable.
                OnPropertyChanged(new SubTotalPropertyChangedEventArgs("Subtotal",null, this._Subtotal));
            }
            return this._Subtotal;
        }

        /// <summary>
        /// Disables summarizing hierarchical data and compute subtotals at every level in the hierarchical data. 
        /// </summary>
        public void DisableSubtotal()
        {
            if (this._Subtotal != null)
            {
                // Names are removed while the subtotal is still owned by this report, and only
                // then is it handed back to the factory report.
                this._Subtotal.SyncNames(SyncType.Remove);
                this._Subtotal.UpdateOwner(Report.ReportForFactory);
                this._Subtotal = null;

                // when subtotal enabled/disabled need to update height or width of matrix.
                if (this is DynamicRows)
                {
                    ((Matrix)(this.ParentElement.ParentElement.ParentElement)).UpdateHeight();
                }
                else if (this is DynamicColumns)
                {
                    ((Matrix)(this.ParentElement.ParentElement.ParentElement)).UpdateWidth();
                }
                // The old value is the cached instance, which is the same object that was just
                // detached.
                OnPropertyChanged(new SubTotalPropertyChangedEventArgs("Subtotal", this.cachedSubtotal, null));
            }
        }
      

    /// <summary>
    /// Creates the sorting object.
    /// </summary>
    public Sorting CreateSorting(Expression sortExpression)
        {
            if (this._Sorting == null)
            {
                this._Sorting = new Sorting(this.OwnerReport, this, sortExpression);
                OnPropertyChanged("Sorting");
            }
            return this._Sorting;
        }

        /// <summary>
        /// Deletes the sorting object.
        /// </summary>
        public void DeleteSorting()
        {
            if (this._Sorting != null)
            {
                this._Sorting = null;
                OnPropertyChanged("Sorting");
            }
        }

        /// <summary>
        /// Updates all the named expressions
        /// Called when objects are loaded or the name is updated.
        /// e.g. =Count(Fields!ID, "Thing123") e.g. =Count(Fields!ID, "AAA") 
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            if (this._Grouping != null)
            {
                this.Grouping.UpdateNamedReferences();
            }
            if (this._Sorting != null)
            {
                this.Sorting.UpdateNamedReferences();
            }
            if (this._Subtotal != null)
            {
                this.Subtotal.UpdateNamedReferences();
            }
            if (this._Visibility != null)
            {
                this._Visibility.UpdateNamedReferences();
            }

        }

        /// <summary>
        /// Synchronize all the names when an object is deleted or added
        /// e.g. =Count(Fields!ID, "Thing123") e.g. =Count(Fields!ID, "AAA") 
        /// </summary>
        internal override void SyncNames(SyncType type)
        {
            base.SyncNames(type);
            // Names are synced for the items first, then the grouping, then the subtotal if one is
            // enabled.
            this._Grouping.SyncNames(type);

            if (this._Subtotal != null)
            {
                this._Subtotal.SyncNames(type);
            }
        }

        /// <summary>
        /// Find an object in the graph based on the unique key
        /// </summary>
        internal override IPersistible FindBy(object key)
        {
            // Items are searched before the subtotal; a disabled subtotal is never searched.
            IPersistible iPersistible = this.ReportItems.FindBy(key);
            if (iPersistible == null && this._Subtotal != null)
            {
                iPersistible = this._Subtotal.FindBy(key);
            }
            return iPersistible;
        }

        /// <summary>
        /// Copies the child elements into the given clone.
        /// </summary>
        internal object Clone(IReportLink reportLink, IReportLink parentLink)
        {
            DEBUGConstraint(); // debug parent and attribute match
            BaseRowsColumnsGrouping cloned = (BaseRowsColumnsGrouping)reportLink;
            // The base Clone copies ReportItems into the clone before the grouping's own children
            // are copied.
            cloned = (BaseRowsColumnsGrouping)base.Clone(cloned,parentLink);

            cloned._Grouping = (Grouping)this._Grouping.Clone(cloned);
            if (this._Sorting != null)
                cloned._Sorting = (Sorting)this._Sorting.Clone(cloned);
            if (this._Subtotal != null)
            {
                cloned._Subtotal = (Subtotal)this._Subtotal.Clone(cloned);
                // The clone's cache points at its own copy of the subtotal. Without a subtotal,
                // the clone keeps the cache its constructor made.
                cloned.cachedSubtotal = cloned._Subtotal;
            }

            if (this._Visibility != null)
                cloned._Visibility = (Visibility)this._Visibility.Clone(cloned);
             
            return cloned;
        }

        /// <summary>
        /// Internal implementation to replace the containing report. Does so recursively.
        /// Prevents an infinite recursion of the parent property.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
            this._Grouping.UpdateOwner(ownerReport);
            if (this._Sorting != null)
                this._Sorting.UpdateOwner(ownerReport);
            if (this._Subtotal != null)
                this._Subtotal.UpdateOwner(ownerReport);
            // The cache follows the owner even while the subtotal is disabled.
            this.cachedSubtotal.UpdateOwner(ownerReport);
            if (this._Visibility != null)
                this._Visibility.UpdateOwner(ownerReport);
            DEBUGConstraint();
        }

        /// <summary>
        /// Constructs all the child elements.
        /// </summary>
        /// <param name="rdlWriter"></param>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            base.WriteElementRDL(rdlWriter);
            this._Grouping.WriteRdl(rdlWriter);

            if (this._Sorting != null)
            {
                this._Sorting.WriteRdl(rdlWriter);
            }
            if (this._Subtotal != null)
            {
                this._Subtotal.WriteRdl(rdlWriter);
            }
            if (this._Visibility != null)
            {
                this._Visibility.WriteRdl(rdlWriter);
            }
        }

        protected override void DEBUGConstraint()
        {
            string objName = new StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + objName);
        }
    }
}
