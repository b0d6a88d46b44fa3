namespace TorriRa.UI
{
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// A list that notifies its listeners when items are added or removed.
    /// </summary>
    public interface IObservableList<T> : IList<T>, INotifyCollectionChanged where T : class
    {
    }
}
