/*
 * Computes resize previews for a table control. BeginAction keeps the control only when it is a
 * TableControl and returns whether it did. Each Calculate method passes that stored control and
 * the drag deltas to a helper, and EndAction clears it. Because the Calculate methods read the
 * stored control, they need a successful BeginAction first. Every edge but bottom-right goes
 * through one shared helper, where two nullable flags choose the edge: null leaves that axis
 * alone, true means the bottom or right edge, and false means the top or left edge.
 */
namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    using System;
    using BusinessLayer;
    using Logging;
    using RDL;
    using ReportControls;
    using ValueConverters;
    using TorriRa.UI;

    internal class TableCtrlResizeLogicImpl : IReportItemCtrlResizeLogicImpl
    {
        #region Constructor
        public TableCtrlResizeLogicImpl()
        {

        }

        #endregion

        #region IReportItemCtrlLogicImpl members
        /// <summary>
        /// The field is overwritten even when the cast fails, so a rejected argument also drops any
        /// control kept earlier. The log message gives the rejected type, or "null".
        /// </summary>
        public bool BeginAction(object reportItemCtrl)
        {
            _reportItemCtrl = reportItemCtrl as TableControl;

            if(null == _reportItemCtrl && Logger.IsErrorEnabled)
                Logger.Error("BeginAction() unsupported parameter: " + (null == reportItemCtrl ? "null" : "type = " + reportItemCtrl.GetType().ToString()));

            return _reportItemCtrl != null;
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi)
        {
            // Passing null for the right flag leaves the width alone, so a top-edge drag changes
            // only the first row and the vertical position.
            return TableCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, resizingOnBottomHalf: false, resizingOnRightHalf: null);
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi)
        {
            return TableCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, resizingOnBottomHalf: true, resizingOnRightHalf: null);
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi)
        {
            return TableCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, resizingOnBottomHalf: null, resizingOnRightHalf: false);
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi)
        {
            return TableCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, resizingOnBottomHalf: null, resizingOnRightHalf: true);
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi)
        {
            return TableCtrlResizePreviewerForBottomRight(_reportItemCtrl, deltaXInDi, deltaYInDi);
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi)
        {
            // Corner handles set both flags, so the helper adjusts height and then width in a
            // single pass.
            return TableCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, resizingOnBottomHalf: true, resizingOnRightHalf: false);
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi)
        {
            return TableCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, resizingOnBottomHalf: false, resizingOnRightHalf: true);
        }

        public IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi)
        {
            return TableCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, resizingOnBottomHalf: false, resizingOnRightHalf: false);
        }

        public void EndAction()
        {
            // After this, BeginAction must run again before any Calculate call, since those
            // methods read the cleared field.
            _reportItemCtrl = null;
        }
        #endregion

        #region Table Resizer Helpers
        //the bottom-right case is somewhat special because increasing cells would sometimes need to extend table outside of the bottom or
        //the right border or both; therefore we need special case code for that rather than rely on TableCtrlResizePreviewerCore
        private IMutableReportItemCtrlResizeResult TableCtrlResizePreviewerForBottomRight(TableControl tableCtrl, double deltaXInDi, double deltaYInDi)
        {
            // Height and width are the table's own size in pixels plus the raw deltas, with no
            // minimum applied, and both flags are true.
            return new MutableTableCtrlResizeResult(tableCtrl, isResizingOnBottomHalf: true, isResizingOnRightHalf: true)
            {
                HeightInDi = tableCtrl.RdlTable.Height.Pixels + deltaYInDi,
                WidthInDi = tableCtrl.RdlTable.Width.Pixels + deltaXInDi,
                IsAdjusted = false
            };
        }

        private IMutableReportItemCtrlResizeResult TableCtrlResizePreviewerCore(TableControl tableCtrl,
            double deltaXInDi, double deltaYInDi,
            bool? resizingOnBottomHalf,
            bool? resizingOnRightHalf)
        {
            // These row and column minimums are in DI units. A drag is clamped so the edge row or
            // column never ends up smaller than them.
            double minHeightInDi = Sdk.Constants.TableDefaults.MinCellHeightInDiUnits;
            double minWidthInDi = Sdk.Constants.TableDefaults.MinCellWidthInDiUnits;
            Table rdlTable = tableCtrl.RdlReportItem as Table;

            IMutableReportItemCtrlResizeResult result = new MutableTableCtrlResizeResult(tableCtrl, resizingOnBottomHalf, resizingOnRightHalf);

            //adjust HeightInDi if the height is being changed, i.e. resizing top/bottom/topleft/bottomleft/topright/bottomright
            //note we do height first, then width; this is because to maintain the position of the other side height needs
            //a change based on the existing height (so the new height must be determined first).

            if(resizingOnBottomHalf.HasValue && tableCtrl.GridRows.Count > 0)
            {
                // Row heights are stored in inches and converted to DI before they are compared
                // with the minimum.
                if(resizingOnBottomHalf.Value)
                {
                    TableRow lastRow = rdlTable.GetLastRow();
                    if(lastRow != null)
                    {
                        double origHeightInDi = LengthUnitConverter.ConvertInchToDi(lastRow.Height.Inches);
                        // The bottom edge grows or shrinks the last row, clamped at the minimum.
                        // With a 20 DI row, a -15 delta and a 10 minimum, max(5, 10) - 20 gives
                        // -10, so the height falls by 10 and the top edge stays put.
                        result.HeightInDi += Math.Max(origHeightInDi + deltaYInDi, minHeightInDi) - origHeightInDi;
                    }
                }
                else
                {
                    TableRow firstRow = rdlTable.GetFirstRow();
                    if(firstRow != null)
                    {
                        double origHeightInDi = LengthUnitConverter.ConvertInchToDi(firstRow.Height.Inches);
                        // A positive delta shrinks the first row, but only by as much as the row
                        // can lose. With a 20 DI row, a 15 delta and a 10 minimum, 20 - 15 = 5 is
                        // below 10, so the actual delta becomes 20 - 10 = 10. A -5 delta passes
                        // unchanged and grows the row by 5.
                        double deltaActualYInDi = origHeightInDi - deltaYInDi >= minHeightInDi ? deltaYInDi : origHeightInDi - minHeightInDi;
                        // Height and Y change by the same amount, so the bottom edge stays where
                        // it was.
                        result.HeightInDi -= deltaActualYInDi;
                        result.YInDi += deltaActualYInDi;//move the table down when the top row is made shorter
                    }
                }
            }

            //adjust WidthInDi if the width is being changed, i.e. resizing left/right/topleft/bottomleft/topright/bottomright

            if(resizingOnRightHalf.HasValue && tableCtrl.GridColumns.Count > 0)
            {
                if(resizingOnRightHalf.Value)
                {
                    TableColumn lastColumn = rdlTable.GetLastColumn();
                    if(lastColumn != null)
                    {
                        double origWidthInDi = LengthUnitConverter.ConvertInchToDi(lastColumn.Width.Inches);
                        // This is the same clamp as for the last row, applied to the last column's
                        // width.
                        result.WidthInDi += Math.Max(origWidthInDi + deltaXInDi, minWidthInDi) - origWidthInDi;
                    }
                }
                else
                {
                    TableColumn firstColumn = rdlTable.GetFirstColumn();
                    if(firstColumn != null)
                    {
                        double origWidthInDi = LengthUnitConverter.ConvertInchToDi(firstColumn.Width.Inches);
                        // This mirrors the top-row case: the first column shrinks by at most its
                        // width minus the minimum. X then shifts by the same amount, which keeps
                        // the right edge fixed.
                        double deltaActualXInDi = origWidthInDi - deltaXInDi >= minWidthInDi ? deltaXInDi : origWidthInDi - minWidthInDi;
                        result.WidthInDi -= deltaActualXInDi;
                        result.XInDi += deltaActualXInDi;//move the table right when the first column is made less wide
                     }
                }
            }

            // IsAdjusted is false whatever the clamps did, so it does not show whether a minimum
            // was hit.
            result.IsAdjusted = false;
            return result;
        }

        #endregion

        #region Other internal fields
        /// <summary>
        /// Because the field is static, one logger is shared by all instances.
        /// </summary>
        private static ILogger s_logger;
        private TableControl _reportItemCtrl;
        #endregion

        #region Logging members
        private ILogger Logger
        {
            get
            {
                // The logger is created lazily from the runtime type of the first instance that
                // reads this property, and later instances reuse it.
                if(null == s_logger)
                    s_logger = BusinessLayer.SDK.GetLogger(this.GetType());

                return s_logger;
            }
        }
        #endregion
    }
}
