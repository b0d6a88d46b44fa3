using System.Xml;
using System.ComponentModel;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.RDL
{
    /// <summary>
    ///  Specifies the groups of rows in a tablix and their association with static rows.
    ///  This is a temporary work-around due to the fact that the current release of RDL (2010) does not support
    ///  the merging of rows on the static side of the tablix that has been partitioned by dynamic rows
    ///  The assumption in this sample code is that RowGroups consist of either dynamic members or static members
    ///  and that the width of the columns are allowed to differ but presuambly not within a grouping.  We assume one to one
    ///  correpondance between dynamic static rows.  Beyond these restrictions no other limitations.
    /// </summary>
    public sealed class RowGrouping : DataRegionGroup<DynamicRows, StaticRow>
    {
        private RDLSize _Width;
        private bool _FixedHeader;

        // create a RowGrouping just for StaticRow's.
        internal RowGrouping(Report r, IReportLink p, string rowHeaderWidth)
            : base(r, p)
        {
            // An empty width is reported and construction stops there, leaving no Static part.
            if (string.IsNullOrEmpty(rowHeaderWidth))
            {
                RDLExceptionHelper.WriteInvalidName(GetType().Name);
                return;
            }

            // Only one static-only grouping is allowed per collection. This item is not in the
            // list yet, so the check compares it against the existing siblings.
            if (!isOnlyStaticRowGrouping())
            {
                RDLExceptionHelper.WriteStaticRowGrouping(GetType().Name);
                return;
            }

            // The width text is parsed by RDLSize, for example "0 pt" as used in Clone.
            Width.Import(new RDLSize(OwnerReport, rowHeaderWidth));
            Static = new StaticRows(r, this);
        }

        internal RowGrouping(Report r, IReportLink p, string rowHeaderWidth, string groupingName, Expression groupExpression)
            : base(r, p)
        {
            if (string.IsNullOrEmpty(rowHeaderWidth))
            {
                RDLExceptionHelper.WriteInvalidName(GetType().Name);
                return;
            }

            Width.Import(new RDLSize(OwnerReport, rowHeaderWidth));
            // The dynamic form never checks for a static sibling.
            Dynamic = new DynamicRows(r, this, groupingName, groupExpression);
        }

        internal RowGrouping(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode node in xNode.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                switch (node.Name)
                {
                    case "Width":
                        Width.Import(new RDLSize(OwnerReport, node));
                        break;
                    case "DynamicRows":
                        Dynamic = new DynamicRows(r, this, node);
                        break;
                    case "StaticRows":
                        Static = new StaticRows(r, this, node);
                        break;
                    default:
                        ProcessUnknownElement(node);
                        break;
                }
            }

            // After parsing, exactly one of DynamicRows and StaticRows must be present.
            if (Static != null && !isOnlyStaticRowGrouping())
                RDLExceptionHelper.WriteStaticRowGrouping(GetType().Name);
            if ((Dynamic == null && Static == null) || (Dynamic != null && Static != null))
                RDLExceptionHelper.WriteEitherOrExistingMessage("DynamicRows", "StaticRows", GetType().Name);
        }

        public RDLSize Width
        {
            get
            {
                // Created lazily so that Import can always be called. Assigning through the setter
                // also attaches the change handler.
                if (_Width == null)
                    Width = new RDLSize();
                return _Width;
            }
            private set
            {
                _Width = value;
                // Every width change raises Width here and a Reset on the parent collection. This
                // requires the parent to be a RowGroupings.
                _Width.PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
                {
                    OnPropertyChanged("Width");
                    ((RowGroupings)ParentElement).OnChildSizeChanged();
                };
            }
        }


        // acts like a constaint in that it can never be changed
        internal RDLSize Height
        {
            get
            {
                // Height always comes from the matrix rows, which requires the grandparent to be a
                // Matrix.
                if ( ((Matrix)ParentElement.ParentElement).MatrixRows != null)
                    return ((Matrix)ParentElement.ParentElement).MatrixRows.Height;
                return new RDLSize();
            }
        }

        public DynamicRows DynamicRows
        {
            get
            {
                return Dynamic;
            }
        }

        public StaticRows StaticRows
        {
            get
            {
                return (StaticRows)Static;
            }
        }
        public bool FixedHeader
        {
            get
            {
                return _FixedHeader;
            }
            set
            {
                if (_FixedHeader != value)
                {
                    _FixedHeader = value;
                    OnPropertyChanged("FixedHeader");
                }
            }
        }

        public Matrix GetParentMatrix()
        {
            // Unlike Height, this returns null instead of casting when there is no Matrix
            // grandparent.
            return ParentElement != null && ParentElement.ParentElement != null ? ParentElement.ParentElement as Matrix : null;
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            rdlWriter.WriteElementString("Width", RDLUtil.ToString(Width));
            if (FixedHeader)
                rdlWriter.WriteElementString("FixedHeader", RDLUtil.ToString(_FixedHeader));
        }

        internal void ScaleWidth(double scale)
        {
            // For example, a width of 2 in scaled by 1.5 becomes 3 in.
            _Width.Import(_Width * scale);
            OnPropertyChanged("Width");
        }
        internal RDLSize MinWidth()
        {
            // When a Dynamic part exists it is used; otherwise StaticRows must be present.
            if (Dynamic != null)
                return Dynamic.MinWidth();
            return StaticRows.MinWidth();
        }

        /// <summary>
        /// Picks the constructor that matches the source kind, so the target already has a Dynamic
        /// or Static part. The "0 pt" width is a placeholder that the line below Clone overwrites.
        /// </summary>
        internal override object Clone(IReportLink parentLink)
        {
            // Fake the object construction to satisfy contract of ReportLink	
            RowGrouping target = StaticRows == null ? new RowGrouping(Report.ReportForClone, parentLink, "0 pt", "dummystring", ExpressionFactory.CreateExpression(""))
                : new RowGrouping(Report.ReportForClone, parentLink, "0 pt");

            target = (RowGrouping)Clone(target, parentLink);

            target.Width.Import((RDLSize)_Width.Clone());
            target._FixedHeader = _FixedHeader;

            return target;
        }
        private bool isOnlyStaticRowGrouping()
        {
            RowGrouping rowGroup = this;
            RowGroupings list = (RowGroupings)rowGroup.ParentElement;
            if (list != null && list.Count > 0)
            {
                foreach (RowGrouping rg in list)
                {
                    // The grouping being checked is skipped so that it does not conflict with
                    // itself.
                    if (rg != rowGroup && rg.StaticRows != null)
                        return false;
                }
            }
            return true;
        }
    }
}
