using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;

using TorriRa.Common;
using TorriRa.Communications;
using TorriRa.Logging;
using TorriRa.Repository;
using TorriRa.BusinessLayer;
using TorriRa.P2P;
namespace TorriRa.Collaboration
{
    /// <summary>
    /// Singleton collection of friend groups. Index 0 is always treated as the default group; Load
    /// guarantees at least one group exists, and Remove refuses to delete it.
    /// </summary>
    [Serializable]
    public class PeerFriends : ObservableCollection<PeerGroup>, ISerializable
    {
        internal static readonly ILogger LOGGER = SDK.GetLogger("Collaboration");
        const string RepoKey_PeerFriendGroupList = "PeerFriendGroupList";
        const string RepoType_PeerFriendGroupList = "Collaboration.PeerFriends";
        const string RepoQueryFormat = "select * from Objects where Name = '{0}' and Type = '{1}'";

        const string LoggerName = "Collaboration";

        private Peer peer;

        /// <summary>
        /// Nested holder class makes the load lazy and thread safe: the static constructor runs
        /// once, on first access to Nested.instance.
        /// </summary>
        private class Nested
        {
            internal static readonly PeerFriends instance;
            static Nested()
            {
                PeerFriends.Load(ref instance);
            }
        }

        /// <summary>
        /// Get the instance of the singleton collaboration object
        /// </summary>
        public static PeerFriends GetInstance()
        {
            // A failure inside the Nested static constructor surfaces as
            // TypeInitializationException on every access, so it is rewrapped here as a
            // CommunicationException.
            try
            {
                return Nested.instance;
            }
            catch (TypeInitializationException ex)
            {
                throw new CommunicationException(ex,"Communications.Error.Initialization");
            }
        }
        /// <summary>
        /// Private so instances come only from GetInstance or deserialization. Both subscribe to
        /// the peer's contact updates, which is why the serialization constructor chains here.
        /// </summary>
        private PeerFriends()
        {
            peer = Peer.GetInstance();
            peer.OnPeerUpdateContactInfo += new PeerUpdateContactInfoHandler(peer_OnPeerUpdateContactInfo);
        }

