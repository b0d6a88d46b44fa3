/*
 * Marks a control with a readable and writable text string.
 */
namespace TorriRa.UI.ReportControls
{
    public interface IHasText
    {
        string Text
        {
            get;
            set;
        }
    }
}
