namespace TorriRa.UI
{
    using System.Collections.Generic;

    /// <summary>
    /// A IObservableEnumerable that exposes a Count property as opposed to an ICollection so that this is lightweight.
    /// </summary>
    public interface IObservableEnumerableWithCount<T> : IObservableEnumerable<T> where T : class {
        /// <summary>
        /// returns the number of elements in the list
        /// </summary>
        int Count { get; }
    }
}
