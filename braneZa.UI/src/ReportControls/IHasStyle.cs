/*
 * Exposes a report control's RDL style object, read-only.
 */
using TorriRa.RDL;

namespace TorriRa.UI.ReportControls
{
    public interface IHasStyle
    {
        Style RdlStyle { get; }
    }
}
