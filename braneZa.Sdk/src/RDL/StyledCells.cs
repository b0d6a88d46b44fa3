/*
 * StyledCell keeps a snapshot of one cell's border settings, taken as strings from its container's
 * report item style. It holds style, color and width for the default and for each of the four
 * sides, plus a dummy-cell flag. UIStyledCells bundles two jagged grids of these snapshots, one
 * for selected cells and one for neighbor cells, with a start and an end container. Its
 * constructor rebuilds both grids from fresh StyledCell copies, so later edits to the caller's
 * StyledCell objects don't reach the stored ones. The containers themselves are still shared by
 * reference.
 */
#region Using Directives

using System;

using TorriRa.BusinessLayer.Report;

#endregion	// Using Directives.


namespace TorriRa.RDL
{
    #region Public Structure StyledCell

    /// <summary>
    /// Structure to store styled cells
    /// </summary>
    public class StyledCell
    {
        /// <summary>
        /// The container whose style was captured; it stays null when the bool constructor is used
        /// or when a null container is passed.
        /// </summary>
        private RDLOneItemContainer _RDLOneItemContainer;

        /// <summary>
        /// Fifteen snapshot strings follow in three groups (style, color, width), each with
        /// Default, Top, Bottom, Left and Right; editing the report item later does not update
        /// them.
        /// </summary>
        private string _PreviousBorderStyleDefault;
        private string _PreviousBorderStyleTop;
        private string _PreviousBorderStyleBottom;
        private string _PreviousBorderStyleLeft;
        private string _PreviousBorderStyleRight;

        private string _PreviousBorderColorDefault;
        private string _PreviousBorderColorTop;
        private string _PreviousBorderColorBottom;
        private string _PreviousBorderColorLeft;
        private string _PreviousBorderColorRight;

        private string _PreviousBorderWidthDefault;
        private string _PreviousBorderWidthTop;
        private string _PreviousBorderWidthBottom;
        private string _PreviousBorderWidthLeft;
        private string _PreviousBorderWidthRight;

        /// <summary>
        /// Only the bool and copy constructors set this; a cell built from a container starts as
        /// false.
        /// </summary>
        private bool _isDummyCell;

        /// <summary>
        /// Builds a cell with no container, so all fifteen border strings stay null.
        /// </summary>
        internal StyledCell(bool isDummyCell)
        {
            _isDummyCell = isDummyCell;
        }

        /// <summary>
        /// A null source gives an instance with default fields (false and nulls) rather than
        /// failing; UIStyledCells relies on this for null grid entries.
        /// </summary>
        internal StyledCell(StyledCell styledCell)
        {
            if (styledCell != null)
            {   
                _isDummyCell = styledCell.IsDummyCell;
                // The container reference is shared, not copied, so both cells point at the same
                // report item.
                _RDLOneItemContainer = styledCell.RDLOneItemContainer;
                _PreviousBorderStyleDefault = styledCell.PreviousBorderStyleDefault;
                _PreviousBorderStyleTop = styledCell.PreviousBorderStyleTop;
                _PreviousBorderStyleBottom = styledCell.PreviousBorderStyleBottom;
                _PreviousBorderStyleLeft = styledCell.PreviousBorderStyleLeft;
                _PreviousBorderStyleRight = styledCell.PreviousBorderStyleRight;
                _PreviousBorderColorDefault = styledCell.PreviousBorderColorDefault;
                _PreviousBorderColorTop = styledCell.PreviousBorderColorTop;
                _PreviousBorderColorBottom = styledCell.PreviousBorderColorBottom;
                _PreviousBorderColorLeft = styledCell.PreviousBorderColorLeft;
                _PreviousBorderColorRight = styledCell.PreviousBorderColorRight;
                _PreviousBorderWidthDefault = styledCell.PreviousBorderWidthDefault;
                _PreviousBorderWidthTop = styledCell.PreviousBorderWidthTop;
                _PreviousBorderWidthBottom = styledCell.PreviousBorderWidthBottom;
                _PreviousBorderWidthLeft = styledCell.PreviousBorderWidthLeft;
                _PreviousBorderWidthRight = styledCell.PreviousBorderWidthRight;
            }
        }

