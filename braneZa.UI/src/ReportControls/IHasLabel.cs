/*
 * Marks a control with a readable and writable label string.
 */
namespace TorriRa.UI.ReportControls
{
    public interface IHasLabel
    {
        string Label
        {
            get;
            set;
        }
    }
}
