/*
 * Forwards each resize call unchanged to the IReportItemCtrlResizeLogicImpl given at construction,
 * and remembers the control passed to BeginAction so that AdjustResizeResult can read that
 * control's current size. AdjustResizeResult turns absolute target sizes in inches into Di deltas
 * and picks the edge calculation that matches which dimensions were supplied. Calls are expected
 * in the order BeginAction, then any calculate or adjust calls, then EndAction, which clears the
 * stored control.
 */
using System;

using TorriRa.Sdk;
using TorriRa.UI.InteractionLogic.ResizeImpl;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// An implementation of <see cref="IReportItemCtrlResizeLogic"/>.
    /// All it does is pass calls to the given logic implementation.
    /// </summary>
    internal class ReportItemCtrlResizeLogic : IReportItemCtrlResizeLogic, IResizeLogicBase
    {
        private IReportItemCtrlResizeLogicImpl _impl;
        /// <summary>
        /// Set by BeginAction and cleared by EndAction; AdjustResizeResult reads the original size
        /// from it, so it must be called between those two.
        /// </summary>
        private Object _reportItemCtrl;

        public ReportItemCtrlResizeLogic(IReportItemCtrlResizeLogicImpl impl)
        {
            _impl = impl;
        }

        public bool BeginAction(object reportItemCtrl)
        {
            _reportItemCtrl = reportItemCtrl;
            return this._impl.BeginAction(reportItemCtrl);
        }

        public IReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi)
        {
            return this._impl.CalculateResizeTop(deltaXInDi, deltaYInDi);
        }

        public IReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi)
        {
            return this._impl.CalculateResizeBottom(deltaXInDi, deltaYInDi);
        }

        public IReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi)
        {
            return this._impl.CalculateResizeLeft(deltaXInDi, deltaYInDi);
        }

        public IReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi)
        {
            return this._impl.CalculateResizeRight(deltaXInDi, deltaYInDi);
        }

        public IReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi)
        {
            return this._impl.CalculateResizeBottomRight(deltaXInDi, deltaYInDi);
        }

        public IReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi)
        {
            return this._impl.CalculateResizeBottomLeft(deltaXInDi, deltaYInDi);
        }

        public IReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi)
        {
            return this._impl.CalculateResizeTopRight(deltaXInDi, deltaYInDi);
        }

        public IReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi)
        {
            return this._impl.CalculateResizeTopLeft(deltaXInDi, deltaYInDi);
        }

        public IReportItemCtrlResizeResult AdjustResizeResult(double? newWidthInInches, double? newHeightInInches)
        {
            // With neither dimension requested, a zero delta on the bottom-right handle still
            // returns a resize result rather than null.
            if (newWidthInInches == null && newHeightInInches == null)
            {
                // size not changed but indicate this is a resize operation using BottomRight
                return this._impl.CalculateResizeBottomRight(0, 0);
            }

            SizeAndPosition<double> origSize;
            // If the current size cannot be read from the stored control, the shared
            // invalid-operation result is returned and the impl is not called.
            if (!ReportItemCtrlSizeUtils.TryRetrieveSize(this._reportItemCtrl, out origSize))
            {
                return MutableReportItemCtrlResizeResult.DefaultInvalidOperationResult;
            }

            // Each delta is the requested size minus the original, converted from inches to Di;
            // for example, a request of 3 against an original width of 2 gives a delta of 1 inch
            // in Di. A dimension that was not requested gets a delta of 0.
            double newWidthIn = newWidthInInches.HasValue ? LengthUnitConverter.ConvertInchToDi(newWidthInInches.Value - (origSize.Width)) : 0;
            double newHeightIn = newHeightInInches.HasValue ? LengthUnitConverter.ConvertInchToDi(newHeightInInches.Value - (origSize.Height)) : 0;

            // Width and height give bottom-right, width only gives right, and height only gives
            // bottom. These handles change the size from the right or bottom edge, so the top-left
            // corner is not meant to move.
            if (newWidthInInches != null)
            {
                if (newHeightInInches != null)
                {
                    return this._impl.CalculateResizeBottomRight(newWidthIn, newHeightIn);
                }
                else
                {
                    return this._impl.CalculateResizeRight(newWidthIn, newHeightIn);
                }
            }
            else
            {
                if (newHeightInInches != null)
                {
                    return this._impl.CalculateResizeBottom(newWidthIn, newHeightIn);
                }
                else
                {
                    return this._impl.CalculateResizeBottomRight(0, 0);
                }
            }
        }

        public void EndAction()
        {
            // The stored control is cleared before the impl ends its action, so later adjust calls
            // no longer see the old control.
            this._reportItemCtrl = null;
            this._impl.EndAction();
        }
    }
}
