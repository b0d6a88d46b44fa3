namespace TorriRa.UI
{
    using System;
    using System.Collections;
    using System.Windows.Data;

    /// <summary>
    /// A ListCollectionView over an RDL collection that stops listening to the collection's
    /// changes once disposed, so a closed view does not keep the report's collections tied to it.
    /// </summary>
    public class DisposableListCollectionView : ListCollectionView, IDisposable
    {
        private bool _disposed;

        public DisposableListCollectionView(IList list)
            : base(list)
        {
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            DetachFromSourceCollection();
        }
    }
}
