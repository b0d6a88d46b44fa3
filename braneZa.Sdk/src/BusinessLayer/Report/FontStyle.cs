/*
 * Font style with two values, Normal as zero or Italic.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum FontStyle{Normal, Italic}
}
