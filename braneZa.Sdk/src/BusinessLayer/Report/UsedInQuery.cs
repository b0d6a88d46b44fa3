/*
 * Tri-state Auto, True and False, the same shape as AutoBool.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum UsedInQuery { Auto, True, False }
}
