/*
 * Observable collection type for the preview's visible report parameters.
 */
using System.Collections.ObjectModel;

namespace TorriRa.UI.Viewer
{
    public class VisibleParameters : ObservableCollection<VisibleParameter>
    {
    }
}
