namespace TorriRa.RDL
{
    /// <summary>
    /// The editing side of an RDL collection. Every change of the collection goes through it, so
    /// the names of added and removed elements are registered and released in one place.
    /// </summary>
    public interface IInternalCollection<T>
    {
        T this[int index] { get; set; }
        void Add(T item);
        void Insert(int index, T item);
        void RemoveAt(int index);
        bool Remove(T item);
        void Clear();
        void Swap(int index1, int index2);
    }
}
