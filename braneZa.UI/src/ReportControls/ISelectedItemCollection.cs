/*
 * Observable list of selected items, with a SetTo operation taking one item.
 */
namespace TorriRa.UI.ReportControls
{
    public interface ISelectedItemCollection<T> : IObservableList<T> where T : class
    {
        void SetTo(T item);
    }
}