        /// <summary>
        /// Each value is read through ReportItem.Style and turned into a string with ToString; a
        /// null container leaves every field null.
        /// </summary>
        internal StyledCell(RDLOneItemContainer rdlOneItemContainer)
        {
            if (rdlOneItemContainer != null)
            {
                _RDLOneItemContainer = rdlOneItemContainer;

                _PreviousBorderStyleDefault = rdlOneItemContainer.ReportItem.Style.BorderStyle.Default.ToString(); ;
                _PreviousBorderStyleTop = rdlOneItemContainer.ReportItem.Style.BorderStyle.Top.ToString();
                _PreviousBorderStyleBottom = rdlOneItemContainer.ReportItem.Style.BorderStyle.Bottom.ToString();
                _PreviousBorderStyleLeft = rdlOneItemContainer.ReportItem.Style.BorderStyle.Left.ToString();
                _PreviousBorderStyleRight = rdlOneItemContainer.ReportItem.Style.BorderStyle.Right.ToString();

                _PreviousBorderColorDefault = rdlOneItemContainer.ReportItem.Style.BorderColor.Default.ToString();
                _PreviousBorderColorTop = rdlOneItemContainer.ReportItem.Style.BorderColor.Top.ToString();
                _PreviousBorderColorBottom = rdlOneItemContainer.ReportItem.Style.BorderColor.Bottom.ToString();
                _PreviousBorderColorLeft = rdlOneItemContainer.ReportItem.Style.BorderColor.Left.ToString();
                _PreviousBorderColorRight = rdlOneItemContainer.ReportItem.Style.BorderColor.Right.ToString();


                _PreviousBorderWidthDefault = rdlOneItemContainer.ReportItem.Style.BorderWidth.Default.ToString();
                _PreviousBorderWidthTop = rdlOneItemContainer.ReportItem.Style.BorderWidth.Top.ToString();
                _PreviousBorderWidthBottom = rdlOneItemContainer.ReportItem.Style.BorderWidth.Bottom.ToString();
                _PreviousBorderWidthLeft = rdlOneItemContainer.ReportItem.Style.BorderWidth.Left.ToString();
                _PreviousBorderWidthRight = rdlOneItemContainer.ReportItem.Style.BorderWidth.Right.ToString();
            }
        }

        /// <summary>
        /// There is no setter, so the container is fixed once the cell is constructed.
        /// </summary>
        public RDLOneItemContainer RDLOneItemContainer
        {
            get { return _RDLOneItemContainer; }
        }
 
        /// <summary>
        /// Unlike the container, the flag can be changed after construction.
        /// </summary>
        internal bool IsDummyCell
        {
            get { return _isDummyCell; }
            set { _isDummyCell = value; }
        }

        /// <summary>
        /// These setters overwrite a captured string only; they never write back to the report
        /// item's style.
        /// </summary>
        internal string PreviousBorderStyleDefault
        {
            get { return _PreviousBorderStyleDefault; }
            set { _PreviousBorderStyleDefault = value; }
        }

        internal string PreviousBorderStyleTop
        {
            get { return _PreviousBorderStyleTop; }
            set { _PreviousBorderStyleTop = value; }
        }
        internal string PreviousBorderStyleBottom
        {
            get { return _PreviousBorderStyleBottom; }
            set { _PreviousBorderStyleBottom = value; }
        }
        internal string PreviousBorderStyleLeft
        {
            get { return _PreviousBorderStyleLeft; }
            set { _PreviousBorderStyleLeft = value; }
        }
        internal string PreviousBorderStyleRight
        {
            get { return _PreviousBorderStyleRight; }
            set { _PreviousBorderStyleRight = value; }
        }

        internal string PreviousBorderColorDefault
        {
            get { return _PreviousBorderColorDefault; }
            set { _PreviousBorderColorDefault = value; }
        }
        internal string PreviousBorderColorTop
        {
            get { return _PreviousBorderColorTop; }
            set { _PreviousBorderColorTop = value; }
        }
        internal string PreviousBorderColorBottom
        {
            get { return _PreviousBorderColorBottom; }
            set { _PreviousBorderColorBottom = value; }
        }
        internal string PreviousBorderColorLeft
        {
            get { return _PreviousBorderColorLeft; }
            set { _PreviousBorderColorLeft = value; }
        }
        internal string PreviousBorderColorRight
        {
            get { return _PreviousBorderColorRight; }
            set { _PreviousBorderColorRight = value; }
        }

