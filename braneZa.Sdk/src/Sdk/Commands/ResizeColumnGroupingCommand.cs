/*
 * Adapts the generic resize command to a column grouping's height in inches, with SetSize
 * reporting whether anything changed.
 */
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class ResizeColumnGroupingCommand : ResizeItemCommand<ColumnGrouping>
    {
        public ResizeColumnGroupingCommand(ColumnGrouping rdlItem, double newHeightInInches)
            : base(rdlItem, newHeightInInches)
        {
        }

        #region ResizeItemCommand Members
        protected override bool SetSize(ColumnGrouping item, double size)
        {
            // An exact double comparison: setting 0.5 on a height of 0.5 returns false and leaves
            // the height untouched.
            if (item.Height.Inches != size)
            {
                item.Height.Inches = size;
                return true;
            }
            return false;
        }

        protected override double GetSize(ColumnGrouping item)
        {
            return item.Height.Inches;
        }
        #endregion
    }
}
