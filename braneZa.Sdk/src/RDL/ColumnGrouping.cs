/*
 * Models one level of matrix column headers: a header height, a fixed-header flag, and through the
 * DataRegionGroup base either a dynamic or a static column set. One constructor builds a static
 * level from a height string, one builds a dynamic level from a height, a grouping name and an
 * expression, and one parses an XML node and then checks for a height, a single static level and
 * exactly one of the two column kinds. Height changes are passed up to the parent ColumnGroupings,
 * which raises a Reset collection change.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    public sealed class ColumnGrouping : 
        DataRegionGroup<DynamicColumns, StaticColumn>
    {
        // the following values are only relative to siblings in parent collection
        RDLSize _Height;
        bool _FixedHeader;

        /// <summary>
        /// The static-only check runs before this grouping is in the parent collection, so it
        /// compares against siblings added earlier and not against this instance.
        /// </summary>
        internal ColumnGrouping(Report r, BusinessLayer.Report.IReportLink p, string columnHeaderHeight) : base(r, p)
        {
            // If you are adding a StaticColumnGroupingElement there can only be one of these
            if (!this.isOnlyStaticColumnGrouping())
                RDLExceptionHelper.WriteExactlyOneItemRequiredMessage(
                    "StaticColumns", this.GetType().Name);

            // Going through the Height getter first creates and subscribes the size object, so
            // later changes to it also notify the parent collection.
            this.Height.Import(new RDLSize(this.OwnerReport, columnHeaderHeight));

            this.Static = new
                StaticColumns(r, this);
        }

        internal ColumnGrouping(Report r, BusinessLayer.Report.IReportLink p, 
            string columnHeaderHeight, string groupingName, Expression groupExpression) : base(r, p)
        {
            this.Height.Import(new RDLSize(this.OwnerReport, columnHeaderHeight));

            this.Dynamic = new 
                DynamicColumns(r, this, groupingName, groupExpression);
        }

        /// <summary>
        /// Each known child element fills one part; anything else goes to the base handler, and the
        /// rules are checked only after every child has been read.
        /// </summary>
        internal ColumnGrouping(Report r, BusinessLayer.Report.IReportLink p,
            XmlNode xNode) : base(r, p)
        {
            // Loop thru all the child nodes
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;

                switch (xNodeLoop.Name)
                {
                    // Only a Height child touches the Height property in this constructor, so the
                    // later check on the _Height field finds null when the element is absent.
                    case "Height":
                        this.Height.Import(new RDLSize(this.OwnerReport, xNodeLoop));
                        break;
                    case "DynamicColumns":
                        this.Dynamic = new
                            DynamicColumns(r, this, xNodeLoop);
                        break;
                    case "StaticColumns":
                        this.Static = new
                            StaticColumns(r, this, xNodeLoop);
                        break;
                    default:
                        base.ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }

            // Must have a height
            if (this._Height == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Height", this.GetType().Name);

            
            // If there is a static column grouping it has to be the only one
            if (this.Static != null && !this.isOnlyStaticColumnGrouping())
                RDLExceptionHelper.WriteExactlyOneItemRequiredMessage(
                    "StaticColumns", this.GetType().Name);

            // You must have either dynamic or static column groupings but not both
            if (this.Dynamic == null && this.Static == null || 
                this.Dynamic != null && this.Static != null)
                RDLExceptionHelper.WriteEitherOrExistingMessage("DynamicColumns", 
                    "StaticColumns", this.GetType().Name);
        }

        /// <summary>
        /// The getter creates a default size on first read, so callers never get null; the setter
        /// hooks the change handler onto each size it is given.
        /// </summary>
        public RDLSize Height
        {
            get
            {
                if (this._Height == null)
                    this.Height = new RDLSize();

                return this._Height;
            }
            private set
            {
                this._Height = value;
                // The handler casts ParentElement to ColumnGroupings, so a height change on a
                // grouping whose parent is another type fails at this cast.
                this._Height.PropertyChanged += (object s, 
                    System.ComponentModel.PropertyChangedEventArgs e) =>
                    {
                        base.OnPropertyChanged("Height");
                        ((ColumnGroupings)this.ParentElement).OnChildSizeChanged();
                    };
            }
        }

        public DynamicColumns DynamicColumns
        {
            get { return base.Dynamic; }
        }

        public StaticColumns StaticColumns
        {
            get { return (StaticColumns)base.Static; }
        }

        public bool FixedHeader
        {
            get { return this._FixedHeader; }
            set
            {
                if (this._FixedHeader != value)
                {
                    this._FixedHeader = value;
                    base.OnPropertyChanged("FixedHeader");
                }
            }
        }

        /// <summary>
        /// Uses the dynamic columns when present and otherwise the static columns, so it expects
        /// one of the two to be set.
        /// </summary>
        public RDLSize MinHeight()
        {
            if (base.Dynamic == null)
                return ((StaticColumns)base.Static).MinHeight();

            return base.Dynamic.MinHeight();
        }

        /// <summary>
        /// The matrix sits two levels up, grouping then ColumnGroupings then matrix; the as cast
        /// gives null when that element is not a Matrix.
        /// </summary>
        public Matrix GetParentMatrix()
        {
            if (base.ParentElement != null)
            {
                return base.ParentElement.ParentElement as Matrix;
            }
            else return null;
        }

        /// <summary>
        /// Works on the field directly and raises the Height change itself; the new size is the
        /// product of the current height and the factor.
        /// </summary>
        internal void ScaleHeight(double scale)
        {
            this._Height.Import(this._Height * scale);
            base.OnPropertyChanged("Height");
        }

        #region RDL Generate
        protected override void WritePropertyRDL(System.Xml.XmlTextWriter rdlWriter)
        {
            // Height
            rdlWriter.WriteElementString("Height", 
                RDLUtil.ToString(this.Height));
        }
        #endregion

        #region Misc
        /// <summary>
        /// The placeholder kind follows this grouping: with no static columns a dynamic placeholder
        /// with a dummy name and empty expression is built, otherwise a static one, both at 0 pt on
        /// the clone report, before the base copies the group content and the height and flag are
        /// copied over.
        /// </summary>
        override internal object Clone(BusinessLayer.Report.IReportLink parentLink)
        {
            ColumnGrouping cg;
            if (this.StaticColumns == null)
                cg = new ColumnGrouping(Report.ReportForClone, parentLink, 
                    "0 pt", @"dumystring", ExpressionFactory.CreateExpression(""));
            else
                cg = new ColumnGrouping(Report.ReportForClone, parentLink, "0 pt");
            cg = (ColumnGrouping)base.Clone(cg, parentLink);
            cg.Height.Import((RDLSize)this._Height.Clone());
            cg._FixedHeader = this._FixedHeader;
            return cg;
        }

        /// <summary>
        /// Returns true when there is no parent or it is empty; otherwise false as soon as another
        /// grouping, skipped by reference identity, has static columns.
        /// </summary>
        private bool isOnlyStaticColumnGrouping()  // Run this before current column grouping added to parent collection
        {
            ColumnGrouping thisCG = this;

            // If there are no groupings I must be ok no matter what
            ColumnGroupings cgc = (ColumnGroupings)thisCG.ParentElement;
            if (cgc == null || cgc.Count <= 0)
                return true;

            foreach (ColumnGrouping cgLoop in cgc)
            {
                // Are there any other rows??
                if (!object.ReferenceEquals(cgLoop, thisCG) &&
                    cgLoop.StaticColumns != null)
                    return false;
            }
            return true;
        }
        #endregion
    }
}
