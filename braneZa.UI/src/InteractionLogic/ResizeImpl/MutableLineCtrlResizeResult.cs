/*
 * Turns the final geometry of a dragged line into one undoable command by comparing it with the
 * report item's current Top, Left, Width and Height. When the drag grabbed the line origin,
 * position is compared first and a size difference only counts alongside the matching position
 * change; otherwise only size is compared. Changed coordinates go into a MoveReportItemCommand and
 * changed dimensions into a factory-made resize command, both bundled in a CompositeCommand. Null
 * comes back when the base marks the operation invalid or nothing differs.
 */
using TorriRa.UI.ReportControls;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using DravoTec.WinForms.Adornments;
using TorriRa.Logging;
using TorriRa.Common;

namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    internal class MutableLineCtrlResizeResult : MutableReportItemCtrlResizeResult
    {
        /// <summary>
        /// Selects the comparison branch in GenerateLineResizeCommand; it is fixed at construction
        /// for the whole result.
        /// </summary>
        private bool _dragOnLineOrigin;             

        public MutableLineCtrlResizeResult(LineControl lineCtrl, SizeAndPosition<double> suggestedDimensions, bool? isResizingOnBottomHalf,
            bool? isResizingOnRightHalf, bool dragOnLineOrigin)
            : base (lineCtrl, suggestedDimensions, isResizingOnBottomHalf, isResizingOnRightHalf )
        {
            _dragOnLineOrigin = dragOnLineOrigin;
        }

        public override IUndoableCommand CreateCommandFromResult()
        {
            // IsInvalidOperation comes from the base result; returning null gives the caller no
            // command to execute or undo.
            if (IsInvalidOperation)
            {
                return null;
            }

            return GenerateLineResizeCommand();
        }

        private IUndoableCommand GenerateLineResizeCommand()
        {
            /* can be resize / move / resize and move */
            ReportItem reportItem = ((IRdlReportItemControl)ResizedReportItemCtrl).RdlReportItem;
            bool resizeChanged = false;
            
            bool hChanged = false;
            bool topChanged = false;
         
            bool leftChanged = false;

            // Origin drag: for example, Top 1.0 to Y 1.5 with Height 2.0 to 1.5 sets both
            // topChanged and resizeChanged, but a height difference with an unchanged Top is not
            // recorded.
            if (_dragOnLineOrigin)
            {
                if (false == ReportItemCtrlResizeMath.IsAlmostEqual(reportItem.Top.Inches, YInInches))
                {
                    topChanged = true;
                    if (false == ReportItemCtrlResizeMath.IsAlmostEqual(reportItem.Height.Inches, HeightInInches))
                    {
                        resizeChanged = true;
                    }
                }

                if (false == ReportItemCtrlResizeMath.IsAlmostEqual(reportItem.Left.Inches, XInInches))
                {
                    leftChanged = true;
                    if (false == ReportItemCtrlResizeMath.IsAlmostEqual(reportItem.Width.Inches, WidthInInches))
                    {
                        hChanged = true;
                    }
                }
            }
            else
            {
                // End drag: position is never compared here, so only a resize command can result.
                if (false == ReportItemCtrlResizeMath.IsAlmostEqual(reportItem.Width.Inches, WidthInInches))
                {
                    hChanged = true;
                }

                if (false == ReportItemCtrlResizeMath.IsAlmostEqual(reportItem.Height.Inches, HeightInInches))
                {
                    resizeChanged = true;
                }
            }

            if ((!topChanged && !leftChanged) && (!hChanged && !resizeChanged))
            {
                //no change (drag was probably cancelled)
                return null;
            }

            CompositeCommand command = new CompositeCommand();

            // Only the coordinates that differ are assigned, so an unchanged Left or Top stays
            // unset on the move command.
            if (leftChanged || topChanged)
            {
                MoveReportItemCommand moveCommand = new MoveReportItemCommand(reportItem);
                if (leftChanged)
                {
                    moveCommand.NewLeft = XInInches;
                }
                if (topChanged)
                {
                    moveCommand.NewTop = YInInches;
                }
                command.Add(moveCommand);
            }

            if (hChanged || resizeChanged)
            {
                double? height = HeightInInches;
                double? width = WidthInInches;
                // Null is passed for a dimension that did not change; if only the width differs
                // the call gets (null, WidthInInches).
                IUndoableCommand resizeCommand = ReportItemCommandFactory.Instance.CreateResizeCommand(reportItem,
                    (resizeChanged ? height : null), (hChanged ? width : null));
                command.Add(resizeCommand);
            }

            return command;
        }

        #region Logging
        static ILogger Logger = SDK.GetLogger(typeof(MutableLineCtrlResizeResult));
        #endregion Logging
    }
}
