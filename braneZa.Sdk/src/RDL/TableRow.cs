using System;
using System.Xml;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Collections;
using TorriRa.Sdk;
using TorriRa.BusinessLayer.Report;
using IReportLink = TorriRa.BusinessLayer.Report.IReportLink;

namespace TorriRa.RDL
{
    /// <summary>
    /// Define a row of cells in the table. 
    /// </summary>
    [DesignerCategory("Code"), System.ComponentModel.ToolboxItem(false)]
    public sealed class TableRow : ReportLink
    {
        TableCells _TableCells = null;
        RDLSize _Height = null;         // height of table row
        Visibility _Visibility = null;  // do we show row
        bool _UserSettingApplied = false; //Indicate whether the user resize the table row larger than the textboxes inside

        Stack _MergedCellStack = new Stack();   //store the colspan and value of the merged cells

        internal TableRow(Report r, IReportLink p,                // required parameters
            string rowHeight,
            int numberOfColumns)
            : base(r, p)
        {

            if (!String.IsNullOrEmpty(rowHeight))
            {
                // Reading Height creates a zero size with the change handler attached before the
                // value is imported. With an empty height string, no cells are created and the
                // cell collection stays null.
                Height.Import(new RDLSize(OwnerReport, rowHeight));
                if (_TableCells == null)
                    _TableCells = new TableCells(r, this, numberOfColumns);
            }

        }
        /// <summary>
        /// Child elements are read in document order. Unknown elements are passed to
        /// ProcessUnknownElement, and missing TableCells or Height is only logged, not thrown.
        /// </summary>
        internal TableRow(Report r, IReportLink p, System.Xml.XmlNode xNode)
            : base(r, p)
        {
            // Loop thru all the child nodes
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "TableCells":
                        _TableCells = new TableCells(r, this, xNodeLoop);
                        break;
                    case "Height":
                        this.Height.Import(new RDLSize(r, xNodeLoop));
                        break;
                    case "Visibility":
                        _Visibility = new Visibility(r, this, xNodeLoop);
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }

            // Handle missing (and required) elements & must have at least 1 cell
            if (_TableCells == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("TableCells", this.GetType().Name);

            if (_Height == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Height", this.GetType().Name);
        }
        /// <summary>
        //  Required: Defines each of the table cells in the table.
        /// </summary>
        public TableCells TableCells
        {
            get { return _TableCells; }
        }

        /// <summary>
        ///  Optional, Units (default .5"): Height of the row in the table. 
        /// </summary>
        public RDLSize Height
        {
            get
            {
                // A missing height defaults to zero inches through the setter, so the change
                // handler is always attached.
                if (_Height == null)
                    Height = new RDLSize(this.OwnerReport, "0 in");
                return _Height;
            }
            private set
            {
                // Only valid value is RDLSize
                if (value != null)
                {
                    _Height = value;
                    _Height.PropertyChanged += this.HeightPropertyChanged; //add event handler for compact framework
                }
            }
        }

        /// <summary>
        /// Controls the visibility of the item at the time that the report is rendered. 
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                if (_Visibility == null)
                    _Visibility = new Visibility(this.OwnerReport, this);
                return _Visibility;
            }
        }
        /// <summary>
        /// Event handling when the row height changed by design
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void HeightPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            double scale = ((RDLSizePropertyChangedEventArgs)e).Ratio;
            // Worked example: if the height grows from 0.5in to 0.75in, the ratio is 1.5, so the
            // offset is 0.75 - (0.75 / 1.5) = 0.25in. A shrink gives a negative offset. The offset
            // is passed to the table so its height changes by the same amount.
            RDLSize heightOffset = _Height - (_Height / scale);

