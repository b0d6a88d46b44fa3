namespace TorriRa.UI.InteractionLogic
{
    using System.Windows;
    using TorriRa.BusinessLayer.Report;
    using TorriRa.UI.InteractionLogic.InsertionImpl;

    /// <summary>
    /// Decorator of the insertion logic implementation
    /// </summary>
    internal class ReportItemCtrlInsertionLogic : IReportItemCtrlInsertionLogic
    {
        /// <summary>
        /// Every member simply forwards to this object, so all insertion behaviour comes from the
        /// impl chain handed in, such as a parent-bounded decorator wrapping a base logic.
        /// </summary>
        private IInsertionLogicImpl _impl;

        /// <summary>
        /// Initializes a new instance of the ReportItemCtrlInsertionLogic class.
        /// Client should supply the underlying impl object that real logic performed
        /// </summary>
        /// <param name="impl">The real logic impl layer</param>
        public ReportItemCtrlInsertionLogic(IInsertionLogicImpl impl)
        {
            _impl = impl;
        }

        #region IReportItemCtrlInsertionLogic Members

        /// <summary>
        /// Begin an insert action.
        /// </summary>
        /// <param name="reportRegionToInsert">The logic impl should be able to determine the insertion type from this report region parameter.</param>
        /// <returns>Returns false when it failed to recognize supplied parameter or if the insert action cannot be started because of internal error</returns>
        public bool BeginAction(TorriRa.BusinessLayer.Report.IRdlReportRegion reportRegionToInsert)
        {
            // Returns false when the impl cannot recognise the region or cannot start the action.
            return _impl.BeginAction(reportRegionToInsert);
        }

        /// <summary>
        /// Adjusting the insertion result and return the adjust result.
        /// </summary>
        /// <param name="originalContainer">The original report container for insertion.</param>
        /// <param name="startPointWrtContainerInInch">The start point of the insert, with respect to parent container, and in inch</param>
        /// <param name="endPointWrtContainerInInch">The end point of the insert, with respect to parent container, and in inch</param>
        /// <returns>The adjusted insertion result.</returns>
        public IReportItemCtrlInsertionResult AdjustInsertionResult(IReportItemContainer originalContainer, Point startPointWrtContainerInInch, Point endPointWrtContainerInInch)
        {
            // The mutable result from the impl is returned through the read-only interface, so
            // callers cannot adjust it further.
            return _impl.AdjustInsertionResult(originalContainer, startPointWrtContainerInInch, endPointWrtContainerInInch);
        }

        /// <summary>
        /// Ends an insert action
        /// </summary>
        public void EndAction()
        {
            _impl.EndAction();
        }

        #endregion
    }
}
