/*
 * RemovedCell records a cell taken out during column removal, with its row, position, span flag,
 * origin label and group index. TableColumn holds a column's width, visibility, fixed-header flag
 * and undo data for column removal and insertion. It subscribes to its width object's change
 * event. When the width changes, it notifies listeners, passes the size difference to the parent
 * Table, and pushes the new width to the matching cell in every header, detail, group and footer
 * row.
 */
#region Using directives

using System;

using System.Xml;
using System.Diagnostics;
using System.ComponentModel;


using TorriRa.BusinessLayer.Report;

#endregion	// Using directives

namespace TorriRa.RDL
{   
    #region Internal Structure for RemoveCell in RemoveColumn operation

    /// <summary>
    /// All values are set once in the constructor and exposed read-only.
    /// </summary>
    internal struct RemovedCell
    {
        private Int32 _RowIndexNumber;
        private Int32 _Index;
        private TableCell _TableCell;
        private bool _isCellColSpanGreaterThanOne;
        private string _From;
        private Int32 _TableGroupIndex;
                
        internal RemovedCell(Int32 RowIndexNumber, Int32 index, TableCell cell, 
            bool isCellColSpanGreaterThanOne, string _from, Int32 tableGroupIndex)
        {
            _RowIndexNumber = RowIndexNumber;
            _Index = index;
            _isCellColSpanGreaterThanOne = isCellColSpanGreaterThanOne;
            _From = _from;
            _TableGroupIndex = tableGroupIndex;
            _TableCell = cell;
        }

        internal Int32 RowIndexNumber
        {
            get { return _RowIndexNumber; }
        }
        internal Int32 Index
        {
            get { return _Index; }
        }
        internal TableCell TableCell
        {
            get { return _TableCell; }
        }
        internal bool isCellColSpanGreaterThanOne
        {
            get { return _isCellColSpanGreaterThanOne; }
        }
        internal string From
        {
            get { return _From; }
        }
        internal Int32 TableGroupIndex
        {
            get { return _TableGroupIndex; }
        }
    }
    #endregion // RemovedCell

