namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// Specify methods to change the internal values of the property.
    /// 
    /// This is used by those adjustment machineries to adjust the value.
    /// </summary>
    internal interface IMutableReportItemCtrlInteractionResult : IReportItemCtrlInteractionResult
    {
        /// <summary>
        /// Tells if the operation is currently invalid, and is not asked to add to the report.
        /// </summary>
        new bool IsInvalidOperation { get; set; }

        /// <summary>
        /// Tells if the operation has been adjusted in order to fit suitable rule.
        /// </summary>
        new bool IsAdjusted { get; set; }

        /// <summary>
        /// Reason for the adjustment
        /// </summary>
        new string AdjustmentReason { get; set; }
    }
}
