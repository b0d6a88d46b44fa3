/*
 * Background repeat modes: Repeat, NoRepeat, or along X or Y only.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum BackgroundRepeat { Repeat, NoRepeat, RepeatX, RepeatY };
}
