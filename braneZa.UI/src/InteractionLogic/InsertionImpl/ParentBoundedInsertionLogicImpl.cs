namespace TorriRa.UI.InteractionLogic.InsertionImpl
{
    using System.Windows;
    using TorriRa.BusinessLayer.Report;
    using TorriRa.Sdk;
    using TorriRa.UI.ReportControls;

    /// <summary>
    /// Forces the the insert control's width/height to be smaller or equal to its container's width/height
    /// </summary>
    internal class ParentBoundedInsertionLogicImpl : InsertionLogicImplDecorator
    {
        /// <summary>
        /// Initializes a new instance of the ParentBoundedInsertionLogicImpl class.
        /// </summary>
        /// <param name="underlyingLogic">The undelrying logic</param>
        public ParentBoundedInsertionLogicImpl(IInsertionLogicImpl underlyingLogic)
            : base(underlyingLogic)
        {
        }

        /// <summary>
        /// Adjusting the insertion result and return the adjust result.
        /// </summary>
        /// <param name="originalContainer">The original report container for insertion.</param>
        /// <param name="startPointWrtContainerInInch">The start point of the insert, with respect to parent container, and in inch</param>
        /// <param name="endPointWrtContainerInInch">The end point of the insert, with respect to parent container, and in inch</param>
        /// <returns>The adjusted insertion result.</returns>
        public override IMutableReportItemCtrlInsertionResult AdjustInsertionResult(IReportItemContainer originalContainer, Point startPointWrtContainerInInch, Point endPointWrtContainerInInch)
        {
            // The wrapped logic runs first, so this decorator only clamps a result the inner layer
            // has already produced, including any container change it made.
            return AdjustInsertionResultCore(UnderlyingLogic.AdjustInsertionResult(originalContainer, startPointWrtContainerInInch, endPointWrtContainerInInch));
        }

        /// <summary>
        /// The end point is checked against the result container, which may differ from the
        /// original one passed to AdjustInsertionResult.
        /// </summary>
        private IMutableReportItemCtrlInsertionResult AdjustInsertionResultCore(IMutableReportItemCtrlInsertionResult result)
        {
            // An invalid result has no usable container or end point, so clamping is skipped.
            if (result.IsInvalidOperation)
            {
                // Base logic returns invalid operation, just return the object without adjusting
                return result;
            }

            double height = 0;
            double width = 0;
            ReportItemCtrlSizeUtils.RetrieveReportItemContainerSize(result.ResultContainer, out width, out height);
            // The region starts at the container's own origin, because the end point is measured
            // relative to that container; width and height are passed in the order this
            // constructor takes them.
            SizeAndPosition<double> containerSizeAndPosition = new SizeAndPosition<double>(0, 0, height, width);

            Point adjustedEndPoint;
            // When the end point lies outside, IsPointInRegion supplies the nearest point inside,
            // and the result records "container" as the adjustment reason.
            if (!InsertionMath.IsPointInRegion(
                containerSizeAndPosition,
                result.GetResultEndPointWrtResultContainerInInch(),
                out adjustedEndPoint))
            {
                // user can only insert the report item inside the containing container
                result.SetResultEndPointWrtResultContainerInInch(adjustedEndPoint, "container");
            }

            return result;
        }
    }
}
