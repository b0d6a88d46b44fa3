/*
 * Tri-state setting: Auto, then explicit True and False values.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum AutoBool { Auto, True, False };
}
