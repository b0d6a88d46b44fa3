using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// A base class for an element that contains one item.
    /// e.g. Details, RDLHeader, RDLFooter.
    /// </summary>
    public abstract class RDLOneItemContainer : ReportLink, IReportItemContainer
    {
        /// <summary>
        /// Holds the single child item; ReportItem always reads index 0.
        /// </summary>
        private ReportItems _ReportItems;
        private RDLSize _Width = new RDLSize();
        private RDLSize _Height = new RDLSize();
        private DataRegion _DataRegion;

        /// <summary>
        /// Constructor to create a new report
        /// </summary>
        /// <param name="r">The component report</param>
        /// <param name="p">The parent ReportLink</param>
        internal RDLOneItemContainer(Report r, IReportLink p)
            : base(r, p)
        {
            // A new container starts with exactly one textbox, so ReportItem[0] is valid from the
            // start.
            this._ReportItems = new ReportItems(this.OwnerReport, this);
            this._ReportItems.AddTextBox();
        }

        /// <summary>
        /// Constructor to create from xml.Used when parsing xml
        /// 
        /// property MyProperty return  (MyTag != null)?MyTag.InnerText:null;
        /// 
        /// </summary>
        /// <param name="r">The containing report</param>
        /// <param name="p">The parent ReportLink</param>
        /// <param name="xNode">The xml node </param>
        internal RDLOneItemContainer(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            // validates the tag is correct
            this.PreProcessElement(xNode);

            // Only ReportItems is handled here; every other element goes to ProcessExtraElement,
            // which subclasses override.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "ReportItems":
                            this.ReportItems = new ReportItems(r, this, xNodeLoop);
                            break;
                        default:
                            this.ProcessExtraElement(xNodeLoop);
                            break;
                    }
                }
            }

            if (this.ReportItems == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("ReportItems", this.GetType().Name);
            // Exactly one item is required because ReportItem, MinHeight, MinWidth and
            // UpdateTextBoxWith all read index 0.
            if (this.ReportItems.Count != 1)
                RDLExceptionHelper.WriteExactlyOneItemRequiredMessage("ReportItem", this.GetType().Name);
        }

        protected virtual void PreProcessElement(XmlNode xNode)
        {
        }

        protected virtual void ProcessExtraElement(XmlNode xNodeLoop)
        {
            ProcessUnknownElement(xNodeLoop);
        }

        /// <summary>
        /// Used to read and save the content that is inside the tag. Mostly Textbox.
        /// </summary>
        internal ReportItems ReportItems
        {
            get { return this._ReportItems; }
            set { this._ReportItems = value; }
        }

        /// <summary>
        /// Accessor.  Defaults to one Textbox.
        /// Since there can only be one ReportItem property perform an "Exchange",
        /// making the display navigator's List object persist.
        ///
        /// Pls do not use anywhere to get the ReportItems accessor
        /// </summary>
        public virtual ReportItem ReportItem
        {
            get { return this._ReportItems[0]; }
            internal set
            {
                // Only items still owned by the factory or clone report are accepted. Any other
                // item gets a message and is not inserted, so callers must pass a clone.
                if (value.OwnerReport != Report.ReportForFactory && value.OwnerReport != Report.ReportForClone)
                {
                    RDLExceptionHelper.WriteUseCloneMessage(this.GetType().Name);
                    return;
                }

                // Checked before the replacement, so a data region is never placed where one is
                // not allowed.
                CheckConstraint(value);
                this._ReportItems[0] = value;

                // While the container belongs to the clone report, named references and the
                // replacement cache are left untouched.
                if (OwnerReport != Report.ReportForClone)
                {
                    // update list of named objects with newly inserted
                    value.UpdateNamedReferences();    
                    
                    // to invalidate cached datagrid
                    this.OwnerReport.ObjectReplacementList.Clear();
                }
                // signals listening navigators that a property has changed
                OnPropertyChanged("ReportItem");
            }
        }

        /// <summary>
        /// Accessor to return a data region one up the parent hierarchy.
        /// </summary>
        public DataRegion DataRegion
        {
            get
            {
                // Cached on first access and never reset, so a later change of parent is not
                // reflected.
                if (this._DataRegion == null)
                    this._DataRegion = GetDataRegion();

                return this._DataRegion;
            }
        }

        private DataRegion GetDataRegion()
        {
            IReportLink parent = this.ParentElement;
            // Walks up until a DataRegion is found; the result is null if no ancestor is one.
            while ((parent != null))
            {
                if ((parent is DataRegion))
                    break;
                parent = parent.ParentElement;
            }

            return ((DataRegion)(parent));
        }

        /// <summary>
        /// An RDL Size. e.g "1.23in"
        /// 
        /// Partner property precalced.
        /// </summary>
        internal virtual RDLSize Width
        {
            get { return this._Width; }
        }

        /// <summary>
        /// An RDL Size. e.g "1.23in"
        /// 
        /// Partner property precalced.
        /// </summary>
        internal virtual RDLSize Height
        {
            get { return this._Height; }
        }

        /// <summary>
        /// Routine to return a clone of the width property
        /// Called by page implementations.
        /// </summary>
        public RDLSize ReadOnlyWidth
        {
            get { return (RDLSize)this.Width.Clone(); }
        }

        /// <summary>
        /// Routine to return a clone of the height property
        /// Called by page implementations.
        /// </summary>
        public RDLSize ReadOnlyHeight
        {
            get { return (RDLSize)this.Height.Clone(); }
        }

        internal RDLSize MinHeight()
        {
            RDLSize min = new RDLSize();
            if (this._ReportItems[0] is Textbox)
            {
                // The textbox height is imported into a fresh size, so the result does not share
                // the textbox's object.
                min.Import(((Textbox)this._ReportItems[0]).GetMinHeight());
            }
            else if (this._ReportItems[0] is DataRegion)
            {
                min.Import(((DataRegion)this._ReportItems[0]).MinHeight());
            }
            else
            {
                // Any other item type falls back to a fixed minimum of 0.03 inches.
                min.Inches = 0.03F;
            }

            return min;
        }

        internal RDLSize MinWidth()
        {
            RDLSize min = new RDLSize();
            if (this._ReportItems[0] is Textbox)
            {
                // Unlike MinHeight, the textbox and data region branches return the size object
                // they were given without copying it.
                min = ((Textbox)this._ReportItems[0]).GetDefaultWidth();
            }
            else if (this._ReportItems[0] is DataRegion)
            {
                min = ((DataRegion)this._ReportItems[0]).MinWidth();
            }
            else
            {
                min.Inches = 0.03F;
            }

            return min;
        }

        internal void UpdateTextBoxWith(RDLSize width)
        {
            // Only a textbox is resized to the container width; other item types keep their own
            // width.
            if (this._ReportItems[0] is Textbox)
            {
                this._ReportItems[0].SetToContainerWidth(width);
            }
        }

        /// <summary>
        /// Signals the editor window listening for changes to rebind.
        /// </summary>
        internal void SignalItemChange()
        {
            this.OnPropertyChanged("ReportItem");
        }

        /// <summary>
        /// Constructs all the child elements.
        /// </summary>
        /// <param name="rdlWriter"></param>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            this._ReportItems.WriteRdl(rdlWriter);
        }

        /// <summary>
        /// Find an object in the graph based on the unique key
        /// </summary>
        internal override IPersistible FindBy(object key)
        {
            return this.ReportItems.FindBy(key);
        }

        /// <summary>
        /// Synchronize all the names when an object is deleted or added
        /// e.g. =Count(Fields!ID, "Thing123") e.g. =Count(Fields!ID, "AAA") 
        /// </summary>
        internal override void SyncNames(SyncType type)
        {
            this._ReportItems.SyncNames(type);
        }

        /// <summary>
        /// Checks to see if item is legal to be added.
        /// </summary>
        /// <param name="reportItem"></param>
        internal void CheckConstraint(ReportItem reportItem)
        {
            // data regions can not be inside a details grouping - too late to check when you get to backtracking.
            bool hasDetailsOuterParent = ParentElement != null
                && ParentElement.ParentElement != null
                && ParentElement.ParentElement.ParentElement != null
                && (ParentElement.ParentElement.ParentElement.ParentElement is Details);

            bool hasMatixCellOuterParent = ParentElement != null
                && ParentElement.ParentElement is MatrixCell;

            if (hasDetailsOuterParent || hasMatixCellOuterParent)
            {
                if (reportItem is DataRegion)
                    RDLExceptionHelper.WriteNoDataRegionsAllowedMessage(reportItem.ToString());
            }
        }

        /// <summary>
        /// Internal implementation to replace the containing report. Does so recursively.
        /// Prevents an infinite recursion of the parent property.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);

            if (this._ReportItems != null)
                this._ReportItems.UpdateOwner(ownerReport);
        }

        protected override void DEBUGConstraint()
        {
            string objName = new StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + objName);
        }

        /// <summary>
        /// Copies the child elements into the given clone.
        /// </summary>
        internal object Clone(IReportLink reportLink, IReportLink parentLink)
        {
            // The caller supplies the new instance; its ReportItems is replaced by a copy parented
            // to the clone.
            RDLOneItemContainer cloned = (RDLOneItemContainer)reportLink;

            cloned.ReportItems = (ReportItems)this.ReportItems.Clone(cloned);
            return cloned;
        }

        /// <summary>
        /// Update the named references
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            if (this._ReportItems != null)
                this.ReportItems.UpdateNamedReferences();
        }
    }
}
