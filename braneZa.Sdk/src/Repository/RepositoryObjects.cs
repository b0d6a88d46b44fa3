/*
 * Holds an editable, ordered list of repository objects tagged with the Guid of a repository, and
 * fills it from rows of a SQL reader, a versioned binary stream, or XML. Each object it creates
 * gets this collection as its parent. The stream constructor and the two-argument ReadXml share a
 * caller-supplied dictionary of Guids already loaded, locked while in use, so several collections
 * reading against one dictionary take each object only once. WriteXml emits the root element that
 * the XML readers expect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.ServiceModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.VisualBasic.ApplicationServices;

using log4net;


using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Logging;
using System.Runtime.Serialization.Formatters.Binary;

namespace TorriRa.Repository
{
    internal class RepositoryObjects : IRepositoryObjectCollection, IXmlSerializable
    {
        private List<IRepositoryObject> _listObjs;
        /// <summary>
        /// Repository Guid passed in at construction; RepositoryId can replace it later without
        /// touching the items.
        /// </summary>
        private Guid _remoteRepo;

        internal RepositoryObjects(Guid repo)
        {
            _remoteRepo = repo;
            // Fifty is only the starting capacity; the list grows as needed.
            _listObjs = new List<IRepositoryObject>(50);
        }

        internal RepositoryObjects(Guid repo, SqlDataReader reader)
        {
            _remoteRepo = repo;
            // A null or empty reader still yields a usable, empty collection rather than a null
            // list.
            if (reader == null || !reader.HasRows)
            {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("RepositoryObjects: No records to populate collection");
                }
                _listObjs = new List<IRepositoryObject>(50);
                return;
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("RepositoryObjects: populating collection");
            }
            _listObjs = new List<IRepositoryObject>(50);
            // Each row becomes one RepositoryObject, in reader order.
            while (reader.Read())
            {
                RepositoryObject repoObj = new RepositoryObject(this);
                repoObj.InitializeForDB(reader);
                _listObjs.Add(repoObj);
            }
        }

        internal RepositoryObjects(Guid repo, Stream stream, 
            Dictionary<Guid, object> objectsToSkip) 
            : this(repo)
        {
            // Reading starts from the beginning whatever the caller's position was, and the loop
            // stops when the position reaches the stream length.
            stream.Position = 0;
            long itemsRemaining = stream.Length;

            BinaryReader binReader = new BinaryReader(stream);
            byte version = binReader.ReadByte();
            // Data whose first byte differs from RepositoryStream.Version is ignored, leaving the
            // empty list set by the chained constructor.
            if (version == RepositoryStream.Version)
            {
                // Held for the whole read so that the check and insert of each Guid is atomic
                // against other readers sharing the dictionary.
                lock (objectsToSkip)
                {
                    while (stream.Position != itemsRemaining)
                    {
                        // Each item is laid out as a 16-byte Guid, then a 64-bit length, then the
                        // serialized object.
                        Guid guid = new Guid(binReader.ReadBytes(16));
                        long itemLength = binReader.ReadInt64();
                        object value;
                        // An item whose Guid is already in the dictionary is not deserialized
                        // again.
                        if (objectsToSkip.TryGetValue(guid, out value))
                        {
                            binReader.BaseStream.Position = itemLength;
                            continue;
                        }
                        BinaryFormatter bf = new BinaryFormatter();
                        RepositoryObject ro = bf.Deserialize(binReader.BaseStream) as RepositoryObject;
                        ro.InitializeFromRepoObjects(this);
                        _listObjs.Add(ro);
                        // The loaded object is stored under its Guid, so later reads against the
                        // same dictionary skip it.
                        objectsToSkip.Add(guid, ro);
                    }
                }
            }
        }

        public IRepositoryObject AddNew()
        {
            RepositoryObject newObj = new RepositoryObject(this);
            newObj.InitializeForNewObject();
            _listObjs.Add(newObj);
            return newObj;
        }

        /// <summary>
        /// An item that is not a RepositoryObject is searched for as null, so IndexOf, Contains and
        /// Remove treat it as absent.
        /// </summary>
        public int IndexOf(IRepositoryObject item)
        {
            return _listObjs.IndexOf(item as RepositoryObject);
        }

        public void RemoveAt(int index)
        {
            _listObjs.RemoveAt(index);
        }

        public IRepositoryObject this[int index]
        {
            get
            {
                // Only the upper bound is checked here; a negative index reaches the list, which
                // also throws ArgumentOutOfRangeException.
                if (index >= Count)
                {
                    throw new ArgumentOutOfRangeException();
                }
                return _listObjs[index];
            }
        }

        public void Add(IRepositoryObject item)
        {
            // The cast throws for items that are not RepositoryObject; an item whose Parent is
            // already this collection is rejected, while items created for another collection are
            // accepted.
            if (((RepositoryObject)item).Parent.Equals(this))
            {
                throw new ArgumentException("Cannot add duplicate object in collection");
            }
            _listObjs.Add(item as RepositoryObject);
        }

        public void Clear()
        {
            _listObjs.Clear();
        }

        public bool Contains(IRepositoryObject item)
        {
            return _listObjs.Contains(item as RepositoryObject);
        }

        public void CopyTo(IRepositoryObject[] array, int arrayIndex)
        {
            _listObjs.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _listObjs.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IRepositoryObject item)
        {
            return _listObjs.Remove(item as RepositoryObject);
        }

        public IEnumerator<IRepositoryObject> GetEnumerator()
        {
            return _listObjs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _listObjs.GetEnumerator();
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            XmlNodeList nodeList = doc.ChildNodes;
            // The whole input is loaded first, and it must have exactly one top-level node, whose
            // children are scanned.
            if (nodeList.Count != 1)
            {
                throw new ArgumentException("Malformed xml");
            }
            XmlNode baseNode = nodeList[0];
            foreach (XmlNode node in baseNode)
            {
                // Child nodes with any other name are ignored, and new objects are appended to
                // whatever the list already holds.
                if (node.Name == "RepositoryObject")
                {
                    RepositoryObject repoObj = new RepositoryObject(this);
                    repoObj.InitializeFromXml(node);
                    _listObjs.Add(repoObj);
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // This wrapper element is the single top-level node that both ReadXml overloads
            // require.
            writer.WriteStartElement("RepositoryObjects");
            foreach (RepositoryObject repositoryObj in this)
            {
                repositoryObj.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Dictionary<Guid, object> objectsToSkip)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            XmlNodeList nodeList = doc.ChildNodes;
            if (nodeList.Count != 1)
            {
                throw new ArgumentException("Malformed xml");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("ReadXml: Reading " + nodeList.Count + " nodes");
            }
            // Objects are parsed into a temporary list before the lock is taken, so XML parsing
            // does not block other readers.
            LinkedList<RepositoryObject> tmpList = new LinkedList<RepositoryObject>();

            XmlNode baseNode = nodeList[0];
            foreach (XmlNode node in baseNode)
            {
                if (node.Name == "RepositoryObject")
                {
                    RepositoryObject repoObj = new RepositoryObject(this);
                    repoObj.InitializeFromXml(node);
                    tmpList.AddLast(repoObj);
                }
            }
            lock (objectsToSkip)
            {
                foreach (RepositoryObject repoObj in tmpList)
                {
                    // skip objects that have already been read
                    object value;
                    if (objectsToSkip.TryGetValue(repoObj.Guid, out value))
                    {
                        continue;
                    }
                    _listObjs.Add(repoObj);
                    // Only the Guid is recorded, with a null value, unlike the stream constructor,
                    // which stores the object itself.
                    objectsToSkip.Add(repoObj.Guid, null);
                }
            }
        }


        internal Guid RepositoryId
        {
            get { return _remoteRepo; }
            set { _remoteRepo = value; }
        }

        internal Stream Serialize()
        {
            // Returns a RepositoryStream built over this collection.
            return new RepositoryStream(this);
        }

        /// <summary>
        /// Shared by every instance; debug messages are only built when debug logging is enabled.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(RepositoryObjects));
    }
}
