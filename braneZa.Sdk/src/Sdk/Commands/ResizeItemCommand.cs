/*
 * Undoable resize of one item, with subclasses supplying how a size is read and written in inches.
 * Execute records the current size and then applies the new one. Unexecute writes the recorded
 * size back. Both return the subclass's SetSize result, which is false when the size was already
 * equal. The same file adapts it to matrix column width.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public abstract class ResizeItemCommand<ItemType> : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger(typeof(ResizeItemCommand<ItemType>));

        private readonly ItemType _Item;
        /// <summary>
        /// Overwritten on every Execute, so a redo records the size the item has at that moment.
        /// </summary>
        private double _oldSize;
        private readonly double _newSize;
        protected abstract bool SetSize(ItemType item, double size);
        protected abstract double GetSize(ItemType item);

        private ResizeItemCommand() { }
        
        public ResizeItemCommand(ItemType item, double newSize)
        {
            _Item = item;
            _newSize = newSize;
        }
        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if (LOGGER.IsInfoEnabled) LOGGER.Info("On Unexecute: " + _Item.ToString() + " is resized from " + _newSize + " back to " + _oldSize);
            // Returns false if the item already has the old size, for example after an Execute
            // that changed nothing.
            return SetSize(_Item, _oldSize);
        }

        public bool Execute()
        {
            // Read before writing so undo can restore it; for example, a width of 1.0 resized to
            // 2.0 records 1.0, and Unexecute sets 1.0 again.
            _oldSize = GetSize(_Item);
            if (LOGGER.IsInfoEnabled) LOGGER.Info("On Execute: " + _Item.ToString() + " is resized from " + _oldSize + " to " + _newSize);
            return SetSize(_Item, _newSize);
        }
      #endregion
    }

    public class ResizeMatrixColumnCommand : ResizeItemCommand<MatrixColumn>
    {
        public ResizeMatrixColumnCommand(MatrixColumn rdlItem, double newWidthInInches)
            : base(rdlItem,newWidthInInches)
        {
        }
        #region ResizeItemCommand Members
        protected override bool SetSize(MatrixColumn item, double size)
        {
            // An exact comparison; an equal width leaves the column unchanged and returns false.
            if (item.Width.Inches != size)
            {
                item.Width.Inches = size;
                return true;
            }
            return false;
        }

        protected override double GetSize(MatrixColumn item) 
        {
            return item.Width.Inches;
        }
        #endregion
    }
}