        internal string PreviousBorderWidthDefault
        {
            get { return _PreviousBorderWidthDefault; }
            set { _PreviousBorderWidthDefault = value; }
        }
        internal string PreviousBorderWidthTop
        {
            get { return _PreviousBorderWidthTop; }
            set { _PreviousBorderWidthTop = value; }
        }
        internal string PreviousBorderWidthBottom
        {
            get { return _PreviousBorderWidthBottom; }
            set { _PreviousBorderWidthBottom = value; }
        }
        internal string PreviousBorderWidthLeft
        {
            get { return _PreviousBorderWidthLeft; }
            set { _PreviousBorderWidthLeft = value; }
        }
        internal string PreviousBorderWidthRight
        {
            get { return _PreviousBorderWidthRight; }
            set { _PreviousBorderWidthRight = value; }
        }
    }

    #endregion  // StyledCell


    #region Public Structure UIStyledCells

    /// <summary>
    /// Structure to store UI styled cells
    /// </summary>
    public class UIStyledCells
    {
        /// <summary>
        /// Both grids are private copies built in the constructor; a grid row stays null where the
        /// input row was null.
        /// </summary>
        private StyledCell[][] _SelectedStyledCells;
        private StyledCell[][] _NeighborStyledCells;

        private RDLOneItemContainer _startCell;
        private RDLOneItemContainer _endCell;

        /// <summary>
        /// A null outer array leaves the matching grid null. A null row leaves that row null. A
        /// null element becomes an empty StyledCell, not null. For example, input [[a, null], null]
        /// yields [[copy of a, empty cell], null].
        /// </summary>
        internal UIStyledCells(StyledCell[][] selectedStyledCells,
            StyledCell[][] neighborStyledCells, RDLOneItemContainer startCell, RDLOneItemContainer endCell)
        {
            if (selectedStyledCells != null)
            {
                _SelectedStyledCells = new StyledCell[selectedStyledCells.Length][];
                for (int i = 0; i < selectedStyledCells.Length; i++)
                {
                    if (selectedStyledCells[i] != null)
                    {
                        _SelectedStyledCells[i] = new StyledCell[selectedStyledCells[i].Length];
                        // Each element goes through the StyledCell copy constructor, so the stored
                        // grid is independent of the caller's cell objects.
                        for (Int32 j = 0; j < selectedStyledCells[i].Length; j++)
                        {
                            // make copies from selectedStyledCells to _SelectedStyledCells
                            _SelectedStyledCells[i][j] = new StyledCell(selectedStyledCells[i][j]);
                        }
                    }
                }
            }

            if (neighborStyledCells != null)
            {
                _NeighborStyledCells = new StyledCell[neighborStyledCells.Length][];
                for (int i = 0; i < neighborStyledCells.Length; i++)
                {
                    if (neighborStyledCells[i] != null)
                    {
                        _NeighborStyledCells[i] = new StyledCell[neighborStyledCells[i].Length];
                        for (Int32 j = 0; j < neighborStyledCells[i].Length; j++)
                        {
                            // make copies from neighborStyledCells to _NeighborStyledCells
                            _NeighborStyledCells[i][j] = new StyledCell(neighborStyledCells[i][j]);
                        }
                    }
                }
            }

            // Start and end containers are stored by reference without copying.
            _startCell = startCell;
            _endCell = endCell;
        }

        /// <summary>
        /// The stored array itself is returned, so callers can replace its entries in place.
        /// </summary>
        public StyledCell[][] SelectedStyledCells
        {
            get { return _SelectedStyledCells; }
        }
        public StyledCell[][] NeighborStyledCells
        {
            get { return _NeighborStyledCells; }
        }
        public RDLOneItemContainer StartCell
        {
            get { return _startCell; }
        }
        public RDLOneItemContainer EndCell
        {
            get { return _endCell; }
        }
    }
    #endregion  // UIStyledCells
}
