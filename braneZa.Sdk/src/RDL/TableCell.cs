/*
 * TableCell is a table cell that reads an optional ColSpan from RDL and writes it back only when
 * it differs from 1. Its width is the summed width of the table columns it spans, and its height
 * comes from its row. TableCells holds a row's cells, can be pre-filled with blank cells, and
 * supports index-based insertion and swapping for column edits.
 */
#region Using directives

using System;

using System.Xml;

using System.ComponentModel;

using System.Drawing;

using TorriRa.BusinessLayer.Report;

#endregion	// Using directives

namespace TorriRa.RDL
{
    #region Public Sealed Class TableCell
    /// <summary>
    /// Summary description for TableCell.
    /// </summary>
    public sealed class TableCell : RDLOneItemContainer, IReportItemContainer, IReportLink, 
        System.ICloneable, IRdlBase, INotifyPropertyChanged
    {
        #region Internal Constructor
        internal TableCell(Report r, IReportLink p) : base(r, p) { }
        internal TableCell(Report r, IReportLink p, XmlNode xNode) : base(r, p, xNode) { }
        #endregion

        /// <summary>
        /// Defaults to 1 when the RDL has no ColSpan element.
        /// </summary>
        private int _ColSpan = 1;

        /// <summary>
        /// ColSpan is parsed from trimmed inner text; any other element name is passed to
        /// ProcessUnknownElement.
        /// </summary>
        protected override void ProcessExtraElement(XmlNode xNodeLoop)
        {
            switch (xNodeLoop.Name)
            {
                case "ColSpan":
                    _ColSpan = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                    break;
                default:
                    ProcessUnknownElement(xNodeLoop);
                    break;
            }
        }

        /// <summary>
        /// Climbs four parent levels. If that ancestor's parent is a Table it is used; otherwise
        /// the Table is taken three levels higher, and the cast throws if it is not one. The cell's
        /// position in its TableCells picks the first column. The clone keeps the column's own size
        /// untouched while later spanned columns are added. For example, index 1 with ColSpan 2
        /// gives column 1's width plus column 2's. A cell not found in its collection gets "0in".
        /// </summary>
        internal override RDLSize Width
        {
            get
            {
                IReportLink tr = ParentElement.ParentElement.ParentElement.ParentElement;
                Table tableObject;
                if (tr.ParentElement is Table)
                {
                    tableObject = (Table)tr.ParentElement;
                }
                else
                {
                    tableObject = (Table)tr.ParentElement.ParentElement.ParentElement;
                }
                // find which number in TableCells collection
                int index = ((TableCells)ParentElement).IndexOf(this);
                if (index >= 0)
                {
                    RDLSize width = (RDLSize)tableObject.TableColumns[index].Width.Clone();
                    
                    for (int i = index+1; i < index + ColSpan; i++)
                    {
                        width.Size += tableObject.TableColumns[i].Width.Size;
                    }
                    return width;
                }
                else return new RDLSize(OwnerReport, "0in");
            }
        }

        /// <summary>
        /// Height always comes from the owning row, two levels up.
        /// </summary>
        internal override RDLSize Height
        {
            get 
            { 
                return ((TableRow)ParentElement.ParentElement).Height; 
            }
        }

        /// <summary>
        /// A notification is raised only when the value actually changes; no range check is made.
        /// </summary>
        public int ColSpan
        {
            get { return _ColSpan; }
            set
            {
                if (_ColSpan != value)
                {
                    _ColSpan = value;
                    OnPropertyChanged("ColSpan");
                }
            }
        }

        /// <summary>
        /// A span of 1 is the default and is left out of the output.
        /// </summary>
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            if (_ColSpan != 1)
            {
                rdlWriter.WriteElementString("ColSpan", RDLUtil.ToString(_ColSpan));
            }
        }

        #region ICloneable Members
        /// <summary>
        /// The base Clone fills in the copy first; ColSpan is then set directly, so no change
        /// notification fires.
        /// </summary>
        internal override object Clone(IReportLink parent)
        {
            TableCell cloneCell = new TableCell(Report.ReportForClone, parent);
            cloneCell = (TableCell)this.Clone(cloneCell, parent);
            cloneCell._ColSpan = this._ColSpan;
            return cloneCell;
        }
        #endregion
    }
    #endregion

    #region Public Sealed Class TableCells : RDLReadOnlyCollection<TableCell>
    /// <summary>
    /// Collection class for cells
    /// </summary>
	public sealed class TableCells : RDLReadOnlyCollection<TableCell>
	{
        #region Internal Constructors
        /// <summary>
        /// Adds numberOfColumns blank cells, each inserted at index 0. Clones skip this so that
        /// DeepClone starts from an empty collection.
        /// </summary>
        internal TableCells(Report r, IReportLink p, int numberOfColumns) : base(r, p) 
        {
            if (r != Report.ReportForClone) // don't fill collection for clones
            {
                for (int i = 0; i < numberOfColumns; i++)
                    Add(0);
            }
        }
		
		internal TableCells(Report r, IReportLink p, XmlNode xNode) : base(r, p, xNode) {}
		#endregion

        /// <summary>
        /// Builds each cell from its XML node when the collection is loaded.
        /// </summary>
        protected override TableCell CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			return new TableCell(r, p, xNode);
        }
        
        // for supporting removing/inserting columns
        internal TableCell Add(int index)
        {
            // inserts a new blank TableCell at the given index
            TableCell tr = new TableCell(OwnerReport, this);
            // Insertion shifts later cells one place right; index must be between 0 and Count.
            this.Items.Insert(index, tr);
            return tr;
        }

        /// <summary>
        /// Both cells must be in this collection, since an index of -1 would fail; swapping a cell
        /// with itself leaves it unchanged.
        /// </summary>
        internal void Swap(TableCell cell1, TableCell cell2)
        {
            int index1 = IndexOf(cell1);
            int index2 = IndexOf(cell2);

            this.Items[index1] = cell2;
            this.Items[index2] = cell1;
        }

        #region ICloneable Members
        /// <summary>
        /// Passing the clone report and zero columns keeps the new collection empty before
        /// DeepClone fills it.
        /// </summary>
        internal override object Clone(IReportLink parentLink)
        {
            TableCells cloneCells = new TableCells(Report.ReportForClone, parentLink, 0);
            return DeepClone(cloneCells);
        }
        #endregion
	}
    #endregion
}
