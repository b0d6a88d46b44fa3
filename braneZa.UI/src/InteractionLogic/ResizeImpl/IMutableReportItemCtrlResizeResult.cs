/*
 * Makes the resize result's position and size writable so resize logic can adjust them, with
 * separate setters for device-independent units and for inches.
 */
namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    internal interface IMutableReportItemCtrlResizeResult : IReportItemCtrlResizeResult, IMutableReportItemCtrlInteractionResult
    {
        new double XInDi { get; set; }
        new double XInInches { get; set; }
        new double YInDi { get; set; }
        new double YInInches { get; set; }
        new double WidthInDi { get; set; }
        new double WidthInInches { get; set; }
        new double HeightInDi { get; set; }
        new double HeightInInches { get; set; }
    }
}
