/*
 * Static helpers that choose and build the right undoable command for matrix subtotal changes:
 * toggling, enabling or disabling a subtotal, enabling it at a position, and moving an existing
 * subtotal's position.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public static class MatrixCommandFactory
    {
        public static IUndoableCommand CreateToggleSubtotalCommand(BaseRowsColumnsGrouping rdlGrouping)
        {
            // HasSubtotal is read when the command is created, so the command switches to the
            // opposite of that state. For example, true yields a disable command.
            return CreateEnableSubtotalCommand(rdlGrouping, !rdlGrouping.HasSubtotal);
        }

        public static IUndoableCommand CreateEnableSubtotalCommand(BaseRowsColumnsGrouping rdlGrouping,
                                                                   bool enableSubtotal)
        {
            if (enableSubtotal)
            {
                return new EnableMatrixSubtotalCommand(rdlGrouping);
            }
            else
            {
                return new DisableMatrixSubtotalCommand(rdlGrouping);
            }
        }

        public static IUndoableCommand CreateEnableSubtotalCommand(BaseRowsColumnsGrouping rdlGrouping,
                                                                   SubtotalPosition subtotalPosition)
        {
            // This overload always enables the subtotal, and the command it returns also sets the
            // given position.
            return new EnableMatrixSubtotalAndChangePositionCommand(rdlGrouping, subtotalPosition);
        }

        public static IUndoableCommand CreateChangeSubtotalPositionCommand(Subtotal rdlSubtotal, SubtotalPosition newSubtotalPosition)
        {
            // The position is changed as a generic value-type property change on the property
            // named Position.
            return PropertyChangeCommand.CreateValueTypePropertyChangeCommand(rdlSubtotal, "Position", newSubtotalPosition);
        }
    }
}
