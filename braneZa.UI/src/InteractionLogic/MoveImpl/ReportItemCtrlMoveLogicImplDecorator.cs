using System.Windows;

using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic.MoveImpl
{
    /// <summary>
    /// Serves as the base interface of all <see cref="IReportItemCtrlMoveLogicImpl"/> implementations
    /// that decorate an underlying logic implementation.
    /// This helps one creates a chain where each handles one type of operation and then trickles
    /// the impl logic down the chain.
    /// </summary>
    internal abstract class ReportItemCtrlMoveLogicImplDecorator : IReportItemCtrlMoveLogicImpl
    {
        /// <summary>
        /// Every call is forwarded to this logic unless a subclass overrides it; it must not be
        /// null when a call is forwarded.
        /// </summary>
        private IReportItemCtrlMoveLogicImpl _underlyingLogic;

        // subclasses to use this
        protected IReportItemCtrlMoveLogicImpl UnderlyingLogic
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _underlyingLogic; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _underlyingLogic = value; }
        }

        protected ReportItemCtrlMoveLogicImplDecorator(IReportItemCtrlMoveLogicImpl underlyingLogic)
        {
            _underlyingLogic = underlyingLogic;
        }

        public virtual bool BeginAction(IRdlReportItemControl reportItemCtrl)
        {
            return this.UnderlyingLogic.BeginAction(reportItemCtrl);
        }

        public virtual Point CalculateEffectiveDelta(double deltaX, double deltaY)
        {
            return this.UnderlyingLogic.CalculateEffectiveDelta(deltaX, deltaY);
        }

        /// <summary>
        /// Overrides can change the suggested container or position before or after delegating down
        /// the chain.
        /// </summary>
        public virtual IMutableReportItemCtrlMoveResult AdjustMoveResult(
            IReportItemContainerControl suggestedTargetContainer,
            double suggestedNewTop,  double suggestedNewLeft)
        {
            return this.UnderlyingLogic.AdjustMoveResult(
                suggestedTargetContainer, suggestedNewTop, suggestedNewLeft);
        }

        public virtual IMutableReportItemCtrlMoveResult AdjustMoveResult(
            double suggestedNewTop, double suggestedNewLeft)
        {
            return this.UnderlyingLogic.AdjustMoveResult(suggestedNewTop, suggestedNewLeft);
        }

        public virtual void EndAction()
        {
            this.UnderlyingLogic.EndAction();
        }
    }
}
