using System.Collections.ObjectModel;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Observable list of FilterItem entries, so the bound filter list updates as items are added
    /// or cleared.
    /// </summary>
    public class FilterItems : ObservableCollection<FilterItem>
    {
    }
}
