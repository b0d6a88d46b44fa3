namespace TorriRa.UI
{
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// A sequence that notifies its listeners when its content changes.
    /// </summary>
    public interface IObservableEnumerable<T> : IEnumerable<T>, INotifyCollectionChanged where T : class
    {
    }
}
