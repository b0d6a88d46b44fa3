using System;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic.MoveImpl
{
    /// <summary>
    /// Represents information about something that has happened to a report item
    /// (such as a move) and the optional adjustments that were made to it.
    /// </summary>
    internal class MutableReportItemCtrlMoveResult : MutableReportItemCtrlInteractionResultBase,
        IMutableReportItemCtrlMoveResult
    {
        private static ILogger s_logger;

        private IRdlReportItemControl _movedReportItemCtrl;
        private IReportItemContainerControl _targetContainerCtrl;
        private double _newLeft;
        private double _newTop;

        public MutableReportItemCtrlMoveResult(IRdlReportItemControl movedReportItemCtrl,
            IReportItemContainerControl targetContainerCtrl, double newTop, double newLeft)
        {
            _movedReportItemCtrl = movedReportItemCtrl;
            _targetContainerCtrl = targetContainerCtrl;
            _newLeft = newLeft;
            _newTop = newTop;
        }

        /// <summary>
        /// A null reason still marks the result as adjusted; a non-null reason goes through the
        /// AdjustmentReason setter instead.
        /// </summary>
        public MutableReportItemCtrlMoveResult(IRdlReportItemControl movedReportItemCtrl,
            IReportItemContainerControl targetContainerCtrl, double newTop, double newLeft,
            String adjustmentReason)
            : this(movedReportItemCtrl, targetContainerCtrl, newTop, newLeft)
        {
            if (adjustmentReason != null)
            {
                this.AdjustmentReason = adjustmentReason;
            }
            else
            {
                base.IsAdjusted = true;
            }
        }

        public IRdlReportItemControl MovedReportItemCtrl
        {
            get { return _movedReportItemCtrl; }
        }

        /// <summary>
        /// The container that should be used as the parent of the moved report item.
        /// A report item control may serve as a container, for example: a Rectangle
        /// containing another number of controls.
        /// </summary>
        /// <remarks>
        /// This is mutable because some implementations of <see cref="IMutableReportItemCtrlMoveResult"/>
        /// or <see cref="IReportItemCtrlMoveLogicImpl"/>do not know the target container control
        /// as their operation is, by necessity, generic.
        /// </remarks>
        public IReportItemContainerControl TargetContainerCtrl
        {
            get 
            {
                return _targetContainerCtrl;
            }
            set
            {
                _targetContainerCtrl = value;
            }
        }

        /// <summary>
        /// The new Left point of top-left corner of the moved report item within its container.
        /// </summary>
        public double NewLeft
        {
            get
            {
                return _newLeft;
            }
            // Assigning the current value leaves IsAdjusted unchanged; only a real change marks
            // the move as adjusted.
            set
            {
                if (value != _newLeft)
                {
                    _newLeft = value;
                    base.IsAdjusted = true;
                }
            }
        }

        /// <summary>
        /// The new Top point of top-left corner of the moved report item within its container (in inches).
        /// </summary>
        public double NewTop
        {
            get { return _newTop; }
            set
            {
                if (value != _newTop)
                {
                    _newTop = value;
                    base.IsAdjusted = true;
                }
            }
        }

        /// <summary>
        /// Creates an <see cref="IUndoableCommand"/> object that represents this information.
        /// </summary>
        public override IUndoableCommand CreateCommandFromResult()
        {
            // nothing to create for an invalid operation
            if (this.IsInvalidOperation)
            {
                return null;
            }

            // we should find in the target container control the IReportItemContainer entity
            IReportItemContainer dstContainer = null;
            // The container entity is resolved in order of priority: a region's RDL region first,
            // then a single report-item parent, then the owner of the item collection.
            ReportRegionBase targetRegion = this.TargetContainerCtrl as ReportRegionBase;
            if (targetRegion != null)
            {
                dstContainer = targetRegion.RDLReportRegion;
            }
            else if (this.TargetContainerCtrl != null && this.TargetContainerCtrl.SingleReportItemParent != null)
            {
                dstContainer = this.TargetContainerCtrl.SingleReportItemParent;
            }
            else if (this.TargetContainerCtrl != null)
            {
                dstContainer = this.TargetContainerCtrl.ReportItemCollection.ParentElement as IReportItemContainer;
            }

            if (dstContainer == null)
            {
                if (this.Logger.IsErrorEnabled)
                {
                    this.Logger.Error("CreateCommandFromResult() Unexpected target container type: " + ((this.TargetContainerCtrl != null) ? this.TargetContainerCtrl.GetType().ToString() : "null"));
                }

                return null;
            }

            double newTop = this.NewTop;
            double newLeft = this.NewLeft;

            RDL.ReportItem movedReportItem = this.MovedReportItemCtrl.RdlReportItem;

            // If the parent stays the same and the position matches exactly in inches, no command
            // is produced, so a click without movement adds no undo entry.
            if (movedReportItem.ParentElement != null && (object)movedReportItem.ParentElement.ParentElement == (object)dstContainer &&
                newTop == movedReportItem.Top.Inches && newLeft == movedReportItem.Left.Inches)
            {
                if (this.Logger.IsInfoEnabled)
                {
                    this.Logger.Info("CreateCommandFromResult() src point == dest point; returning null command for this move result");
                }
                return null;
            }

            return ReportItemCommandFactory.Instance.CreateChangeParentCommand(movedReportItem, dstContainer,
                newTop,
                newLeft);
        }

        /// <summary>
        /// The logger is created lazily from the runtime type and cached in a static field, so
        /// whichever subclass asks first decides the logger for all of them.
        /// </summary>
        private ILogger Logger
        {
            get
            {
                if (s_logger == null)
                {
                    return (s_logger = BusinessLayer.SDK.GetLogger(this.GetType()));
                }
                return s_logger;
            }
        }
    }
}
