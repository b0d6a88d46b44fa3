using TorriRa.RDL;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.ReportContextMenus
{
    /// <summary>
    /// Context menu of a matrix column selector (a matrix column or a row grouping); the column
    /// counterpart of MatrixRowCM, whose menu it shows.
    /// </summary>
    internal class MatrixColumnCM : MatrixRowCM
    {
        #region member vars

        private readonly MatrixColumn _rdlColumn;
        private readonly RowGrouping _rdlRowGrouping;

        #endregion

        public MatrixColumnCM(MatrixControl matrixControl, MatrixColumn matrixColumn)
            : base(matrixControl)
        {
            _rdlColumn = matrixColumn;
        }

        public MatrixColumnCM(MatrixControl matrixControl, RowGrouping matrixRowGrouping)
            : base(matrixControl)
        {
            _rdlRowGrouping = matrixRowGrouping;
        }
    }
}
