using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.Repository
{
    /// <summary>
    /// The files attached to a repository object. They are kept under the object's folder in the
    /// repository file location and listed in its internal properties as Files/File with a Name
    /// and a Url (the path relative to the repository file location, which is also what a remote
    /// peer is asked for). Added files wait in the object's ToBeSaved folder and removed ones in
    /// its ToBeDeleted folder until the object is committed.
    /// </summary>
    internal class Files : IFileCollection
    {
        private readonly RepositoryObject _owner;
        private readonly Guid _sourceRepository;
        private readonly List<RepositoryFile> _files = new List<RepositoryFile>();
        private readonly List<RepositoryFile> _removed = new List<RepositoryFile>();

        internal Files(RepositoryObject owner, XmlElement internalProps, Guid sourceRepository)
        {
            _owner = owner;
            _sourceRepository = sourceRepository;
            if (internalProps == null)
            {
                return;
            }
            foreach (XmlNode fileNode in internalProps.SelectNodes("Files/File"))
            {
                XmlNode name = fileNode.SelectSingleNode("Name");
                XmlNode url = fileNode.SelectSingleNode("Url");
                if (name != null && url != null)
                {
                    _files.Add(new RepositoryFile(name.InnerText, url.InnerText));
                }
            }
        }

        #region IFileCollection
        public IFile this[int index]
        {
            get { return _files[index]; }
        }

        public int IndexOf(IFile item)
        {
            return _files.IndexOf(item as RepositoryFile);
        }

        public void RemoveAt(int index)
        {
            Remove(_files[index]);
        }

        public IFile Add(string localPath)
        {
            return Add(localPath, Path.GetFileName(localPath));
        }

        /// <summary>
        /// Copies the local file to the object's ToBeSaved folder under destinationPath; it moves
        /// into the object's folder when the object is committed.
        /// </summary>
        public IFile Add(string localPath, string destinationPath)
        {
            string stagedPath = Path.Combine(_owner.GetSavedFilePath(), destinationPath);
            Directory.CreateDirectory(Path.GetDirectoryName(stagedPath));
            File.Copy(localPath, stagedPath, true);

            RepositoryFile file = new RepositoryFile(destinationPath, GetUrl(destinationPath));
            file.Staged = true;
            _files.RemoveAll(delegate(RepositoryFile f) { return string.Equals(f.Name, destinationPath, StringComparison.OrdinalIgnoreCase); });
            _files.Add(file);
            return file;
        }

        public void Add(IFile item)
        {
            RepositoryFile file = item as RepositoryFile;
            if (file == null)
            {
                throw new ArgumentException("Only files of a repository object can be added", "item");
            }
            _files.Add(file);
        }

        public void Clear()
        {
            foreach (RepositoryFile file in _files.ToArray())
            {
                Remove(file);
            }
        }

        public bool Contains(IFile item)
        {
            return _files.Contains(item as RepositoryFile);
        }

        public void CopyTo(IFile[] array, int arrayIndex)
        {
            foreach (RepositoryFile file in _files)
            {
                array[arrayIndex++] = file;
            }
        }

        public int Count
        {
            get { return _files.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// A file added since the last commit is dropped at once; a committed one is removed from
        /// the object's folder when the object is committed.
        /// </summary>
        public bool Remove(IFile item)
        {
            RepositoryFile file = item as RepositoryFile;
            if (file == null || !_files.Remove(file))
            {
                return false;
            }
            if (file.Staged)
            {
                File.Delete(Path.Combine(_owner.GetSavedFilePath(), file.Name));
            }
            else
            {
                _removed.Add(file);
            }
            return true;
        }

        public IEnumerator<IFile> GetEnumerator()
        {
            foreach (RepositoryFile file in _files)
            {
                yield return file;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Files");
            foreach (RepositoryFile file in _files)
            {
                writer.WriteStartElement("File");
                writer.WriteElementString("Name", file.Name);
                writer.WriteElementString("Url", file.Url);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #region Commit steps
        /// <summary>
        /// Puts the files where the committed object expects them: a deleted object's folder moves
        /// to ToBeDeleted; otherwise removed files move to ToBeDeleted, added files move in from
        /// ToBeSaved, and files still held under another object (the previous version, or a
        /// remote repository) are copied into this object's folder.
        /// </summary>
        internal void BeforeUpdate(RepositoryObject.RowState state)
        {
            if (state == RepositoryObject.RowState.Delete)
            {
                MoveDirectory(_owner.GetFilePath(), _owner.GetDeletedFilePath());
                return;
            }

            foreach (RepositoryFile file in _removed)
            {
                MoveFile(Path.Combine(_owner.GetFilePath(), file.Name), Path.Combine(_owner.GetDeletedFilePath(), file.Name));
            }

            foreach (RepositoryFile file in _files)
            {
                string target = Path.Combine(_owner.GetFilePath(), file.Name);
                if (file.Staged)
                {
                    MoveFile(Path.Combine(_owner.GetSavedFilePath(), file.Name), target);
                }
                else if (!string.Equals(file.Url, GetUrl(file.Name), StringComparison.OrdinalIgnoreCase))
                {
                    CopyIn(file, target);
                    file.PreviousUrl = file.Url;
                    file.Url = GetUrl(file.Name);
                }
            }
        }

        internal void UndoBeforeUpdate(RepositoryObject.RowState state)
        {
            if (state == RepositoryObject.RowState.Delete)
            {
                MoveDirectory(_owner.GetDeletedFilePath(), _owner.GetFilePath());
                return;
            }

            foreach (RepositoryFile file in _files)
            {
                string target = Path.Combine(_owner.GetFilePath(), file.Name);
                if (file.Staged)
                {
                    MoveFile(target, Path.Combine(_owner.GetSavedFilePath(), file.Name));
                }
                else if (file.PreviousUrl != null)
                {
                    File.Delete(target);
                    file.Url = file.PreviousUrl;
                    file.PreviousUrl = null;
                }
            }

            foreach (RepositoryFile file in _removed)
            {
                MoveFile(Path.Combine(_owner.GetDeletedFilePath(), file.Name), Path.Combine(_owner.GetFilePath(), file.Name));
            }
        }

        internal void Updated(RepositoryObject.RowState state)
        {
            if (Directory.Exists(_owner.GetDeletedFilePath()))
            {
                Directory.Delete(_owner.GetDeletedFilePath(), true);
            }
            _removed.Clear();
            foreach (RepositoryFile file in _files)
            {
                file.Staged = false;
                file.PreviousUrl = null;
            }
        }
        #endregion

        private string GetUrl(string name)
        {
            return _owner.Guid.ToString() + "\\" + name;
        }

        private void CopyIn(RepositoryFile file, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            Repository local = RepositoryFactory.GetLocalDBInstance();
            if (_sourceRepository == Guid.Empty || _sourceRepository == local.RepositoryId)
            {
                File.Copy(Repository.RepositoryFileLocation + file.Url, target, true);
            }
            else
            {
                using (Stream source = RepositoryFactory.GetInstanceInternal().GetRemoteFile(_sourceRepository, file.Url))
                using (Stream output = new FileStream(target, FileMode.Create, FileAccess.Write))
                {
                    source.CopyTo(output);
                }
            }
        }

        private static void MoveFile(string from, string to)
        {
            if (!File.Exists(from))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            if (File.Exists(to))
            {
                File.Delete(to);
            }
            File.Move(from, to);
        }

        private static void MoveDirectory(string from, string to)
        {
            if (!Directory.Exists(from))
            {
                return;
            }
            if (Directory.Exists(to))
            {
                Directory.Delete(to, true);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(to.TrimEnd('\\', '/')));
            Directory.Move(from, to);
        }

        private class RepositoryFile : IFile
        {
            private readonly string _name;

            internal RepositoryFile(string name, string url)
            {
                _name = name;
                Url = url;
            }

            public string Name
            {
                get { return _name; }
            }

            public string Url { get; internal set; }

            /// <summary>
            /// Added since the last commit: the data is still in the ToBeSaved folder.
            /// </summary>
            internal bool Staged { get; set; }

            /// <summary>
            /// Where the file was before this commit copied it in; cleared once committed.
            /// </summary>
            internal string PreviousUrl { get; set; }
        }
    }
}
