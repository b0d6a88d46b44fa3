/*
 * Adapts the generic resize command to a row grouping's width in inches, so undo restores the
 * width recorded at Execute.
 */
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class ResizeRowGroupingCommand : ResizeItemCommand<RowGrouping>
    {
        public ResizeRowGroupingCommand(RowGrouping rdlItem, double newWidthInInches)
            : base(rdlItem, newWidthInInches)
        {
        }
        #region ResizeItemCommand Members
        protected override bool SetSize(RowGrouping item, double size)
        {
            // An exact double comparison; an unchanged width returns false, which Execute and
            // Unexecute pass on.
            if (item.Width.Inches != size)
            {
                item.Width.Inches = size;
                return true;
            }
            return false;
        }

        protected override double GetSize(RowGrouping item)
        {
            return item.Width.Inches;
        }
        #endregion
    }
}
