/*
 * Indexed collection of repository objects; AddNew returns a new item.
 */
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IRepositoryObjectCollection : ICollection<IRepositoryObject>
    {
        IRepositoryObject this[int index] { get; }
        int IndexOf(IRepositoryObject item);
        void RemoveAt(int index);
        IRepositoryObject AddNew();
    }
}
