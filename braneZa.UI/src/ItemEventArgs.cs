namespace TorriRa.UI
{
    using System;

    /// <summary>
    /// Event arguments that carry the one item an event is about.
    /// </summary>
    public class ItemEventArgs<T> : EventArgs
    {
        private readonly T _item;

        public ItemEventArgs(T item)
        {
            _item = item;
        }

        /// <summary>
        /// The item the event is about.
        /// </summary>
        public T Item
        {
            get { return _item; }
        }
    }
}
