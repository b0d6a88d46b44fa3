/*
 * Contract for an RDL property dialog, with one method that shows it.
 */
namespace TorriRa.UI.ReportPropertyDialogs
{
    public interface IRDLPropertyDialog
    {
        void ShowPropDialog();
    }
}
