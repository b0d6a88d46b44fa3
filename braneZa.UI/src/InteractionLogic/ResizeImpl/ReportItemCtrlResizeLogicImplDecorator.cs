/*
 * Abstract base for layered resize logic that wraps another IReportItemCtrlResizeLogicImpl and
 * forwards every interface call to it unchanged. Subclasses override the virtual members they care
 * about, usually calling base to get the inner result and then adjusting it, and use
 * UnderlyingLogic when they must call the inner layer directly. Layers can be stacked, each
 * passing the same deltas and the same result object down and back up.
 */
using TorriRa.Sdk;

namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    internal abstract class ReportItemCtrlResizeLogicImplDecorator : IReportItemCtrlResizeLogicImpl
    {
        /// <summary>
        /// Not checked for null in the constructor, so a null here fails with a
        /// NullReferenceException on the first forwarded call.
        /// </summary>
        private IReportItemCtrlResizeLogicImpl _underlyingLogic;

        public ReportItemCtrlResizeLogicImplDecorator(IReportItemCtrlResizeLogicImpl underlyingLogic)
        {
            _underlyingLogic = underlyingLogic;
        }

        /// <summary>
        /// Lets subclasses reach the wrapped layer directly, for example to cascade BeginAction or
        /// EndAction after handling their own state.
        /// </summary>
        protected IReportItemCtrlResizeLogicImpl UnderlyingLogic
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _underlyingLogic;
            }
        }

        /// <summary>
        /// Returns the inner layer's answer as is; an overriding layer decides how its own
        /// acceptance combines with it.
        /// </summary>
        public virtual bool BeginAction(object reportItemCtrl)
        {
            return _underlyingLogic.BeginAction(reportItemCtrl);
        }

        /// <summary>
        /// Each Calculate method passes the deltas in Di through untouched and returns the inner
        /// layer's result object, which an overriding layer may mutate before returning it.
        /// </summary>
        public virtual IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi)
        {
            return _underlyingLogic.CalculateResizeTop(deltaXInDi, deltaYInDi);
        }

        public virtual IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi)
        {
            return _underlyingLogic.CalculateResizeBottom(deltaXInDi, deltaYInDi);
        }

        public virtual IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi)
        {
            return _underlyingLogic.CalculateResizeLeft(deltaXInDi, deltaYInDi);
        }

        public virtual IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi)
        {
            return _underlyingLogic.CalculateResizeRight(deltaXInDi, deltaYInDi);
        }

        public virtual IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi)
        {
            return _underlyingLogic.CalculateResizeBottomRight(deltaXInDi, deltaYInDi);
        }

        public virtual IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi)
        {
            return _underlyingLogic.CalculateResizeBottomLeft(deltaXInDi, deltaYInDi);
        }

        public virtual IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi)
        {
            return _underlyingLogic.CalculateResizeTopRight(deltaXInDi, deltaYInDi);
        }

        public virtual IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi)
        {
            return _underlyingLogic.CalculateResizeTopLeft(deltaXInDi, deltaYInDi);
        }

        /// <summary>
        /// Forwards the end of the action so that every wrapped layer can clear its per-action
        /// state.
        /// </summary>
        public virtual void EndAction()
        {
            _underlyingLogic.EndAction();
        }       
    }
}