        /// <summary>
        /// Rebuilds the groups from the keys "0", "1", ... written by GetObjectData. Every member
        /// of info is assumed to be a PeerGroup, in order.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected PeerFriends(SerializationInfo info, StreamingContext context) : this()
        {

            for (int i = 0; i < info.MemberCount; i++)
            {
                PeerGroup group = (PeerGroup)info.GetValue(i.ToString(), typeof(PeerGroup));
                Add(group);
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException if the collection is empty; Load and Remove keep at
        /// least one group so this does not happen in normal use.
        /// </summary>
        public string DefaultGroupName
        {
            get
            {
                lock (this)
                {
                    return this[0].Name;
                }
            }
        }
        public int NumberofFriends
        {
            get
            {
                lock (this)
                {
                    int count = 0;
                    foreach (PeerGroup group in this)
                    {
                        count += group.Count;
                    }
                    return count;
                }
            }
        }
        /// <summary>
        /// The PeerGroup associated
        /// with the specified <paramref name="groupName"/>.
        /// </summary>
        /// <param name="groupName">The unique key of the group.</param>
        /// <returns>Null if no such entry exists, or a valid
        /// reference if the entry is existing</returns>
        internal PeerGroup this[string groupName]
        {
            get
            {
                lock (this)
                {
                    foreach (PeerGroup group in this)
                    {
                        if (String.Compare(group.Name,groupName,StringComparison.InvariantCulture) == 0)
                        {
                            return group;
                        }
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Doubles single quotes so a name such as O'Brien stays inside the quoted literal, for
        /// example "O'Brien" becomes "O''Brien".
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Upserts an object into the repository. It reuses the first row that matches name and
        /// type, otherwise creates a new row, then stores the NetDataContractSerializer XML as
        /// text.
        /// </summary>
        internal static void SerializeAndAddToRepo(object objToSerialize, IRepository repo, string name, string type)
        {
            TorriRa.BusinessLayer.Repository.IRepositoryObject repoObject = null;
            //Try to find the existing object in the repo, otherwise create a new one...
            TorriRa.BusinessLayer.Repository.IRepositoryObjectCollection list = repo.Query(String.Format(RepoQueryFormat, EscapeQueryValue(name), EscapeQueryValue(type))).Execute();

            if (list.Count == 0)
            {
                list = repo.CreateNewRepositoryObjects();
                repoObject = list.AddNew();
            }
            else
            {
                repoObject = list[0];
            }

            using (System.IO.Stream ms = new System.IO.MemoryStream())
            {
                // The writer emits UTF-16 with a byte order mark. The StreamReader below detects
                // that mark, so the text round-trips into XmlData.
                System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(ms, System.Text.UnicodeEncoding.Unicode);
                System.Runtime.Serialization.XmlObjectSerializer xs = new NetDataContractSerializer();
                xs.WriteObject(writer, objToSerialize);

                writer.Flush();
                // Rewinds the stream after the flush so the reader starts at the beginning of the
                // written XML.
                ms.Position = 0;

                System.IO.StreamReader reader = new System.IO.StreamReader(ms);

                repoObject.Name = name;
                repoObject.XmlData = reader.ReadToEnd();
                repoObject.Type = type;
            }
            repoObject.Save();
        }
        /// <summary>
        /// Returns null when no row matches. NetDataContractSerializer embeds the CLR type names,
        /// so it restores the saved types, including PeerFriends itself.
        /// </summary>
        internal static ObjectType DeserializeFromRepo<ObjectType> (IRepository repo, string name, string type) where ObjectType : class
        {
            TorriRa.BusinessLayer.Repository.IRepositoryObjectCollection list = repo.Query(String.Format(RepoQueryFormat, EscapeQueryValue(name), EscapeQueryValue(type))).Execute();

            if (list.Count == 0)
            {
                return default(ObjectType);
            }

            TorriRa.BusinessLayer.Repository.IRepositoryObject repoObject = list[0];
            using (System.IO.Stream ms = new System.IO.MemoryStream())
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(ms))
            {
                writer.Write(repoObject.XmlData);
                writer.Flush();
                ms.Position = 0;

                System.Runtime.Serialization.XmlObjectSerializer ser = new System.Runtime.Serialization.NetDataContractSerializer();
                return (ObjectType)ser.ReadObject(ms);
            }
        }

        /// <summary>
        /// Runs only inside the Nested static constructor. Any load failure is logged and
        /// swallowed, so a corrupt or missing store yields a fresh list rather than an exception.
        /// </summary>
        private static void Load(ref PeerFriends peerFriends)
        {
            try
            {
                if(PeerFriends.LOGGER.IsInfoEnabled)PeerFriends.LOGGER.Info("Loading PeerFriends list from repo");
                IRepository repo = RepositoryFactory.GetLocalDBInstance();
                peerFriends = DeserializeFromRepo<PeerFriends>(repo, RepoKey_PeerFriendGroupList, RepoType_PeerFriendGroupList);
            }
            catch (Exception ex)
            {
                if (PeerFriends.LOGGER.IsErrorEnabled) PeerFriends.LOGGER.Error("LoadFriendList", ex);
            }

            // Covers both "no row found" and "deserialization threw", since the assignment above
            // never happened in the failing case.
            if (peerFriends == null)
            {
                if (PeerFriends.LOGGER.IsInfoEnabled) PeerFriends.LOGGER.Info("Creating new PeerFriends list");
                peerFriends = new PeerFriends();
            }

            // Ensures the default group at index 0 exists. DefaultGroupName and Remove depend on
            // it.
            if (peerFriends.Count <= 0)
            {
                if (PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.Debug("Creating new default group");
                // The PeerGroup.Name setter calls PeerFriends.GetInstance while the singleton is
                // still initializing. On the same thread that re-entry sees a null instance, so
                // the duplicate check is skipped.
                PeerGroup group = new PeerGroup(CommonResources.GetString("Collaboration.DefaultFriendGroupName"));
                peerFriends.Add(group);
            }
        }
        /// <summary>
        /// Saves the PeerFriends list to the local repository
        /// </summary>
        public void Save()
        {
                TorriRa.Repository.IRepository repo = TorriRa.Repository.RepositoryFactory.GetLocalDBInstance();
                if(PeerFriends.LOGGER.IsInfoEnabled)PeerFriends.LOGGER.Info("Saving PeerFriends list to repo");

                SerializeAndAddToRepo(this, repo, RepoKey_PeerFriendGroupList, RepoType_PeerFriendGroupList);
        }

        /// <summary>
        /// Saves only when the updating peer is already a friend. The save persists the contact
        /// object as it stands, and this method does not copy fields from the incoming contactInfo.
        /// </summary>
        private void peer_OnPeerUpdateContactInfo (ContactInfo contactInfo)
        {
            PeerGroup oldGroup;
            PeerFriendInfo foundContact;
            // Reached through the event that the constructor subscribes to. The search also
            // matches the local peer's own identifier, in which case oldGroup stays null.
            if (SearchForContact(contactInfo.MessageOwner, out foundContact, out oldGroup, ContactSearchMode.FriendsOnly))
            {
                Save();
            }
        }

        /// <summary>
        /// Removes the specified friend form the collection
        /// </summary>
        /// <param name="peerIdentifier">The friend to remove</param>
        public void RemoveFriend(Guid peerIdentifier)
        {
            PeerGroup oldGroup;
            PeerFriendInfo foundContact;
            if(PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Searching for contact {0} for removal", peerIdentifier);
            // If peerIdentifier is the local peer, the search succeeds with a null oldGroup.
            if (SearchForContact(peerIdentifier, out foundContact, out oldGroup, ContactSearchMode.FriendsOnly))
            {
                if (PeerFriends.LOGGER.IsInfoEnabled)PeerFriends.LOGGER.InfoFormat("Removing friend {0}", foundContact.ContactInfo.FriendlyName);
                oldGroup.Remove(foundContact);
                Save();
            }
        }
        
        /// <summary>
        /// Simple way to add an identified peer to the end of the group.
        /// This method will also save the friend list. This method eliminates
        /// having to check for existence at the client level.
        /// </summary>
        /// <param name="contact">Contact info for a peer to add</param>
        /// <param name="group">Group name to add the friend to</param>
        public void AddFriendToGroup(ContactInfo contact, string group)
        {
            PeerFriendInfo newFriend;
            PeerGroup previousGroup;
            // Resolved before any change so an unknown group name leaves the friend where it is.
            PeerGroup newGroup = this[group];
            if (newGroup == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Group {0} was not found", group), "group");
            }
            // A friend can be in only one group. An existing entry is moved by removing it from
            // its old group; calling again with the same group changes nothing and does not save.
            if(SearchForContact(contact.MessageOwner, out newFriend, out previousGroup, ContactSearchMode.FriendsOnly))
            {
                // This comparison uses the current UI culture, but the indexer above uses an
                // invariant, exact comparison. Names that are equal under one rule and not the
                // other can therefore differ in outcome.
                if (CultureInfo.CurrentUICulture.CompareInfo.Compare(previousGroup.Name, group) != 0)
                {
                    if(PeerFriends.LOGGER.IsDebugEnabled)PeerFriends.LOGGER.DebugFormat("Removing friend {0} from group {1} so they can be added to group {2}",
                        newFriend.ContactInfo.FriendlyName, previousGroup.Name, group);
                    previousGroup.Remove(newFriend);
                }
                else
                {
                    if (PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Friend {0} was NOT added to group {1}.  It was already a member.",
                        newFriend.ContactInfo.FriendlyName, group);
                    
                    //Don't set new friend name and don't save, nothing has really changed
                    return;
                }
            }
            else
            {
                newFriend = PeerFriendInfo.GetInstance(contact);
            }

            newGroup.Add(newFriend);

            if(PeerFriends.LOGGER.IsInfoEnabled) PeerFriends.LOGGER.InfoFormat("Added contact {0} to group {1}", newFriend.ContactInfo.FriendlyName, newGroup.Name);

            Save();
        }
        /// <summary>
        /// Simple way to add an identified peer to the default group
        /// This method also saves the friend list.  This method will
        /// remove the friend from the friend list if they already exist
        /// </summary>
        /// <param name="contact">Contact info for a peer to add</param>
        public void AddFriendToGroup(ContactInfo contact)
        {
            AddFriendToGroup(contact, this.DefaultGroupName);
        }
        /// <summary>
        /// Move a given friend to a different folder
        /// </summary>
        /// <param name="contact">Contact info of the friend to move</param>
        /// <param name="group">Group to move them to</param>
        public void MoveFriendToGroup(ContactInfo contact, string group)
        {
            AddFriendToGroup(contact, group);
        }
        /// <summary>
        /// Add a new group to the collection
        /// </summary>
        /// <param name="groupName">Unique name for peer group</param>
        /// <returns>The newly added group</returns>
        public PeerGroup Add(string groupName)
        {
            if (PeerFriends.LOGGER.IsInfoEnabled) PeerFriends.LOGGER.InfoFormat("Adding new group {0}", groupName);

            PeerGroup peerGroup = new PeerGroup(groupName);
            this.Add(peerGroup);
            if(PeerFriends.LOGGER.IsDebugEnabled)PeerFriends.LOGGER.DebugFormat("New group added: {0}", groupName);
            Save();
            return peerGroup;

        }
        /// <summary>
        /// Changes the name of an existing group
        /// </summary>
        /// <param name="groupToRename">Name of the group to change</param>
        /// <param name="newGroupName">New name of the group</param>
        /// <returns>True if changed or false if the specified group was not found</returns>
        public bool RenameGroup(string groupToRename, string newGroupName)
        {
            // The rename goes through the Name setter, so renaming to a name already in use throws
            // CommunicationException instead of returning false.
            PeerGroup peerGroup = this[groupToRename];
            if (peerGroup != null && groupToRename != newGroupName)
            {
                if (PeerFriends.LOGGER.IsInfoEnabled) PeerFriends.LOGGER.InfoFormat("Renaming group {0} to {1}", groupToRename, newGroupName);
                peerGroup.Name = newGroupName;
                Save();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes the specified peer group.
        /// </summary>
        /// <param name="groupName">Peer group name</param>
        /// <returns>true if removed, false if the group was not found</returns>
        public bool Remove(string groupName)
        {
            // The default group at index 0 can never be removed; asking to remove it returns
            // false.
            if (groupName != this[0].Name)
            {
                PeerGroup peerGroup = this[groupName];
                if (peerGroup == null)
                {
                    return false;
                }
                // The members are copied first because MoveFriendToGroup removes each one from
                // peerGroup, and enumerating peerGroup directly while it changes would throw.
                List<PeerFriendInfo> temp = new List<PeerFriendInfo>(peerGroup);
                foreach (PeerFriendInfo info in temp)
                {
                    // Each move saves the list, so removing a group with n friends writes n + 1
                    // times to the repository.
                    this.MoveFriendToGroup(info.ContactInfo, this.DefaultGroupName);
                }
                lock (this)
                {
                    base.Remove(peerGroup);
                    if(PeerFriends.LOGGER.IsInfoEnabled) PeerFriends.LOGGER.InfoFormat("Group Removed: {0}",peerGroup.Name);
                }
                temp.Clear();
                Save();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Determines if the collection contains
        /// the specified fried group.
        /// </summary>
        /// <param name="groupName">The unique ID of the group.</param>
        /// <returns>True if the group existst</returns>
        public bool Contains(string groupName)
        {
            return this[groupName] != null;
        }

        /// <summary>
        /// Helper method for determining if a given peer exists in the friend group
        /// </summary>
        /// <param name="contactId">Peer identifier</param>
        /// <param name="friendInfo">PeerFriendInfo of the peer if found, null otherwise</param>
        /// <param name="group">PeeGroup that the friend exists in, null otherwise</param>
        /// <param name="searchMode">If set to AllPeers, the online peers are searched as well</param>
        /// <returns>True if found, false otherwise</returns>
        public bool SearchForContact(Guid contactId, out PeerFriendInfo friendInfo, out PeerGroup group, ContactSearchMode searchMode)
        {
            friendInfo = null;
            group = null;
            if (PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Searching for contact: {0}", contactId);
            if (contactId == peer.Identifier)
            {
                // Builds a fresh PeerFriendInfo on every call, so it is not the same object as any
                // entry held in a group.
                friendInfo = PeerFriendInfo.GetInstance(peer.ContactInfo);
                return true;
            }

            lock (this)
            {
                foreach (PeerGroup peerGroup in this)
                {
                    PeerFriendInfo friend = peerGroup[contactId];
                    if (friend != null)
                    {
                        friendInfo = friend;
                        group = peerGroup;
                        if(PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Contact {0} was found in group {1}.  Friendly Name = {2}",contactId, group.Name, friendInfo.ContactInfo.FriendlyName);
                        return true;
                    }
                }
            }
            switch (searchMode)
            {
                case ContactSearchMode.AllPeers:
                    OnlinePeer foundPeer = Peer.GetInstance().OnlinePeers[contactId];
                    if (foundPeer != null)
                    {
                        friendInfo = PeerFriendInfo.GetInstance(foundPeer.GetContactInfo());
                        if (PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Contact {0} was found in online peers.  Friendly Name = {1}", contactId, friendInfo.ContactInfo.FriendlyName);
                        return true;
                    }
                    // An online peer that is not found falls through to the shared "not found"
                    // result.
                    goto default;
                case ContactSearchMode.FriendsOnly:
                default:
                    if (PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Contact {0} was NOT found.", contactId);
                    return false;
            }
        }

        /// <summary>
        /// Same search order as the overload above, but it returns only the ContactInfo.
        /// </summary>
        public bool SearchForContact(Guid contactId, out ContactInfo contactInfo, ContactSearchMode searchMode)
        {
            contactInfo = null;
            Peer peer = Peer.GetInstance();
          
            if (PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Searching for contact: {0}", contactId);
            if (contactId == peer.Identifier)
            {
                contactInfo = peer.ContactInfo;
                return true;
            }
            lock (this)
            {
                
                foreach (PeerGroup peerGroup in this)
                {
                    PeerFriendInfo friend = peerGroup[contactId];
                    if (friend != null)
                    {
                        contactInfo = friend.ContactInfo;
                        if (PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Contact {0} was found in group {1}.  Friendly Name = {2}",contactId, peerGroup.Name, contactInfo.FriendlyName);
                        return true;
                    }
                }
            }
            switch (searchMode)
            {
                case ContactSearchMode.AllPeers:
                    OnlinePeer foundPeer = Peer.GetInstance().OnlinePeers[contactId];
                    if (foundPeer != null)
                    {
                        contactInfo = foundPeer.GetContactInfo();
                        if (PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Contact {0} was found in online peers.  Friendly Name = {1}", contactId, contactInfo.FriendlyName);
                        return true;
                    }
                    goto default;
                case ContactSearchMode.FriendsOnly:
                default:
                    if (PeerFriends.LOGGER.IsDebugEnabled) PeerFriends.LOGGER.DebugFormat("Contact {0} was NOT found.", contactId);
                    return false;
            }
        }
        #region ISerializeable Members
        
            /// <summary>
            /// Writes the groups under the keys "0" to "Count-1"; the serialization constructor
            /// reads them back by those same keys.
            /// </summary>
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {

            for (int i = 0; i < base.Count; i++)
            {
                info.AddValue(i.ToString(), base[i], typeof(PeerGroup));
            }
        }

        #endregion

    }
}
