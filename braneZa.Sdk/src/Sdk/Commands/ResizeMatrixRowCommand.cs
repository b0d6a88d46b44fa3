/*
 * Adapts the generic resize command to a matrix row's height in inches, so undo restores the
 * height recorded at Execute.
 */
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class ResizeMatrixRowCommand : ResizeItemCommand<MatrixRow>
    {
        public ResizeMatrixRowCommand(MatrixRow rdlItem, double newHeightInInches)
            : base(rdlItem, newHeightInInches)
        {
        }

        #region ResizeItemCommand<MatrixRow> Members
        protected override bool SetSize(MatrixRow item, double size)
        {
            // An exact double comparison; an unchanged height returns false, which Execute and
            // Unexecute pass on.
            if (item.Height.Inches != size)
            {
                item.Height.Inches = size;
                return true;
            }
            return false;
        }

        protected override double GetSize(MatrixRow item)
        {
            return item.Height.Inches;
        }
        #endregion
    }
}
