/*
 * Indexed file collection; Add takes a local path, optionally a destination path, and returns the
 * IFile.
 */
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IFileCollection : ICollection<IFile>
    {
        IFile this[int index] { get; }
        int IndexOf(IFile item);
        void RemoveAt(int index);

        IFile Add(string localPath);
        IFile Add(string localPath, string destinationPath);
    }
}
