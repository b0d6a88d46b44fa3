/*
 * Supplies reason text for each size limit a constrained resize may breach: minimum and maximum
 * width and height.
 */
namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    internal interface IConstraintedResizeAdjustmentReasons
    {
        string ReasonStringForMinWidthViolation { get; }
        string ReasonStringForMaxWidthViolation { get; }
        string ReasonStringForMinHeightViolation { get; }
        string ReasonStringForMaxHeightViolation { get; }
    }
}