    #region Public Sealed Class TableColumn
    /// <summary>
    /// TableColumn
    /// </summary>
    public sealed class TableColumn : ReportLink
    {
        #region Internal Constructs
        /// <summary>
        /// A null or empty width leaves _Width unset; the Width getter later supplies "0 pt".
        /// </summary>
        internal TableColumn(Report r, IReportLink p, string columnWidth) : base(r, p) 
        {
            if (!string.IsNullOrEmpty(columnWidth))
                Width = new RDLSize(OwnerReport, columnWidth);
        }
        /// <summary>
        /// Only element nodes are examined, so comments and whitespace are skipped. A missing Width
        /// is logged, but the column is still built.
        /// </summary>
        internal TableColumn(Report r, IReportLink p, XmlNode xNode) : base(r, p)
        {
            foreach(XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch(xNodeLoop.Name)
                    {
                        case "Width":
                            // Assigning through the setter attaches the change handler to the
                            // parsed size.
                            Width = new RDLSize(r, xNodeLoop);
                            break;
                        case "Visibility":
                            _Visibility = new Visibility(r, this, xNodeLoop);
                            break;
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }
            if (_Width == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Width", this.GetType().Name);
        }
        #endregion

        #region Members
        private RDLSize _Width = null;
        /// <summary>
        /// The getter lazily creates "0 pt" through the setter, so the handler is attached to that
        /// size as well. The private setter ignores null.
        /// </summary>
        public RDLSize Width
        {
            get 
            {
                if (_Width == null)
                    this.Width = new RDLSize(OwnerReport, "0 pt");
                return _Width; 
            }
            private set
            {
                if (value != null)
                {
                    _Width = value;
                    // Subscribing lets edits made directly on the RDLSize reach
                    // WidthPropertyChanged.
                    _Width.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(WidthPropertyChanged);
                }
            }
        }

        private Visibility _Visibility = null;
        /// <summary>
        /// Created on first read, so WriteElementRDL skips it until something has accessed it.
        /// </summary>
        public Visibility Visibility
        {
            get {
                if (_Visibility == null)
                    _Visibility = new Visibility(OwnerReport, this);
                return _Visibility; 
            }
        }

        private bool _FixedHeader = false;
        /// <summary>
        /// A notification is raised only on an actual change.
        /// </summary>
        public bool FixedHeader
        {
            get { return _FixedHeader; }
            set 
            {
                if (_FixedHeader != value)
                {
                    _FixedHeader = value;
                    OnPropertyChanged("FixedHeader");
                }
            }
        }

        //properties for remove/insert columns
        private Int32 _UndoIndex;
        /// <summary>
        /// These undo fields are only stored here; nothing in this class reads them, and Clone does
        /// not carry them over.
        /// </summary>
        internal Int32 UndoIndex
        {
            get { return _UndoIndex; }
            set { _UndoIndex = value; }
        }

        private RemovedCell[] _RemovedCell = null;
        internal RemovedCell[] RemovedCell
        {
            get { return _RemovedCell; }
            set { _RemovedCell = value; }
        }

        // count of removed cells
        private Int32 _RemovedCellCount;
        internal Int32 RemovedCellCount
        {
            get { return _RemovedCellCount; }
            set { _RemovedCellCount = value; }
        }

        #endregion

        /// <summary>
        /// Scales the existing size object in place. For example, 2in with a scale of 0.5 becomes
        /// 1in. It then notifies listeners and resizes the text boxes.
        /// </summary>
        internal void ChangeWidth(double scale)
        {
            _Width.Import(_Width * scale);

            OnPropertyChanged("Width"); // needed

            UpdateTextboxWidth(_Width);
        }

        /// <summary>
        /// Causes a text box that has a UserSort to change its width.
        /// </summary>
        private void UpdateTextboxWidth(RDLSize columnWidth)
        {
            // The column index is this column's position in TableColumns. The table is found two
            // levels up, and every section's rows are visited: header, details, each group's
            // header and footer, then footer.
            int columnIndex = ((TableColumns)ParentElement).IndexOf(this);
            Table tableObject = ParentElement.ParentElement as Table;
            if (tableObject.HasHeader)
            {
                foreach (TableRow tr in tableObject.Header.TableRows)
                {
                    SetTextboxWidth(tr, columnIndex, columnWidth);
                }
            }
            if (tableObject.HasDetails)
            {
                foreach (TableRow tr in tableObject.Details.TableRows)
                {
                    SetTextboxWidth(tr, columnIndex, columnWidth);
                }
            }
            for (int gc = 0; gc < tableObject.TableGroups.Count; gc++)
            {
                if (tableObject.TableGroups[gc].HasHeader)
                {
                    foreach (TableRow tr in tableObject.TableGroups[gc].Header.TableRows)
                    {
                        SetTextboxWidth(tr, columnIndex, columnWidth);
                    }
                }
                if (tableObject.TableGroups[gc].HasFooter)
                {
                    foreach (TableRow tr in tableObject.TableGroups[gc].Footer.TableRows)
                    {
                        SetTextboxWidth(tr, columnIndex, columnWidth);
                    }
                }
            }
            if (tableObject.HasFooter)
            {
                foreach (TableRow tr in tableObject.Footer.TableRows)
                {
                    SetTextboxWidth(tr, columnIndex, columnWidth);
                }
            }
        }

        private void SetTextboxWidth(TableRow tableRow, int columnIndex, RDLSize columnWidth)
        {
            // The table maps the column index to that row's cell, which then adjusts its text box.
            TableCell tc = ((Table)ParentElement.ParentElement).GetColumnBasedRowCell(columnIndex, tableRow);
            tc.UpdateTextBoxWith(columnWidth);
        }

        /// <summary>
        /// The adjustment is the current width minus the current width divided by Ratio. For
        /// example, 3in with a ratio of 1.5 gives 3in − 2in = 1in, which is passed to the table's
        /// UpdateWidth. The cast requires RDLSizePropertyChangedEventArgs.
        /// </summary>
        internal void WidthPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Double ratio = ((RDLSizePropertyChangedEventArgs)e).Ratio;
            RDLSize runningTotalAdjustment = _Width - _Width / ratio;
            OnPropertyChanged("Width"); // needed

            // Update the parent's widths
            ((Table)ParentElement.ParentElement).UpdateWidth(runningTotalAdjustment);

            UpdateTextboxWidth(_Width);
        }

        /// <summary>
        /// Width is always written; FixedHeader is written only when true.
        /// </summary>
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            rdlWriter.WriteElementString("Width", RDLUtil.ToString(_Width));
            if (this._FixedHeader)
            {
                rdlWriter.WriteElementString("FixedHeader", RDLUtil.ToString(_FixedHeader));
            }
        }

        /// <summary>
        /// Visibility is written only if it was parsed or created on access.
        /// </summary>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_Visibility != null)
                _Visibility.WriteRdl(rdlWriter);
        }

        #region ICloneable Members
        /// <summary>
        /// Reading Width here creates "0 pt" if it was unset, so _Width is non-null when it is
        /// imported below. Visibility is cloned with the new column as its parent.
        /// </summary>
        internal override object Clone(IReportLink parent)
        {
            DEBUGConstraint();
            TableColumn tableColumn = new TableColumn(Report.ReportForClone, parent, this.Width.ToString());
            if (_Visibility != null)
                tableColumn._Visibility = (Visibility)this._Visibility.Clone(tableColumn);
            tableColumn.Width.Import((RDLSize)this._Width.Clone());
            tableColumn._FixedHeader = this._FixedHeader;

            return tableColumn;
        }
        /// <summary>
        /// Ownership is passed on to Visibility only if it exists.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);

            if (_Visibility != null)
                _Visibility.UpdateOwner(ownerReport);
        }
        /// <summary>
        /// Visibility is checked through its field so that the lazy getter does not create one just
        /// for this call.
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            if (this._Visibility != null)
                this.Visibility.UpdateNamedReferences();
        }
        /// <summary>
        /// Writes a trace line naming this element's tag and the method that called this one, taken
        /// from stack frame 1.
        /// </summary>
        protected override void DEBUGConstraint()
        {
            String str = new StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + str);
        }
        #endregion
    }
    #endregion
}
