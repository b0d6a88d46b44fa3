namespace TorriRa.UI.Adorners
{
    using System.Collections;
    using TorriRa.UI.ReportControls.Primatives;

    /// <summary>
    /// Tells, for the line below one grid row (or right of one grid column), in which cells of
    /// that row (column) the line is drawn. A row line has one cell per grid column, a column line
    /// one cell per grid row.
    /// </summary>
    internal class GridLineInfo
    {
        private readonly BitArray _cells;

        public GridLineInfo(GridControl gridCtrl, GridRow gridRow, bool hasLineInAllCells)
        {
            _cells = new BitArray(gridCtrl.GridColumns.Count, hasLineInAllCells);
        }

        public GridLineInfo(GridControl gridCtrl, GridColumn gridColumn, bool hasLineInAllCells)
        {
            _cells = new BitArray(gridCtrl.GridRows.Count, hasLineInAllCells);
        }

        public void SetLineInCell(int cellIndex, bool hasLine)
        {
            if (cellIndex >= 0 && cellIndex < _cells.Count)
            {
                _cells[cellIndex] = hasLine;
            }
        }

        public void SetLineInCells(int startCellIndex, int cellCount, bool hasLine)
        {
            for (int i = startCellIndex; i < startCellIndex + cellCount; i++)
            {
                SetLineInCell(i, hasLine);
            }
        }

        public bool HasLineInCell(int cellIndex)
        {
            return cellIndex >= 0 && cellIndex < _cells.Count && _cells[cellIndex];
        }

        public bool HasNoLine
        {
            get
            {
                foreach (bool hasLine in _cells)
                {
                    if (hasLine)
                        return false;
                }
                return true;
            }
        }

        public bool HasLineInAllCells
        {
            get
            {
                foreach (bool hasLine in _cells)
                {
                    if (!hasLine)
                        return false;
                }
                return true;
            }
        }
    }
}
