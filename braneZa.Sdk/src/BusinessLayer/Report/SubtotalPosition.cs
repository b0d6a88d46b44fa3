/*
 * Subtotal placement, After as zero or Before.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum SubtotalPosition { After, Before }
}
