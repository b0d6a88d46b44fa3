/*
 * Event signature for grid length changes, carrying GridLengthChangedEventArgs.
 */
namespace TorriRa.UI.ReportControls.Primatives
{
    internal delegate void GridLengthChangedEventHandler(object sender, GridLengthChangedEventArgs e);
}
