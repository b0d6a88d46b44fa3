/*
 * Text decoration: None, Underline, Overline or LineThrough.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum TextDecoration 
    {
        None, Underline, Overline, LineThrough
    };
}
