using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.Communications;
using System.Security.Permissions;

namespace TorriRa.Collaboration
{
    /// <summary>
    /// A named group of peer friends.
    /// </summary>
    [Serializable]
    public class PeerGroup : ObservableCollection<PeerFriendInfo>, ISerializable
    {
        const string FieldNameSerializationName = "Name";
        static readonly ILogger LOGGER = SDK.GetLogger(typeof(PeerGroup));
        
        private string _Name;

        /// <summary>
        /// Lazy lock object. The serialization constructor does not create it, so it is made on
        /// first use.
        /// </summary>
        private object _NameLock;
        private object NameLock
        {
            get {
                if (_NameLock == null)
                {
                    _NameLock = new object();
                }
                return _NameLock;
            }
        }


        private PeerGroup() { }
        /// <summary>
        /// Initializes a new instance of the PeerGroup class.
        /// </summary>
        /// <param name="groupName">Unique ID of the group</param>
        public PeerGroup(string groupName)
        {
            this.Name = groupName;

        }
        public PeerGroup(string groupName, IEnumerable<PeerFriendInfo> PeerFriendInfoCollection)
        {
            Name = groupName;

            foreach (PeerFriendInfo friend in PeerFriendInfoCollection)
            {
                this.Add(friend);
            }
        }

        /// <summary>
        /// The name is stored under "Name" and each friend under the keys "0" to "n-1". So the
        /// friend count is MemberCount minus 1; for example, 4 members means 3 friends.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected PeerGroup(SerializationInfo info, StreamingContext context)
        {
            // Assigns the backing field directly so that no uniqueness check runs and no
            // PeerFriends lookup happens during deserialization.
            this._Name = info.GetString(FieldNameSerializationName);
            int count = info.MemberCount - 1;
            for (int i=0; i < count; i++)
            {
                PeerFriendInfo friend = (PeerFriendInfo)info.GetValue(i.ToString(), typeof(PeerFriendInfo));
                this.Add(friend);
            }
        }


        /// <summary>
        /// The common name or tag for this group
        /// </summary>
        /// <remarks>
        /// Each group name must be unique; setting a name that is
        /// already used by another group throws a CommunicationException.
        /// </remarks>
        public string Name
        {
            get
            {
                lock (NameLock)
                {
                    return _Name;
                }
            }
            // The check searches all groups, this one included, so setting the current name again
            // also throws.
            set
            {
                lock (NameLock)
                {
                    // GetInstance can trigger loading of the singleton, so this setter may run
                    // before PeerFriends is fully built.
                    PeerFriends friends = PeerFriends.GetInstance();
                    if (friends != null && friends.Contains(value))
                    {
                        throw new CommunicationException("Collaboration.Error.DuplicateFriendGroupSpecified", new String[] { value });
                    }
                    PeerGroup.LOGGER.InfoFormat("Renaming a group from {0} to {1}", this._Name, value);
                    _Name = value;
                }
                // The notification is raised outside the lock so that handlers do not run while
                // NameLock is held.
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(FieldNameSerializationName));
            }
        }

        #region Lookup
        /// <summary>
        /// Find a friend in this group
        /// </summary>
        /// <param name="identifier">The peer identifier</param>
        /// <returns>The PeerFriendInfo with the associated <paramref name="identifier"/></returns>
        public PeerFriendInfo this[Guid identifier]
        {
            get
            {
                foreach (PeerFriendInfo friend in this)
                {
                    if (identifier.CompareTo(friend.ContactInfo.MessageOwner) == 0)
                    {
                        return friend;
                    }
                }
                return null;
            }
        }
        #endregion
        /// <summary>
        /// String representation of this collction
        /// </summary>
        /// <returns>The group name</returns>
        public override string ToString()
        {
            return Name;
        }

        #region ISerializeable Members
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(FieldNameSerializationName, this.Name);
            for (int i = 0; i < base.Count; i++)
            {
                info.AddValue(i.ToString(), base[i], typeof(PeerFriendInfo));
            }
        }

        #endregion

    }
}
