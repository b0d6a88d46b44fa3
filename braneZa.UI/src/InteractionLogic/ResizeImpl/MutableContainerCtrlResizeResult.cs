/*
 * Turns a container control's resize result into an undoable command that resizes the container's
 * report item, moves the item when its top or left edge changes, and shifts its children to make
 * up for that. CreateCommandFromResult returns null for an invalid result; otherwise
 * CreateResizeCommand compares the suggested sizes in inches against the report item's current
 * values and gathers every needed step into one CompositeCommand. A null direction flag leaves
 * that axis out of all checks, and null is returned when nothing differs.
 */
namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    using TorriRa.BusinessLayer;
    using TorriRa.Logging;
    using TorriRa.RDL;
    using TorriRa.Sdk;
    using TorriRa.Sdk.Commands;
    using TorriRa.UI.ReportControls;

    /// <summary>
    /// Mutable resize info for container ctrl
    /// </summary>
    internal class MutableContainerCtrlResizeResult : MutableReportItemCtrlResizeResult
    {
        /// <summary>
        /// Used only to record a control that does not implement IRdlReportItemControl.
        /// </summary>
        private readonly static ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(MutableContainerCtrlResizeResult));

        /// <summary>
        /// Constructor of MutableContainerCtrlResizeResult class
        /// </summary>
        /// <param name="containerCtrl">Resize info is of this ctrl</param>
        /// <param name="sizeAndPosition">size of the control</param>
        /// <param name="isResizingOnBottomHalf">true if resizing on bottom half</param>
        /// <param name="isResizingOnRightHalf">true if resizing on right half</param>
        public MutableContainerCtrlResizeResult(GroupingContainerBase containerCtrl, SizeAndPosition<double> sizeAndPosition, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
            : base(containerCtrl, sizeAndPosition, isResizingOnBottomHalf, isResizingOnRightHalf)
        {
        }

        /// <summary>
        /// Crate a move-resize command for resize
        /// </summary>
        /// <returns>command to move and resize control</returns>
        public override IUndoableCommand CreateCommandFromResult()
        {
            // If this is an invalid operation, we just return null command.
            if (!this.IsInvalidOperation)
            {
                // The result passes itself in, so the command reads this object's current
                // suggested values in inches.
                return CreateResizeCommand(this);
            }
            else
            {
                return null;
            }
        }

        private static IUndoableCommand CreateResizeCommand(IMutableReportItemCtrlResizeResult newDimensions)
        {
            IRdlReportItemControl rdlReportItemControl = newDimensions.ResizedReportItemCtrl as IRdlReportItemControl;

            // A control without an RDL report item cannot be resized, so no command is produced.
            if (rdlReportItemControl == null)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("CreateResizeCommand() the report item ctrl in result is not a supported type: " +
                        (newDimensions.ResizedReportItemCtrl == null ? "null" : newDimensions.ResizedReportItemCtrl.GetType().ToString()));
                }

                return null;
            }

            ReportItem reportItem = rdlReportItemControl.RdlReportItem;

            CompositeCommand repositionItemCommand = new CompositeCommand();

            MoveReportItemCommand moveCommand = null;

            // A null IsResizingOnRightHalf skips the width entirely; otherwise only a difference
            // beyond IsAlmostEqual's tolerance counts, so small rounding in the unit conversion
            // does not create a command.
            bool isWidthChanged = newDimensions.IsResizingOnRightHalf != null && !ReportItemCtrlResizeMath.IsAlmostEqual(newDimensions.WidthInInches, reportItem.Width.Inches);
            bool isHeightChanged = newDimensions.IsResizingOnBottomHalf != null && !ReportItemCtrlResizeMath.IsAlmostEqual(newDimensions.HeightInInches, reportItem.Height.Inches);

            // The resize step is added to the composite before any child moves and before the
            // container's own move.
            if (isWidthChanged || isHeightChanged)
            {
                // resize container object
                repositionItemCommand.Add(ReportItemCommandFactory.Instance.CreateResizeCommand(
                        reportItem,
                        isHeightChanged ? (double?)newDimensions.HeightInInches : (double?)null,
                        isWidthChanged ? (double?)newDimensions.WidthInInches : (double?)null));

                // when resizing from the top or left edge, the children keep their place on the page
                double heightDelta = 0;
                double widthDelta = 0;
                bool moveChildren = false;
                bool moveHorizontally = false;

                // The casts to bool below cannot fail, because isHeightChanged and isWidthChanged
                // are true only when their flag is non-null.
                if (isHeightChanged)
                {
                    if (!(bool)newDimensions.IsResizingOnBottomHalf)
                    {
                        moveChildren = true;
                        // Example: dragging the top edge so the height goes from 2 to 3 inches
                        // gives heightDelta 1, so a child at Top 0.5 gets NewTop 1.5.
                        heightDelta = newDimensions.HeightInInches - reportItem.Height.Inches;
                    }
                }

                if (isWidthChanged)
                {
                    if (!(bool)newDimensions.IsResizingOnRightHalf)
                    {
                        moveHorizontally = true;
                        widthDelta = newDimensions.WidthInInches - reportItem.Width.Inches;
                    }
                }

                if (moveChildren || moveHorizontally)
                {
                    // move children
                    IReportItemContainerControl container = (IReportItemContainerControl)rdlReportItemControl;

                    foreach (TorriRa.RDL.ReportItem childItem in container.ReportItemCollection)
                    {
                        // Each child gets its own move command, which sets only the axes being
                        // compensated; the moveCommand variable is reused for each one.
                        moveCommand = new MoveReportItemCommand(childItem);
                        if (moveChildren)
                        {
                            moveCommand.NewTop = childItem.Top.Inches + heightDelta;
                        }

                        if (moveHorizontally)
                        {
                            moveCommand.NewLeft = childItem.Left.Inches + widthDelta;
                        }

                        repositionItemCommand.Add(moveCommand);
                    }
                }
            }

            // The container's own top moves only when the resize is on the top half (flag false)
            // and the new Y differs; a null or true flag leaves Top alone.
            bool isTopChanged = newDimensions.IsResizingOnBottomHalf != null && !newDimensions.IsResizingOnBottomHalf.Value
                && !ReportItemCtrlResizeMath.IsAlmostEqual(newDimensions.YInInches, reportItem.Top.Inches);

            bool isLeftChanged = newDimensions.IsResizingOnRightHalf != null && !newDimensions.IsResizingOnRightHalf.Value
                && !ReportItemCtrlResizeMath.IsAlmostEqual(newDimensions.XInInches, reportItem.Left.Inches);
            if (isTopChanged || isLeftChanged)
            {
                // Move container item
                moveCommand = new MoveReportItemCommand(reportItem);
                if (isTopChanged)
                {
                    moveCommand.NewTop = newDimensions.YInInches;
                }

                if (isLeftChanged)
                {
                    moveCommand.NewLeft = newDimensions.XInInches;
                }

                repositionItemCommand.Add(moveCommand);
            }

            // Any non-empty set of steps is returned as the composite, even when it holds a single
            // command.
            if (repositionItemCommand.Count > 0)
            {
                return repositionItemCommand;
            }

            // Nothing changed, no need to generate command
            return null;
        }
    }
}
