/*
 * These classes model a matrix's rows, columns and cells, plus page header/footer regions and
 * named parameters, as RDL report elements. Each class either builds a default shape in its
 * constructor or parses its child XML elements, logging a message when a required field is
 * missing. It writes itself back out through WritePropertyRDL and WriteElementRDL, and clones
 * itself under Report.ReportForClone. A size change on a row or column raises PropertyChanged on
 * that element and a Reset collection change on its parent collection. CachReportItems must run
 * before RevertReportItems, which moves the cached report items back into the static cells at the
 * element's current index.
 */
namespace TorriRa.RDL {
    /// <summary>
    /// Cells of one matrix row; the parent element must be a MatrixRow, because Height casts it to
    /// one.
    /// </summary>
    public sealed class MatrixCells : RDLReadOnlyCollection<MatrixCell> {
        /// <summary>
        /// MatrixRow's cell-count constructor depends on this single default cell and adds one
        /// fewer than the column count, so the row ends with one cell per column.
        /// </summary>
        internal MatrixCells(Report r, TorriRa.BusinessLayer.Report.IReportLink p) : base(r, p) {
            //add only one item and this is how second matrixcells comes from
            this.Items.Add(new MatrixCell(r, this));
        }
        internal MatrixCells(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) : base(r, p, xNode) {
        }
        /// <summary>
        /// Factory used when parsing: each child cell node becomes a MatrixCell under the given
        /// parent.
        /// </summary>
        protected override MatrixCell CreateItem(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) {
            return new MatrixCell(r, p, xNode);
        }
        /// <summary>
        /// Cells share their row's height; the cast throws InvalidCastException if the parent is
        /// not a MatrixRow.
        /// </summary>
        internal RDLSize Height {
            get {
                return ((MatrixRow)ParentElement).Height;
            }
        }
        /// <summary>
        /// Returns the largest of the cells' minimum heights, starting from a default RDLSize, so
        /// an empty collection yields that default; cells needing 0.2in and 0.5in give 0.5in.
        /// </summary>
        internal RDLSize MinHeight() {
            RDLSize size = new RDLSize();
            foreach (MatrixCell cell in this) {
                RDLSize itemSize = cell.MinHeight();
                if (size < itemSize) {
                    size = itemSize;
                }
            }
            return size;
        }
        /// <summary>
        /// The default constructor already adds one cell to the new collection before DeepClone
        /// receives it.
        /// </summary>
        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink) {
            MatrixCells newMatrixCells = new MatrixCells(Report.ReportForClone, parentLink);
            return DeepClone(newMatrixCells);
        }
    }
    /// <summary>
    /// One matrix column: its width, plus a cache of the report items that sit in this column.
    /// </summary>
    public sealed class MatrixColumn : ReportLink {
        /// <summary>
        /// Null until the Width getter or setter first runs; the getter creates a default so
        /// callers never see null.
        /// </summary>
        private RDLSize _Width;
        // cache reportitems
        private ReportItem[] _ReportItems = null;
        /// <summary>
        /// Builds a column from a size string such as "1in"; the Width getter creates and hooks the
        /// RDLSize before Import copies the parsed value into it.
        /// </summary>
        internal MatrixColumn(Report r, TorriRa.BusinessLayer.Report.IReportLink p, string cellWidth) : base(r, p) {
            Width.Import(new RDLSize(this.OwnerReport, cellWidth));
        }
        /// <summary>
        /// Parses the column node; non-element children are skipped and any tag other than Width
        /// goes to ProcessUnknownElement.
        /// </summary>
        internal MatrixColumn(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) : base(r, p) {
            foreach (System.Xml.XmlNode xNodeLoop in xNode.ChildNodes) {
                if (xNodeLoop.NodeType != System.Xml.XmlNodeType.Element) {
                    continue;
                }
                string tag;
                tag = xNodeLoop.Name;
                switch (tag) {
                    case "Width":
                        Width.Import(new RDLSize(r, xNodeLoop));
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                } // switch
            } // foreach
            // _Width is only still null here if no Width element was seen, since importing through
            // the getter creates it.
            if (_Width == null) {
                RDLExceptionHelper.WriteOneItemMissingRequiredFieldMessage("Width", this.GetType().Name);
            }
        }
        /// <summary>
        /// The private setter subscribes to the size object so that any change raises Width on this
        /// column and a Reset on the parent MatrixColumns; the parent must be a MatrixColumns or
        /// the cast throws when the size changes.
        /// </summary>
        public RDLSize Width {
            get {
                if (_Width == null) {
                    Width = new RDLSize();
                }
                return _Width;
            }
            private set {
                _Width = value;
                _Width.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
                    OnPropertyChanged("Width");
                    ((MatrixColumns)this.ParentElement).OnChildSizeChanged();
                };
            }
        }
        /// <summary>
        /// Import copies the scaled value into the existing size object, so the subscription made
        /// by the setter stays attached; for example 2in scaled by 0.5 becomes 1in.
        /// </summary>
        internal void ScaleWidth(double scale) {
            this.Width.Import(_Width * scale);
            OnPropertyChanged("Width");
        }
        // cache report items from all rows/cells
        internal void CachReportItems() {
            // Position of this column in its parent; it picks the matching static column and the
            // matching cell in every row.
            int colId = ((MatrixColumns)ParentElement).IndexOf(this);
            // The grandparent must be the Matrix; the cast throws otherwise.
            Matrix matrix = (Matrix)ParentElement.ParentElement;
            // One slot per column grouping followed by one per row; with 2 groupings and 3 rows
            // the array has 5 slots, 0-1 for groupings and 2-4 for rows.
            _ReportItems = new ReportItem[matrix.ColumnGroupings.Count +  matrix.MatrixRows.Count];
            int index = 0;
            // column groupings
            foreach (ColumnGrouping columnGrouping in matrix.ColumnGroupings) {
                // A grouping without static columns still takes a null slot, so the row entries
                // keep their fixed offset after the groupings.
                if (columnGrouping.StaticColumns == null) {
                    _ReportItems[index++] = null;
                }
                else {
                    _ReportItems[index++] = columnGrouping.StaticColumns[colId].ReportItem;
                }
            }
            // rows
            foreach (MatrixRow matrixRow in matrix.MatrixRows) {                
                _ReportItems[index++] = matrixRow.MatrixCells[colId].ReportItem;
            }
        }

        /// <summary>
        /// Does nothing until CachReportItems has run; otherwise it walks the slots in the same
        /// order they were filled.
        /// </summary>
        internal void RevertReportItems() {
            if (_ReportItems == null) {
                return;
            }
            int colId = ((MatrixColumns)ParentElement).IndexOf(this);
            Matrix matrix = (Matrix)ParentElement.ParentElement;
            // The matrix must have the same grouping and row counts as when the cache was filled,
            // otherwise the slots would land in the wrong places.
            if (_ReportItems.Length != matrix.ColumnGroupings.Count + matrix.MatrixRows.Count) {
                throw new System.NotSupportedException("");
            }
            int index = 0;
            // The index advances in both branches, so each grouping consumes exactly one slot,
            // matching CachReportItems.
            foreach (ColumnGrouping columnGrouping in matrix.ColumnGroupings) {
                if (columnGrouping.StaticColumns != null) {
                    _ReportItems[index++].MoveTo(columnGrouping.StaticColumns[colId]);
                }
                else if(_ReportItems[index++] != null) {
                    throw new System.NotSupportedException("");
                }

            }
            // rows
            foreach (MatrixRow matrixRow in matrix.MatrixRows) {
                // Row slots follow the grouping slots; each cached item moves into the cell at
                // this column's current index.
                _ReportItems[index++].MoveTo(matrixRow.MatrixCells[colId]);
            }
        }

        /// <summary>
        /// Width is a required element, written in its string form.
        /// </summary>
        protected override void WritePropertyRDL(System.Xml.XmlTextWriter rdlWriter) {
            rdlWriter.WriteElementString("Width", _Width.ToString());
        }
        /// <summary>
        /// Starts from a zero width and then imports a cloned size, so the new column never shares
        /// an RDLSize with this one.
        /// </summary>
        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink) {
            MatrixColumn newMatrixColumn = new MatrixColumn(Report.ReportForClone, parentLink, "0 pt");
            newMatrixColumn.Width.Import((RDLSize)this._Width.Clone());
            return newMatrixColumn;
        }
    }
    /// <summary>
    /// Columns of a matrix; the default constructor inserts a single 1in column so a new matrix has
    /// at least one.
    /// </summary>
    public sealed class MatrixColumns : RDLReadOnlyCollection<MatrixColumn> {
        internal MatrixColumns(Report r, ReportLink p) : base(r, p) {
            // Construct Default TablizColumn
            MatrixColumn tc = new MatrixColumn(this.OwnerReport, 
                    this, "1in");
            this.Items.Insert(0, tc);
        }
        internal MatrixColumns(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) : base(r, p, xNode) {
        }
        protected override MatrixColumn CreateItem(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) {
            return new MatrixColumn(r, p, xNode);
        }
        /// <summary>
        /// Sum of the column widths, built fresh on each read; columns of 1in and 2in give 3in.
        /// </summary>
        public RDLSize Width {
            get {
                RDLSize sWidth = new RDLSize();
                foreach (MatrixColumn c in this) {
                    sWidth.Size += c.Width.Size;
                }
                return sWidth;
            }
        }
        /// <summary>
        /// Called by a child column when its width changes; a Reset tells listeners to re-read the
        /// whole collection.
        /// </summary>
        internal void OnChildSizeChanged() {
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
        /// <summary>
        /// Scales every column by the same factor, so the relative proportions stay the same.
        /// </summary>
        internal void ScaleWidth(double scale) {
            foreach (MatrixColumn c in this) {
                c.ScaleWidth(scale);
            }
        }
        /// <summary>
        /// The default constructor already inserts one 1in column before DeepClone receives the new
        /// collection.
        /// </summary>
        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink) {
            MatrixColumns newMatrixColumns = new MatrixColumns(Report.ReportForClone, (ReportLink)parentLink);
            return DeepClone(newMatrixColumns);
        }
    }
    /// <summary>
    /// One matrix row: its height, its cells, and a cache of the report items in the static row
    /// headers.
    /// </summary>
    public sealed class MatrixRow : ReportLink {
        private RDLSize _Height;        
        /// <summary>
        /// Set by every constructor and replaced in Clone; FindBy, WriteElementRDL and SyncNames
        /// use it without a null check.
        /// </summary>
        private MatrixCells _MatrixCells=null;
        // cache reportitems
        private ReportItem[] _ReportItems = null;

        /// <summary>
        /// Creates a row with the single default cell from MatrixCells and the given height string.
        /// </summary>
        internal MatrixRow(Report r, TorriRa.BusinessLayer.Report.IReportLink p, string cellHeight) : base(r, p) {
            _MatrixCells = new MatrixCells(r, this);
            Height.Import(new RDLSize(this.OwnerReport, cellHeight));
        }
        /// <summary>
        /// Parses Height and MatrixCells; non-element children are skipped and any other tag goes
        /// to ProcessUnknownElement.
        /// </summary>
        internal MatrixRow(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) : base(r, p) {
            foreach (System.Xml.XmlNode xNodeLoop in xNode.ChildNodes) {
                if (xNodeLoop.NodeType != System.Xml.XmlNodeType.Element) {
                    continue;
                }
                string tag;
                tag = xNodeLoop.Name;
                switch (tag) {
                    case "Height":
                        Height.Import(new RDLSize(r, xNodeLoop)); 
                        break;
                    case "MatrixCells":
                        _MatrixCells = new MatrixCells(r, this, xNodeLoop);
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                } // switch
            }
            // Both required fields are checked after the loop, so the order of the elements in the
            // XML does not matter.
            if (_MatrixCells == null) {
                RDLExceptionHelper.WriteOneItemMissingRequiredFieldMessage("MatrixCells", this.GetType().Name);
            }
            if (_Height == null) {
                RDLExceptionHelper.WriteOneItemMissingRequiredFieldMessage("Height",this.GetType().Name);
            }
        }

        /// <summary>
        /// The parent passed in must already be attached to a Matrix, because the loop reads the
        /// grandparent's column count; with 3 columns, 1 default cell plus 2 added gives 3 cells.
        /// </summary>
        internal MatrixRow(Report r, TorriRa.BusinessLayer.Report.IReportLink p, string cellHeight, int cellNumbers) : base(r, p) {
            _MatrixCells = new MatrixCells(r, this);
            for (int i = 0; i < ((Matrix)this.ParentElement.ParentElement).MatrixColumns.Count - 1; i++) {
                ((IInternalCollection<MatrixCell>)_MatrixCells).Add(new MatrixCell(this.OwnerReport, _MatrixCells));
            }
            Height.Import(new RDLSize(this.OwnerReport, cellHeight));
        }
        /// <summary>
        /// Works like MatrixColumn.Width: a change raises Height on this row and a Reset on the
        /// parent MatrixRows, which must be the parent type or the cast throws.
        /// </summary>
        public RDLSize Height {
            get {
                if (_Height == null) {
                    Height = new RDLSize();
                }
                return _Height;
            }
            private set {
                _Height = value;
                _Height.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
                    OnPropertyChanged("Height");
                    ((MatrixRows)this.ParentElement).OnChildSizeChanged();
                };
            }
        }
        public MatrixCells MatrixCells {
            get {
                return _MatrixCells;
            }
        }
        /// <summary>
        /// Delegates to the cells, so the row needs as much height as its tallest cell's minimum.
        /// </summary>
        public RDLSize MinHeight() {
            return _MatrixCells.MinHeight();
        }
        /// <summary>
        /// Unlike the column version, only row groupings are cached, one slot each; the row's own
        /// matrix cells stay in place.
        /// </summary>
        internal void CachReportItems() {
            int rowId = ((MatrixRows)ParentElement).IndexOf(this);
            Matrix matrix = (Matrix)ParentElement.ParentElement;

            // With 2 row groupings the array has 2 slots; a grouping without static rows keeps a
            // null slot so later slots stay aligned.
            _ReportItems = new ReportItem[matrix.RowGroupings.Count];
            int index = 0;

            foreach (RowGrouping rowGrouping in matrix.RowGroupings) {
                if (rowGrouping.StaticRows == null) {
                    _ReportItems[index++] = null;
                }
                else {
                    _ReportItems[index++] = rowGrouping.StaticRows[rowId].ReportItem;
                }
            }
        }

        /// <summary>
        /// Moves the cached static-row items back at this row's current index; the array length is
        /// not compared with the grouping count here.
        /// </summary>
        internal void RevertReportItems() {
            if (_ReportItems == null) {
                return;
            }
            int rowId = ((MatrixRows)ParentElement).IndexOf(this);
            Matrix matrix = (Matrix)ParentElement.ParentElement;
       
            int index = 0;
            // Each grouping consumes one slot in both branches, mirroring the order used when
            // caching.
            foreach (RowGrouping rowGrouping in matrix.RowGroupings) {
                if (rowGrouping.StaticRows != null) {
                    // A grouping with static rows must have cached a real item to move back.
                    if (_ReportItems[index] == null) {
                        throw new System.NotSupportedException("Assuming reportItem should not be null for StaticRows' Cell");
                    }
                    _ReportItems[index++].MoveTo(rowGrouping.StaticRows[rowId]);
                }
                else {
                    // A grouping without static rows must have cached null; anything else means
                    // the matrix changed shape since caching.
                    if (_ReportItems[index++] != null) {
                        throw new System.NotSupportedException("Assuming reportItem should be null for DynamicRows' Cell");
                    }
                }
            }
            
        }

        #region Automatic Generated Code
        /// <summary>
        /// Height is written before the cells, as the property pass of the RDL output.
        /// </summary>
        protected override void WritePropertyRDL(System.Xml.XmlTextWriter rdlWriter) {
                rdlWriter.WriteElementString("Height", Height.ToString());
        }
        protected override void WriteElementRDL(System.Xml.XmlTextWriter rdlWriter) {
            _MatrixCells.WriteRdl(rdlWriter);
          
        }
        /// <summary>
        /// Name syncing only concerns the cells, which hold the report items.
        /// </summary>
        internal override void SyncNames(SyncType type) {
            _MatrixCells.SyncNames(type);
        }
        
        #endregion

        /// <summary>
        /// Lookup by key only searches the cells; the row holds nothing else that can be found.
        /// </summary>
        internal override TorriRa.BusinessLayer.Report.IPersistible FindBy(object key) {
            return this._MatrixCells.FindBy(key);
        } 

        /// <summary>
        /// Import keeps the existing size object, so the Height subscription survives; 0.25in
        /// scaled by 2 gives 0.5in.
        /// </summary>
        internal void ScaleHeight(double scale) {
            this._Height.Import(_Height * scale);
            OnPropertyChanged("Height");
        }
       
        /// <summary>
        /// The "0 pt" constructor builds a throwaway one-cell collection, which is then replaced by
        /// a clone of this row's cells parented to the new row.
        /// </summary>
        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink) {
            DEBUGConstraint();

            MatrixRow newMatrixRow = new MatrixRow(Report.ReportForClone, parentLink, "0 pt");
            newMatrixRow.Height.Import((RDLSize)this._Height.Clone());
            
            newMatrixRow._MatrixCells = (MatrixCells)this._MatrixCells.Clone(newMatrixRow);
            
            return newMatrixRow;
        }

        /// <summary>
        /// The new owner is pushed down to the cells after the base has updated this row.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport) {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);
            _MatrixCells.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Named references are refreshed in the cells only when a cell collection exists.
        /// </summary>
        public override void UpdateNamedReferences() {
            base.UpdateNamedReferences();
            if (_MatrixCells != null) {
                MatrixCells.UpdateNamedReferences();
            }
        }

        /// <summary>
        /// Writes a trace line naming this element's tag and the method that called it, taken from
        /// stack frame 1.
        /// </summary>
        protected override void DEBUGConstraint() {
            string callingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for "+this.GetTag()+" called by "+callingMethod);
        }
    }
    /// <summary>
    /// The default constructor adds a single 0.25in row so a new matrix has at least one row.
    /// </summary>
    public sealed class MatrixRows : RDLReadOnlyCollection<MatrixRow> {
        internal MatrixRows(Report r, ReportLink p)
            : base(r, p) {
            MatrixRow tr = new MatrixRow(this.OwnerReport, this, "0.25in");
            
            
            this.Items.Add(tr);
            
        }
        internal MatrixRows(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode)
            : base(r, p, xNode) {
        }
        protected override MatrixRow CreateItem(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) {
            return new MatrixRow(r, p, xNode);
        }
        /// <summary>
        /// Sum of the row heights, built fresh on each read; rows of 0.25in and 0.5in give 0.75in.
        /// </summary>
        internal RDLSize Height {
            get {
                RDLSize sHeight = new RDLSize();
                foreach (MatrixRow cr in this) {
                    sHeight.Size += cr.Height.Size;
                }
                return sHeight;
            }
        }
        /// <summary>
        /// Called by a child row when its height changes; a Reset tells listeners to re-read the
        /// whole collection.
        /// </summary>
        internal void OnChildSizeChanged() {
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
        /// <summary>
        /// Scales every row by the same factor, so the relative proportions stay the same.
        /// </summary>
        internal void ScaleHeight(double scale) {
            foreach (MatrixRow r in this) {
                r.ScaleHeight(scale);
            }
        }
        /// <summary>
        /// The default constructor already adds one 0.25in row before DeepClone receives the new
        /// collection.
        /// </summary>
        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink) {
            MatrixRows newMatrixRows = new MatrixRows(Report.ReportForClone, (ReportLink)parentLink);
            return DeepClone(newMatrixRows);
        }
    }
    /// <summary>
    /// Shared base for page header and page footer regions; it is created with a null parent and
    /// takes its width from the owning report.
    /// </summary>
    public abstract class PageHeaderOrFooter : ReportLink, 
        TorriRa.BusinessLayer.Report.IRdlReportRegion, 
        TorriRa.BusinessLayer.Report.IHasReportItems, 
        TorriRa.BusinessLayer.Report.IReportItemContainer, 
        TorriRa.BusinessLayer.Report.IReportLink, 
        System.ICloneable, 
        TorriRa.BusinessLayer.Report.IRdlBase, 
        System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// The child fields stay null unless they are parsed or first read through their getters;
        /// writing and owner updates skip the null ones.
        /// </summary>
        private ReportItems _ReportItems;
        private RDLSize _Height;
        private bool _PrintOnFirstPage;
        private bool _PrintOnLastPage;
        private Style _Style;
       
        /// <summary>
        /// Builds an empty region of the given height string.
        /// </summary>
        internal PageHeaderOrFooter(Report r, string height) : base(r, null) {
            Height.Import(new RDLSize(this.OwnerReport, height));
        }
        /// <summary>
        /// Height is read in its own first pass so it is set before ReportItems and Style are
        /// built, whatever order the elements appear in.
        /// </summary>
        internal PageHeaderOrFooter(Report r, System.Xml.XmlNode xNode) : base(r, null) {
            foreach (System.Xml.XmlNode xNodeLoop in xNode.ChildNodes) {
                string tag = xNodeLoop.Name;
                switch (tag) {
                    case "Height":
                        Height.Import(new RDLSize(r, xNodeLoop));
                        break;
                } // swtich
            }
            // The second pass handles everything else; non-element nodes are skipped only here,
            // since the first pass matches by name alone.
            foreach (System.Xml.XmlNode xNodeLoop in xNode.ChildNodes) {
                if (xNodeLoop.NodeType != System.Xml.XmlNodeType.Element) {
                    continue;
                }
                string tag;
                tag = xNodeLoop.Name;
                switch (tag) {
                    case "Height": // Dealth with above
                        break;
                    case "PrintOnFirstPage":
                        _PrintOnFirstPage = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "PrintOnLastPage":
                        _PrintOnLastPage = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "ReportItems":
                        _ReportItems = new ReportItems(r, this, xNodeLoop);
                        break;
                    case "Style":
                        _Style = new Style(r, this, xNodeLoop);
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                } // switch
            }
            // A missing Height is reported after both passes, once every child has been seen.
            if (_Height == null) {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Height", this.GetType().Name);
            }
        }
        /// <summary>
        /// Headers and footers are always as wide as the report, so there is no separate width to
        /// store.
        /// </summary>
        internal RDLSize Width {
            get { return this.OwnerReport.Width; }
        }
        /// <summary>
        /// Unlike matrix rows, a height change raises only this region's own PropertyChanged; there
        /// is no parent collection to notify.
        /// </summary>
        public RDLSize Height {
            get {
                if (_Height == null) {
                    Height = new RDLSize();
                }
                return _Height;
            }
            private set {
                _Height = value;
                _Height.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
                    OnPropertyChanged("Height");
                };
            }
        }
        /// <summary>
        /// Notifies only on an actual change, so assigning the same value raises no event.
        /// </summary>
        public bool PrintOnFirstPage {
            get { return this._PrintOnFirstPage; }
            set {
                if (_PrintOnFirstPage != value) {
                    _PrintOnFirstPage = value;
                    OnPropertyChanged("PrintOnFirstPage");
                }
            }
        }
        public bool PrintOnLastPage {
            get { return this._PrintOnLastPage; }
            set {
                if (_PrintOnLastPage != value) {
                    _PrintOnLastPage = value;
                    OnPropertyChanged("PrintOnLastPage");
                }
            }
        }
        /// <summary>
        /// Created on first read, so asking for the items adds an empty collection that will then
        /// be written out.
        /// </summary>
        public ReportItems ReportItems {
            get {
                if (_ReportItems == null) {
                    _ReportItems = new ReportItems(this.OwnerReport, this);
                }
                return _ReportItems;
            }
        }
        public Style Style {
            get {
                if (_Style == null) {
                    _Style = new Style(this.OwnerReport, this);
                }
                return _Style;
            }
        }

        /// <summary>
        /// Decides whether an item may be placed in a header or footer: data regions and subreports
        /// are refused, and so is any rectangle holding one at any depth.
        /// </summary>
        public bool CanContain(ReportItem reportItem) {
            // NO dataregion allowed at all
            if (reportItem is DataRegion) {
                return false;
            }
            // No subreport allowed no matter contain reportitems or not
            if (reportItem is Subreport) {
                return false;
            }
            // rectangle should be able to contain reportitems
            if (reportItem is Rectangle) {
                // Only direct children are checked here; a nested rectangle goes back through
                // CanContain, so a rectangle inside a rectangle holding a Subreport returns false.
                foreach (ReportItem subReportItem in ((Rectangle)reportItem).ReportItems) {
                    if (subReportItem is DataRegion) {
                        return false;
                    }
                    if (subReportItem is Subreport) {
                        return false;
                    }
                    // if subReportItem is rectangle, call CanContain() recursively
                    if (subReportItem is Rectangle) {
                        if (!CanContain(subReportItem)) {
                            return false;
                        }
                    }
                }
                return true;
            }
            return true;            
        }



        /// <summary>
        /// The two flags are written only when true; when the elements are missing the fields keep
        /// their default of false, so false round-trips by omission.
        /// </summary>
        protected override void WritePropertyRDL(System.Xml.XmlTextWriter rdlWriter) {
            rdlWriter.WriteElementString("Height", RDLUtil.ToString(this.Height));
            if (_PrintOnFirstPage) {
                rdlWriter.WriteElementString("PrintOnFirstPage", RDLUtil.ToString(this.PrintOnFirstPage));
            }
            if (_PrintOnLastPage) {
                rdlWriter.WriteElementString("PrintOnLastPage", RDLUtil.ToString(this.PrintOnLastPage));
            }
        }
        /// <summary>
        /// Items and Style are written only if they were parsed or created through their getters.
        /// </summary>
        protected override void WriteElementRDL(System.Xml.XmlTextWriter rdlWriter) {
            if (_ReportItems != null) {
                _ReportItems.WriteRdl(rdlWriter);
            }
            if (_Style != null) {
                _Style.WriteRdl(rdlWriter);
            }
        }


        /// <summary>
        /// Without a report item collection there is nothing to find, so the result is null.
        /// </summary>
        internal override TorriRa.BusinessLayer.Report.IPersistible FindBy(object key) {
            if (this._ReportItems != null) {
                return _ReportItems.FindBy(key);
            }
            return null;
        }
        
       /// <summary>
       /// The new owner is pushed to the items and the style only when they exist.
       /// </summary>
       internal override void UpdateOwner(Report ownerReport) {
            base.UpdateOwner(ownerReport);
            if (this._ReportItems != null) {
                _ReportItems.UpdateOwner(ownerReport);
            }
            if (this._Style != null) {
                _Style.UpdateOwner(ownerReport);
            }
        }
      


        protected override void DEBUGConstraint() {
            string callingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + callingMethod);
        }
    }
    /// <summary>
    /// A named parameter holding a value expression and an optional Omit flag.
    /// </summary>
    [System.Serializable]
    public sealed class Parameter
        : ReportLink, 
        TorriRa.BusinessLayer.Report.IIdentifiable, 
        TorriRa.BusinessLayer.Report.IRdlBase, 
        System.ComponentModel.INotifyPropertyChanged {
        private string _Name;
        private Expression _Value;
        private Expression<bool> _Omit;

        /// <summary>
        /// Builds a parameter from a name and a value source; the Value getter creates the
        /// expression before the source is set and validated.
        /// </summary>
        public Parameter(Report r, 
            TorriRa.BusinessLayer.Report.IReportLink p, 
            string name, 
            string value) : base(r, p) {
            _Name = name;
            Value.SetSourceAndValidate(value);
        }
        /// <summary>
        /// Name comes from an attribute, while Value and Omit come from child elements; anything
        /// unknown is passed to the matching handler.
        /// </summary>
        public Parameter(Report r, 
            TorriRa.BusinessLayer.Report.IReportLink p, 
            System.Xml.XmlNode xNode) : base(r, p) {
            // Deal with attributes
            foreach (System.Xml.XmlAttribute xAttr in xNode.Attributes) {
                string tag = xAttr.Name;
                switch (tag) {
                    case "Name":
                        _Name = xAttr.Value;
                        break;
                    default:
                        this.ProcessUnknownAttribute(xAttr);
                        break;
                } // switch
            }
            // Deal with elements
            foreach (System.Xml.XmlNode xNodeLoop in xNode.ChildNodes) {
                if (xNodeLoop.NodeType != System.Xml.XmlNodeType.Element) {
                    continue;
                }
                string tag;
                tag = xNodeLoop.Name;
                switch (tag) {
                    case "Value":
                        Value.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "Omit":
                        Omit.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    default:
                        this.ProcessUnknownElement(xNodeLoop);
                        break;
                } // switch
            } // foreach

            // Verify all required elements have been processed
            if (_Name == null) {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Name", this.GetType().Name);
            }
            // _Value is only null here if no Value element appeared, since reading the Value
            // property creates it.
            if (_Value == null) {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Value", this.GetType().Name);
            }
        }
        /// <summary>
        /// A change event is raised only when the new name differs from the current one.
        /// </summary>
        public string Name {
            get { return _Name; }
            set {
                if (value == null) {
                    RDLExceptionHelper.WriteNoEmptyValueAllowedMessage("Name", this.GetType().Name);
                }
                if (_Name != value) {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// Always mirrors Name; assigning to it has no effect.
        /// </summary>
        public string DisplayName {
            get { return _Name; }
            set { } // this is a noop because it is the same as the name and can not be set
        }
        /// <summary>
        /// Created on first read as a Variant expression with an empty source, parented to this
        /// parameter.
        /// </summary>
        public Expression Value {
            get {
                if (_Value == null) {
                    _Value = new Expression(this.OwnerReport, this, 
                        "", TorriRa.BusinessLayer.Report.ExpressionType.Variant);
                    _Value.ParentElement = this;
                }
                return _Value;
            }
        }
        /// <summary>
        /// Created on first read with the source "false", so a parameter without an Omit element is
        /// not omitted.
        /// </summary>
        public Expression<bool> Omit {
            get {
                if (_Omit == null) {
                    _Omit = new Expression<bool>(this.OwnerReport, this, "false");
                }
                return _Omit;
            }
        }

        /// <summary>
        /// Value goes through its getter and is therefore always written; Omit is written only when
        /// it exists and evaluates to true.
        /// </summary>
        protected override void WritePropertyRDL(System.Xml.XmlTextWriter rdlWriter) {
            rdlWriter.WriteAttributeString("Name", this.Name);
            rdlWriter.WriteElementString("Value", this.Value.Source);
            if (_Omit != null && _Omit.Value == true) {
                rdlWriter.WriteElementString("Omit", _Omit.Source);
            }
        }
        /// <summary>
        /// Built with empty name and value, then the fields are copied directly; each expression is
        /// cloned onto the new parameter only if it exists here.
        /// </summary>
        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink) {
            DEBUGConstraint();

            Parameter parameter = new Parameter(Report.ReportForClone, parentLink, "", "");
            
            // redundance in case constructor does something different
            parameter._Name = _Name;
            if (_Value != null) {
                parameter._Value = (Expression)_Value.Clone(parameter);
            }
            if (_Omit != null) {
                parameter._Omit = (Expression<bool>)_Omit.Clone(parameter);
            }

            return parameter;
        }
        /// <summary>
        /// The new owner is pushed to each expression that exists, after the base has updated this
        /// parameter.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport) {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);
            if (_Value != null) {
                _Value.UpdateOwner(ownerReport);
            }
            if (_Omit != null) {
                _Omit.UpdateOwner(ownerReport);
            }
        }
        /// <summary>
        /// Expressions are revalidated only if they were created, so reading them here never adds
        /// new ones.
        /// </summary>
        public override void UpdateNamedReferences() {
            base.UpdateNamedReferences();
            if (_Value != null) {
                Value.Validate(true);
            }
            if (_Omit != null) {
                Omit.Validate(true);
            }
        }
        protected override void DEBUGConstraint() {
            string callingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + callingMethod);
        }
    }
    /// <summary>
    /// Parameter collection; each parsed node becomes a Parameter through CreateItem.
    /// </summary>
    [System.Serializable]
    public sealed class Parameters : ReportLinkCollection<Parameter> {
        internal 
            Parameters(Report r, 
            TorriRa.BusinessLayer.Report.IReportLink p) : base(r, p) {
        }
        internal
            Parameters(Report r, 
            TorriRa.BusinessLayer.Report.IReportLink p, 
            System.Xml.XmlNode xNode) : base(r, p, xNode) {
        }
        protected override Parameter CreateItem(Report r, 
            TorriRa.BusinessLayer.Report.IReportLink p, 
            System.Xml.XmlNode xNode) {
            return new Parameter(r, p, xNode);
        }
        /// <summary>
        /// Creates a parameter parented to this collection, appends it, and returns it so the
        /// caller can change it further.
        /// </summary>
        public Parameter Add(string name, string value) {
            Parameter p = new Parameter(this.OwnerReport, this, name, value);
            Items.Add(p);
            return p;
        }
        /// <summary>
        /// The new collection starts empty and is filled by DeepClone.
        /// </summary>
        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink) {
            Parameters newParameters = new Parameters(Report.ReportForClone, (ReportLink)parentLink);
            return DeepClone(newParameters);
        }
    }
}