            //Shrink row height, validate minimum row height
            if (scale < 1)
            {
                // A shrink may not go below the tallest cell content. Past that point the row is
                // clamped to the minimum.
                RDLSize minHeight = MinHeight();
                if (_Height < minHeight)
                {
                    //Change heightOffset when minimum height is reached. The new height offset is the new height minus the previsou height
                    heightOffset = minHeight - (_Height / scale);
                    _Height.Import(minHeight);
                    _UserSettingApplied = false;
                }
            }
            // This runs after the clamp branch, so the flag is always true when this handler
            // returns. The false set inside the clamp never takes effect.
            _UserSettingApplied = true;
            OnPropertyChanged("Height");

            UpdateTableHeight(heightOffset);

        }
        /// <summary>
        /// Calculate the minimum height of the current table row accoring to the textboxes inside
        /// </summary>
        /// <returns>Minimum Row height</returns>
        public RDLSize MinHeight()
        {
            // Cells without a report item add nothing, so an empty row has a minimum of zero.
            RDLSize minHeight = new RDLSize(null, "0 in");
            if (this.TableCells != null && this.TableCells.Count > 0)
            {
                foreach (TableCell t in this.TableCells)
                {
                    if (t.ReportItem != null)
                    {
                        RDLSize newValue = t.MinHeight();
                        if (newValue > minHeight)
                            minHeight = newValue;
                    }
                }
            }
            return minHeight;
        }
        /// <summary>
        /// Update the table height after the row height changed.
        /// </summary>
        /// <param name="rowHeightMargin">The height offfset</param>
        private void UpdateTableHeight(RDLSize rowHeightMargin)
        {
            // The row is three levels below its owner, so that element is taken as either a Table
            // or a TableGroup. The cast throws if it is not a ReportLink.
            ReportLink parent = (ReportLink)this.ParentElement.ParentElement.ParentElement;
            if (parent is Table)
                ((Table)parent).UpdateHeight(rowHeightMargin);

            if (parent is TableGroup)
                ((Table)parent.ParentElement.ParentElement).UpdateHeight(rowHeightMargin);
        }
        /// <summary>
        /// Event handling when a textbox change its height, this is an internal method, called by Report object.
        /// </summary>
        /// <param name="txtboxHeight"></param>
        internal void UpdateHeight(RDLSize txtboxHeight)
        {
            RDLSize minHeight = new RDLSize(this.OwnerReport, "0 in");
            minHeight = MinHeight();

            RDLSize heightOffset = new RDLSize(this.OwnerReport, "0 in");
            // The row only grows when this textbox is the tallest content in the row and is taller
            // than the default row size. Other textboxes are handled by the else branch.
            if (txtboxHeight.Equals(minHeight) && txtboxHeight > new RDLSize(this.OwnerReport, Constants.TableDefaults.RowSize))
            {
                if (txtboxHeight > this.Height)
                {
                    heightOffset = txtboxHeight - _Height;
                    _Height.Import(txtboxHeight);
                    _UserSettingApplied = false;
                }
                else
                {
                    // A height the user chose larger than the contents is kept. The row follows
                    // the textbox only while no user setting applies.
                    if (!_UserSettingApplied)
                    {
                        heightOffset = txtboxHeight - this.Height;
                        this.Height.Import(txtboxHeight);
                        _UserSettingApplied = false;
                    }
                }
                OnPropertyChanged("Height");
                UpdateTableHeight(heightOffset);
            }
            else
            {
                // A row with no cell content has a minimum of zero, so it is left untouched.
                if (minHeight.Size == 0)
                {
                    return;
                }
                if (txtboxHeight > minHeight)
                {
                    // The content has shrunk below the textbox's old height, so the row drops to
                    // the new minimum.
                    heightOffset = txtboxHeight - minHeight;
                    this.Height.Import(minHeight);
                    OnPropertyChanged("Height");
                    UpdateTableHeight(heightOffset);
                }
            }
        }

        /// <summary>
        /// Get the max scale lowest size the user could set which keep the row height fit the contents.
        /// </summary>
        /// <returns></returns>
        internal double GetMaxScale()
        {
            // The result is the smallest scale that keeps the contents visible. For example, a
            // minimum of 0.4in over a height of 0.8in gives 0.5. This divides by the current
            // height, so a zero height gives no usable scale.
            return MinHeight() / _Height;
        }
        /// <summary>
        /// Scale or resize the row height according to the input parameter.
        /// </summary>
        /// <param name="scale"></param>
        internal void ChangeHeight(double scale)
        {
            if(scale < 1)
            {
                RDLSize minHeight = MinHeight();
                // Scaling down below the content minimum clamps the row to the minimum instead.
                // The scale recomputed on the next line is not used after the return.
                if (Height * scale < minHeight)
                {
                    scale = _Height / minHeight;
                    _Height.Import(minHeight);
                    OnPropertyChanged("Height");
                    return;
                }
            }
            // Only a scale of 1 or more, or a shrink that still fits the contents, reaches this
            // line.
            this.Height.Import(_Height * scale);
            OnPropertyChanged("Height");
        }

        internal Stack MergedCellStack
        {
            get { return _MergedCellStack; }
        }
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            rdlWriter.WriteElementString("Height", RDLUtil.ToString(_Height));
        }
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            _TableCells.WriteRdl(rdlWriter);
            // Write out the optional elements
            if (_Visibility != null)
                _Visibility.WriteRdl(rdlWriter);
        }
        /// <summary>
        /// Merge cells from the input index.
        /// </summary>
        /// <param name="startIndex">Start index</param>
        /// <param name="endIndex">End index</param>
        /// <returns>Merged cells</returns>
        public TableCell[] MergeCells(int startIndex, int endIndex)
        {
            // The array length is set before the range is checked, so an inverted range such as 3
            // to 1 gives a length of -1 and throws here.
            TableCell[] mergedCell = new TableCell[endIndex - startIndex + 1];
            int index = 0;

            if (_TableCells != null)
            {
                int cellCount = 0;
                bool isTextbox = true;
                int totalColSpan = 0;

                cellCount = _TableCells.Count; ;

                // Indexes are positions in the current cell list, not column numbers. Both ends
                // are inclusive, and endIndex must be a valid position.
                if (startIndex < 0 || startIndex > endIndex || endIndex > cellCount - 1)
                {
                    RDLExceptionHelper.WriteInvalidIndexMessage(this.GetType().Name);
                }
                else
                {

                    TableCell oldCell = _TableCells[startIndex];
                    if (oldCell.ReportItem == null)
                    {
                        //store the old colspan to stack.
                        _MergedCellStack.Push(oldCell.ColSpan);
                        isTextbox = false;
                    }
                    foreach (TableCell t in _TableCells)
                    {

                        // IndexOf is a linear search run for every cell, so the loop is quadratic
                        // in the number of cells in the row.
                        if (_TableCells.IndexOf(t) >= startIndex && _TableCells.IndexOf(t) <= endIndex)
                        {
                            //store the merged cells in mergedCell array for Undo merge cells
                            mergedCell[index] = t;
                            index += 1;
                            if (t.ReportItem != null)
                            {
                                if (_TableCells.IndexOf(t) == startIndex)
                                {
                                    //store the old colspan and old value to stack.
                                    _MergedCellStack.Push(oldCell.ColSpan);
                                    // The stack gets the colspan first and then the textbox
                                    // source. UndoMergeCells pops them in reverse order, so the
                                    // two methods must push and pop in matching order.
                                    if (t.ReportItem.GetType().Name == "Textbox")
                                        _MergedCellStack.Push(((Textbox)oldCell.ReportItem).Value.Source);
                                    else
                                        isTextbox = false;
                                }
                                else
                                {
                                    //add value to textbox and store it into stack.
                                    if (isTextbox && t.ReportItem.GetType().Name == "Textbox" && ((Textbox)t.ReportItem).Value.Source != null
                                        && ((Textbox)_TableCells[startIndex].ReportItem).Value.InternalExpression is RDL.Constant
                                        && ((Textbox)t.ReportItem).Value.InternalExpression is RDL.Constant)
                                    {
                                        ((Textbox)_TableCells[startIndex].ReportItem).Value.SetSourceAndValidate(((Textbox)_TableCells[startIndex].ReportItem).Value.Source + " " + ((Textbox)t.ReportItem).Value.Source);


                                    }
                                }

                            }

                            totalColSpan += t.ColSpan;
                        }

                    }

                    // The first cell's new colspan is the sum of all merged colspans. For example,
                    // merging cells that span 1, 2 and 1 columns gives 4.
                    _TableCells[startIndex].ColSpan = totalColSpan;

                    // Each removal shifts the next merged cell into position startIndex + 1. That
                    // is why the same index is removed endIndex - startIndex times.
                    for (int i = startIndex + 1; i < endIndex + 1; i++)
                    {
                        ((IInternalCollection<TableCell>)_TableCells).RemoveAt(startIndex + 1);
                    }
                }
            }

            return mergedCell;

        }

        /// <summary>
        /// Undo merge of the input cells.
        /// </summary>
        /// <param name="startIndex">Start index.</param>
        /// <param name="mergedCell">Cell t undo merge.</param>
        public void UndoMergeCells(int startIndex, TableCell[] mergedCell)
        {

            // The textbox branch expects both a source string and a colspan on the stack. The
            // source is popped first because it was pushed last.
            if (mergedCell[0].ReportItem is Textbox && _MergedCellStack.Count >= 2)
            {
                for (int i = 0; i < mergedCell.Length; i++)
                {
                    if (i == 0)
                    {
                        ((Textbox)_TableCells[startIndex].ReportItem).Value.SetSourceAndValidate((string)_MergedCellStack.Pop());
                        _TableCells[startIndex].ColSpan = (int)_MergedCellStack.Pop();
                    }
                    else
                    {
                        ((IInternalCollection<TableCell>)_TableCells).Insert(startIndex + i, mergedCell[i]);
                    }
                }
            }
            else if (_MergedCellStack.Count >= 1)
            {
                // For a first cell that is not a textbox, only the colspan was pushed, so only one
                // value is popped.
                _TableCells[startIndex].ColSpan = (int)_MergedCellStack.Pop();

                for (int i = 1; i < mergedCell.Length; i++)
                {

                    ((IInternalCollection<TableCell>)_TableCells).Insert(startIndex + i, mergedCell[i]);
                }
            }
        }

        /// <summary>
        /// Swap cells
        /// </summary>
        /// <param name="cell1">Cell 1</param>
        /// <param name="cell2">Cell 2</param>
        public void SwapCell(TableCell cell1, TableCell cell2)
        {
            // Both cells must belong to this row. Otherwise an RDLException is thrown.
            if (_TableCells != null && _TableCells.Contains(cell1) && _TableCells.Contains(cell2))
                _TableCells.Swap(cell1, cell2);
            else
                throw new RDLException("invalid cells");

        }

        internal override void SyncNames(SyncType type)
        {
            _TableCells.SyncNames(type);
        }

        internal override IPersistible FindBy(object key)
        {
            return _TableCells.FindBy(key);
        }

        #region Factory Methods
        internal override object Clone(IReportLink parent)
        {
            DEBUGConstraint();

            // A placeholder height and a single column are used here, because the cells and height
            // are replaced by the cloned values just below.
            TableRow tr = new TableRow(Report.ReportForClone, parent, "1pt", 1);
            //cell and number of columns are temporary due to it will be overwritened by clone
            tr._TableCells = (TableCells)_TableCells.Clone(tr);
            // Importing into the row's own Height keeps the PropertyChanged handler attached.
            // Assigning the cloned size directly would leave it detached.
            tr.Height.Import((RDLSize)this._Height.Clone());
            if (this._Visibility != null)
                tr._Visibility = (Visibility)this._Visibility.Clone(tr);
            return tr;
        }

        /// <summary>
        /// Updates the owner reports on this object and all its child objects. 
        /// </summary>
        /// <param name="ownerReport">New owner report.</param>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            _TableCells.UpdateOwner(ownerReport);
            if (_Visibility != null)
                _Visibility.UpdateOwner(ownerReport);
        }
        #endregion

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_TableCells != null)
                this.TableCells.UpdateNamedReferences();

            if (_Visibility != null)
                this.Visibility.UpdateNamedReferences();
        }

        protected override void DEBUGConstraint()
        {
            // Tracing is skipped for clone placeholder reports. Frame 1 is the method that called
            // this constraint check.
            if (this.OwnerReport != Report.ReportForClone)
            {
                StackTrace stackTrace = new StackTrace();           // get call stack
                StackFrame[] stackFrames = stackTrace.GetFrames();  // get method calls (frames)

                // write call stack method names
                string metodName = stackFrames[1].GetMethod().Name;
                Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + metodName);
            }
        }
    }
    /// <summary>
    /// Collection of the rows in the table. 
    /// </summary>
    [DesignerCategory("Code"), System.ComponentModel.ToolboxItem(false)]
    public sealed class TableRows : ReportLinkCollection<TableRow>
    {
        internal TableRows(Report r, IReportLink p)
            : base(r, p)
        {
        }

        internal TableRows(Report r, IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }
        #region Collection
        // Make sure we are always a TableRow
        protected override TableRow CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new TableRow(r, p, xNode);
        }
        /// <summary>
        /// Add an item in the index with specific row height
        /// </summary>
        /// <param name="index"></param>
        /// <param name="rowHeight"></param>
        /// <returns></returns>
        public TableRow Add(int index, string rowHeight)
        {
            int columncount = 0;
            // A row directly under a Table takes its column count from that Table. Otherwise the
            // row sits in a group and the Table is two levels further up.
            if (this.ParentElement.ParentElement is Table)
                columncount = ((Table)this.ParentElement.ParentElement).TableColumns.Count;
            else
                columncount = ((Table)this.ParentElement.ParentElement.ParentElement.ParentElement).TableColumns.Count;
            TableRow t = new TableRow(Report.ReportForFactory, this, rowHeight, columncount);
            this.Insert(index, t);
            return t;
        }
        //0002799: File > New > Table: Design view looks weird with large number of rows.
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            // The parent is captured before the base handler runs. That same parent is then used
            // to pass the row heights to the table.
            ReportLink parentLink = (ReportLink)this.ParentElement.ParentElement;
            base.OnCollectionChanged(args);
            UpdateTableHeight(parentLink, args);
        }
        /// <summary>
        /// Update table height, called when table is inserted or deleted
        /// </summary>
        /// <param name="parent">ReportLink object.</param>
        /// <param name="args">ReportLink object.</param>
        private void UpdateTableHeight(ReportLink parent, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (parent is Table)
            {
                // Only new items are processed when both lists are present, such as on a replace.
                if (args.NewItems != null)
                {
                    foreach (TableRow trow in args.NewItems)
                    {
                        ((Table)parent).UpdateHeight(trow, args.Action);
                    }
                }
                else if (args.OldItems != null)
                {
                    foreach (TableRow trow in args.OldItems)
                    {
                        ((Table)parent).UpdateHeight(trow, args.Action);
                    }

                }
            }

            if (parent is TableGroup)
            {
                if (args.NewItems != null)
                {
                    foreach (TableRow trow in args.NewItems)
                    {
                        ((Table)parent.ParentElement.ParentElement).UpdateHeight(trow, args.Action);
                    }
                }
                else if (args.OldItems != null)
                {
                    foreach (TableRow trow in args.OldItems)
                    {
                        ((Table)parent.ParentElement.ParentElement).UpdateHeight(trow, args.Action);
                    }

                }
            }

        }
        #endregion

        #region Factory Methods
        internal override object Clone(IReportLink parentLink)
        {
            TableRows tg = new TableRows(Report.ReportForClone, parentLink);
            return DeepClone(tg);
        }
        #endregion
    }
}
