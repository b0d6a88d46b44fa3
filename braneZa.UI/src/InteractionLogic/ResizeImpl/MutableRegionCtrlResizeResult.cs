/*
 * Turns a finished resize of a report region control into undoable commands. The new width goes to
 * the report that owns the region, and the new height goes to the region itself.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    internal class MutableRegionCtrlResizeResult : MutableReportItemCtrlResizeResult
    {
        #region public methods and properties

        public MutableRegionCtrlResizeResult(ReportRegionBase reportItemCtrl, SizeAndPosition<double> sizeAndPosition, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf) :
            base(reportItemCtrl, sizeAndPosition, isResizingOnBottomHalf, isResizingOnRightHalf) {}

        public override IUndoableCommand CreateCommandFromResult()
        {
            // An invalid operation produces no command at all.
            if (IsInvalidOperation) return null;

            // The cast holds because the region factory builds this result only for a
            // ReportRegionBase.
            IRdlReportRegion rdlRptRgn = ((ReportRegionBase)ResizedReportItemCtrl).RDLReportRegion;
            CompositeCommand returningCommand = new CompositeCommand(2);

            // A command is added only for a value that differs from the current one, so an
            // unchanged edge adds nothing.
            if (((ReportLink)rdlRptRgn).OwnerReport.Width.Inches != WidthInInches) returningCommand.Add(new ResizeReportWidthCommand(((ReportLink)rdlRptRgn).OwnerReport, WidthInInches));
            if (rdlRptRgn.Height.Inches != HeightInInches) returningCommand.Add(new ResizeReportRegionHeightCommand(rdlRptRgn, HeightInInches));

            // Returns null instead of an empty composite when neither width nor height changed.
            return (returningCommand.Count > 0) ? returningCommand : null;
        }
        #endregion public methods and properties
    }
}
