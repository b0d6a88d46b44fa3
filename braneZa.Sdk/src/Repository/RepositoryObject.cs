using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Logging;

namespace TorriRa.Repository
{
    [Serializable]
    internal class RepositoryObject : IRepositoryObject, ISerializable
    {
        #region Public methods and properties

        public Guid Guid
        {
            get { return this._Guid; }
            internal set
            {
                this._Guid = value;
                this._isDirty = true;
            }
        }

        public string Name
        {
            get { return this._name; }
            set
            {
                if (value == null)
                    this._name = "";
                else
                    this._name = value;
                this._isDirty = true;
            }
        }

        public string Description
        {
            get { return this._description; }
            set
            {
                this._description = value;
                this._isDirty = true;
            }
        }

        public string Type
        {
            get { return this._type; }
            set
            {
                this._type = value;
                this._isDirty = true;
            }
        }

        public string XmlData
        {
            get { return this._XmlData; }
            set
            {
                this._XmlData = value;
                this._isDirty = true;
            }
        }

        public string Metadata
        {
            get { return this._metadata; }
            set
            {
                this._metadata = value;
                this._isDirty = true;
            }
        }

        public Guid Original
        {
            get
            {
                if (_originalGuid == Guid.Empty)
                {
                    EnsureAllProps();
                }

                return this._originalGuid;
            }
            set
            {
                this._originalGuid = value;
                this._isDirty = true;
            }
        }

        public RepositoryObjectState State
        {
            get
            {
                if (Published)
                    return RepositoryObjectState.Published;
                // Published overrides the stored row state, so a published object never reports
                // New, Update or Delete.
                return (RepositoryObjectState)this._objectState;
            }
        }

        public DateTime Timestamp
        {
            get { return this._timestamp; }
            private set
            {
                // Round this to the nearest hundredth of a second.
                // A tick is 100 nanoseconds, so a hundredth of a
                // second is 100000 ticks
                Int64 remainder = (value.Ticks % 100000);
                // Integer division truncates toward zero, so the ticks are first floored to a
                // multiple of 100000 and then bumped up if the remainder is past half. For example
                // 1234567 ticks gives remainder 34567 and rounded 1200000, which stays at 1200000;
                // 1264567 ticks gives remainder 64567 and becomes 1300000.
                Int64 rounded = (value.Ticks / 100000) * 100000;

                // Round up when the remainder is more than half way
                if (remainder > 50000)
                    rounded += 100000;

                // The new DateTime is built from ticks alone, so the Kind of the incoming value is
                // dropped and the result has Kind Unspecified.
                this._timestamp = new DateTime(rounded);

                this._isDirty = true;
            }
        }

        public SecurityIdentifier Owner
        {
            get { return this._owner; }
            internal set
            {
                this._owner = value;
                this._isDirty = true;
            }
        }

        public bool InMyLibrary
        {
            get
            {
                return this._inMyLibrary;
            }
            set
            {
                this._inMyLibrary = value;
                this._isDirtyNonVersionChange = true;
            }
        }

        public bool FromRemoteRepository
        {
            get
            {
                return this._remoteRepo != RepositoryFactory.GetInstance().RepositoryId;
            }
        }

        public IRepositoryObject Copy(CopyOptions opts)
        {
            if (opts != CopyOptions.NewVersion)
                throw new ArgumentOutOfRangeException("opts");

            RepositoryObject obj = (RepositoryObject)this._parentObjs.AddNew();
            obj.InitializeFromRepositoryObject(this);

            return obj;
        }

        // Save the object to disk and make it persistent
        public void Save()
        {
            // If an item is dirty, but not due to version changes
            // the save the object in place

            //When saving an already-existing object, if the Save() operation
            //changes the object's immutable properties, this should only be
            //allowed if the old object is not published. If the old object is
            //published, we should create a new object (with a new Guid) to
            //save the new information.
            if ((this._isDirtyNonVersionChange == false) || (this._isDirty)) //Else its just dirty because of non-version changes, just commit the change, keep the same id
            {
                // A local object that is already published is never overwritten in place:
                // UpdateNewVersion gives it a new Guid and the New state, so SaveHelper inserts a
                // fresh row.
                if (this._remoteRepo == RepositoryFactory.GetLocalDBInstance().RepositoryId && this.Published)
                {
                    this.EnsureAllProps();
                    this.UpdateNewVersion();
                }
                else if (this._remoteRepo != RepositoryFactory.GetLocalDBInstance().RepositoryId && this._objectState == RowState.Update)  //Dont save updates of remote objects and create new versions locally
                {
                    // A remote object that already exists (Update state) is likewise saved as a
                    // new local version rather than updated in the remote's row.
                    this.UpdateNewVersion();
                }
           }

            // Save the in-place altered object
            this.SaveHelper();
        }

        //Saves remotly retrieved objects to the local repo given...even if not different..must be a new object (to have already been inserted as New)
        public void SaveRemoteObject()
        {
            // Only remote objects still in the New state are saved here; local objects and remote
            // objects already committed are silently ignored.
            if (this._remoteRepo != RepositoryFactory.GetInstance().RepositoryId && this._objectState == RowState.New)  //Dont save updates of remote objects and create new versions locally
            {
                this.SaveHelper();

            }
        }

        // Publish this object
        public void Publish()
        {
            //If the object is not local, then we need to SaveAs when publishing
            if(this._remoteRepo != RepositoryFactory.GetInstance().RepositoryId)
                UpdateNewVersion();
            else if(Published)  //Nothing to change if we already are published
                UpdateNewVersion();

            //Mark the object as published
            Published = true;
            // Published is set before SaveHelper so that Updating writes Published=True into the
            // InternalProps XML of the row being committed.
            this.SaveHelper();

        }

        // Delete the object
        public void Delete()
        {
            // This will delete the object in a way
            // that will be commitable - or in other
            // words the delete will be committed when
            // the Repository.Commit() method is called
            if (this._objectState == RowState.Update)
            {
                // An object that exists in the database is committed at once as a delete through
                // the repository instance.
                this._objectState = RowState.Delete;

                Repository repository = (Repository)RepositoryFactory.GetInstance();
                repository.Commit(this);
            }
            else if (this._objectState == RowState.New)
            {
                // An object that was never inserted is only marked Delete here; nothing is written
                // until SaveHelper or a Commit sees it.
                this._objectState = RowState.Delete;
            }
        }

        // Return an IFileCollection object
        public IFileCollection Files
        {
            get
            {
                this.EnsureInternalProps();

                if (this._files == null)
                {
                    // The Files collection is handed the internal props node and the source
                    // repository id so it can resolve file locations for remote objects.
                    this._files = new Files(
                            this, this._internalPropsNode, this._remoteRepo);  //Pass along which repo this object came from
                }
                return this._files;
            }
        }

        // Gets an Guid that indicates what repository "owns" this
        // object - should only be used if the FromRemoteRepository
        // flag is set.  This is used when a remote repository has
        // objects with different hidden GUID's than used on
        // this repository - the Original GUID will be the same
        // across repositories, but the Original GUID might point to
        // more than one object because in the case of conflicting
        // GUIDs in different repositories, this will represent diff
        // file locations
        public Guid OwnerRepository
        {
            get
            {
                EnsureInternalProps();

                // Guid.Empty means not yet resolved; the value is read once from InternalProps and
                // then cached.
                if(this._ownerRepo == Guid.Empty)
                {
                    if (this._internalPropsNode == null || this._internalPropsNode.IsEmpty)
                        this._ownerRepo = RepositoryFactory.GetInstance().RepositoryId;     //default to this repo
                    else
                    {
                        // The XPath is absolute, so it matches only when InternalProps has
                        // InternalProps as its root element.
                        XmlNodeList nodes = _internalPropsNode.SelectNodes("/InternalProps/OwnerRepository");
                        if (nodes == null || nodes.Count == 0)
                            this._ownerRepo = RepositoryFactory.GetInstance().RepositoryId;      //default to this repo
                        else
                            this._ownerRepo = new Guid(nodes[0].InnerXml);
                    }
                }
                return this._ownerRepo;
            }
        }

        public ISecurity Security
        {
            get
            {
                this.EnsureInternalProps();

                if (this._security == null)
                    this._security = new Security(this, this._internalPropsNode);
                return this._security;
            }
        }

        public bool HasSignature
        {
            get { return false; }
        }

        public void CreateSignature()
        {
            // Only the object's owner may sign; the check compares the owner SID with the current
            // Windows user's owner SID.
            if (this._owner == WindowsIdentity.GetCurrent().Owner)
                this._createSignature = true;
            else
            {
                throw new RepositoryException("Repository.Error.OwnerMustSign",
                    new object[] { WindowsIdentity.GetCurrent().Owner.ToString() });
            }
        }

        public SignatureStatus VerifySignature()
        {
            // The signed state lives only in this in-memory flag, so it is lost on reload or
            // serialization.
            if (this._createSignature)
                return SignatureStatus.Verified;

            return SignatureStatus.NoSignature;

        }

        private void SaveHelper()
        {
            if (this._objectState == RowState.New)
            {
                Repository localRepo = RepositoryFactory.GetLocalDBInstance();

                try
                {
                    // The state moves to Update only after the commit succeeds, so a failed insert
                    // leaves the object New and it can be retried.
                    localRepo.Commit(this);
                    this._objectState = RowState.Update;
                }
                catch (DuplicateObjectException)
                {
                    if (this.FromRemoteRepository)
                    {
                        //This should be reachable when resolving conflicts from remote repositories
                        //where the GUIDs colide
                        this._objectState = RowState.Update;
                        // For remote objects a Guid collision is resolved by retrying the commit
                        // as an update of the existing local row.
                        localRepo.Commit(this);
                    }
                    else
                    {
                        if (LOGGER.IsErrorEnabled)
                            LOGGER.Error("SaveHelper: A duplicate object is being inserted");
                        // Rethrowing with a bare throw keeps the original stack trace of the
                        // duplicate error.
                        throw;
                    }
                }
            }
            else if (this._objectState == RepositoryObject.RowState.Delete)
            {
                Repository localRepo = RepositoryFactory.GetLocalDBInstance();

                //A deleted object is committed in the Delete state so that its row
                //and files are removed for its current Guid
                localRepo.Commit(this);
            }
            else if (this._objectState == RowState.Update)
            {
                Repository localRepo = RepositoryFactory.GetLocalDBInstance();
                localRepo.Commit(this);
            }
        }

        // Called to update the new version of the object
        private void UpdateNewVersion()
        {
            //Before updating the object, remember some info relevant to the current version
            Guid currentGuid = this._Guid;

            // These values are captured before InitializeForNewObject overwrites them with a fresh
            // Guid, owner, repository and published state.
            Guid currentOriginalGuid = this._originalGuid;

            // Set Owner 
            SecurityIdentifier originalOwner = this._owner;

            // Remember what repository the file is originally from
            Guid currentRemote = this._ownerRepo;

            // we'll need this value when we commit the old version
            bool oldPublishedState = this.Published;

            // We'll need this below for updating the new version of the object
            // Are we in our library?
            bool oldInMyLibrary = this._inMyLibrary;

            // This assigns a new Guid, sets the state to New and clears Published, so the next
            // save inserts a separate row instead of changing the old one.
            this.InitializeForNewObject();

            // Now restore the needed information
            this._owner = originalOwner;
            // The Original Guid is kept, so every version of an item shares one Original value
            // while each gets its own Guid.
            this._originalGuid = currentOriginalGuid;
            // The previous Guid is kept so commit code can still reach the old version's row and
            // files.
            this._guidBeforeVersionChange = currentGuid;
            this._ownerRepo = currentRemote;
            // The old version's published flag is kept for the commit of that old row, since
            // Published itself was reset to False.
            this._publishedBeforeVersionChange = oldPublishedState;

            // Now set the new InMyLibrary if necessary
            this._inMyLibrary = oldInMyLibrary;
        }

        #endregion

        #region Internal members

        internal string DigitalSignature
        {
            get
            {
                this.EnsureInternalProps();

                if (this._digitalSignature == null)
                {
                    if (this._internalPropsNode == null || this._internalPropsNode.IsEmpty)
                        this._digitalSignature = "";
                    else
                    {
                        XmlNodeList nodes = this._internalPropsNode.SelectNodes("/InternalProps/DS");
                        if (nodes == null || nodes.Count == 0)
                            this._digitalSignature = "";
                        else
                            this._digitalSignature = nodes[0].InnerXml;
                    }
                }
                return this._digitalSignature;
            }
        }

        internal Guid GuidBeforeVersionChange
        {
            get
            {
                return this._guidBeforeVersionChange;
            }
        }

        internal bool PublishedBeforeVersionChange
        {
            get
            {
                return this._publishedBeforeVersionChange;
            }
        }

        internal bool Published
        {
            get
            {
                EnsureInternalProps();
                // None means the value has not been read from InternalProps yet; after the first
                // read it is True or False and is cached.
                if(this._published == PublishState.None)
                {
                    if (this._internalPropsNode == null || this._internalPropsNode.IsEmpty)
                        this._published = PublishState.False;
                    else
                    {
                        XmlNodeList nodes = this._internalPropsNode.SelectNodes("/InternalProps/Published");
                        if (nodes == null || nodes.Count == 0)
                            this._published = PublishState.False;
                        else
                        {
                            bool val;
                            // Any text that Boolean.TryParse rejects, or that parses to false, is
                            // stored as False.
                            bool converted = Boolean.TryParse(nodes[0].InnerXml, out val);
                            if (!converted)
                                this._published = PublishState.False;    //if we couldnt convert it, assume false
                            else if (!val)
                                this._published = PublishState.False;
                            else
                                this._published = PublishState.True;    //Bother use if/else so any mis-matched value is considered false
                        }
                    }
                }

                if (this._published == PublishState.False)
                    return false;

                // A PublishState of None counts as published here; only an explicit False returns
                // false, so an unloaded state reads as true.
                return true;        //True if its None or True
            }
            private set
            {
                // Setting Published marks the object version-dirty, which makes Save create a new
                // version for a published local object.
                if (value == true)
                    this._published = PublishState.True;
                else
                    this._published = PublishState.False;

                this._isDirty = true;
            }
        }

        // Initialize this object when creating it for a
        // database query - note that the SqlDataReader must be in
        // the correct position
        internal void InitializeForDB(SqlDataReader reader)
        {
            // Rows read from the database already exist, so later saves must UPDATE rather than
            // INSERT.
            this._objectState = RowState.Update;

            // Pull the data from the reader
            Object[] columnValues = new Object[reader.FieldCount];
            // All column values are read at once; the switch below matches by column name, so the
            // column order of the query does not matter.
            reader.GetValues(columnValues);

            // Go through each item and insert it into the
            // appropriate property field
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // Column names are matched case-insensitively, and unknown columns are ignored.
                switch (reader.GetName(i).ToUpper())
                {
                    case "GUID":
                        this._Guid = (Guid)columnValues[i];
                        // A freshly loaded row has not changed version yet, so both Guids start
                        // out equal.
                        this._guidBeforeVersionChange = this._Guid;
                       break;
                    case "NAME":
                        this._name = columnValues[i] as string;
                        break;
                    case "DESCRIPTION":
                        this._description = columnValues[i] as string;
                        break;
                    case "TYPE":
                        this._type = columnValues[i] as string;
                        break;
                    case "XMLDATA":
                        this._XmlData = columnValues[i] as string;
                        break;
                    case "METADATA":
                        this._metadata = columnValues[i] as string;
                        break;
                    case "INTERNALPROPS":
                        this._internalProps = columnValues[i] as string;
                        break;
                    case "TIMESTAMP":
                        this._timestamp = (DateTime)columnValues[i];
                        break;
                    case "ORIGINAL":
                        this._originalGuid = (Guid)columnValues[i];
                        break;
                    case "INMYLIBRARY":
                        this._inMyLibrary = (bool)columnValues[i];
                        break;
                    case "OWNER":
                        // A null Owner column yields a null string here, which the
                        // SecurityIdentifier constructor rejects.
                        this._owner = new SecurityIdentifier(columnValues[i] as string);
                        break;
                }
            }

            // See if we got all the internal properties
            if (reader.FieldCount == RepositoryFactory.GetLocalDBInstance().TableColumnCount)
                this._hasAllProps = true;
            else
                this._hasAllProps = false;
        }

        // Initialize this object for the creation of a new object
        internal void InitializeForNewObject()
        {
            // Create a new GUID, set the old original to this new guid
            this._Guid = Guid.NewGuid();
            this._guidBeforeVersionChange = this._Guid;
            // A brand-new object is its own original, so Original equals Guid until it is
            // versioned.
            this._originalGuid = this._Guid;

            // Indicate that this object must be inserted
            this._objectState = RowState.New;

            // Set this to our local repositorie's id
            this._ownerRepo = RepositoryFactory.GetLocalDBInstance().RepositoryId;

            // Indicate we are not published
            this._published = PublishState.False;
            this._publishedBeforeVersionChange = false;

            // Indicate we're dirty so that commits will pick up properties
            this._isDirty = true;

            // By default - set the owner to the current Windows user
            this._owner = WindowsIdentity.GetCurrent().Owner;

            // Indicate by default we are not in our library
            this._inMyLibrary = false;

            // Initialize any properties that are not set yet to empty
            // strings so that they will be written to the database
            if (this._name == null)
                this._name = "";
            // Empty strings instead of nulls make sure the INSERT binds a value to every
            // parameter.
            if (this._description == null)
                this._description = "";
            if (this._type == null)
                this._type = "";
            if (this._XmlData == null)
                this._XmlData = "";
            if (this._metadata == null)
                this._metadata = "";
            if (this._internalProps == null)
                this._internalProps = "";

            // Mark this object as having all properties
            this._hasAllProps = true;

        }

        // Initializes this object for the creation
        // of a new object given an initialized object
        // By default - this operation only copies
        // the metadata - use the Files member to
        // copy other objects
        internal void InitializeFromRepositoryObject(RepositoryObject obj)
        {
            // The copy gets a fresh Guid and New state, but the Original taken from the source
            // ties it to the same item lineage.
            this.InitializeForNewObject();

            // Reading obj.Original can cause obj to load its remaining properties from the
            // database.
            this._originalGuid = obj.Original;
            this._name = obj.Name;
            this._description = obj.Description;
            this._type = obj.Type;
            this._XmlData = obj.XmlData;
            this._metadata = obj.Metadata;
            this._internalProps = obj.InternalProps;
        }

        // This function is used to Initialize this object from an XML
        // stream - used for importing objects
        internal void InitializeFromXml(XmlNode xmlNode)
        {
            // Guid is required in the imported XML; without it SelectSingleNode returns null and
            // the read throws.
            this.Guid = new Guid(xmlNode.SelectSingleNode("Guid").InnerXml);
            this._guidBeforeVersionChange = this.Guid;

            XmlNode node = xmlNode.SelectSingleNode("Name");
            if (node != null)
                this.Name = node.InnerXml;

            node = xmlNode.SelectSingleNode("Description");
            if (node != null)
                this.Description = node.InnerXml;

            node = xmlNode.SelectSingleNode("Type");
            if (node != null)
                this.Type = node.InnerXml;

            node = xmlNode.SelectSingleNode("XmlData");
            if (node != null)
                this.XmlData = node.InnerXml;

            node = xmlNode.SelectSingleNode("InternalProps");
            if (node != null)
                this.InternalProps = node.InnerXml;

            node = xmlNode.SelectSingleNode("Metadata");
            if (node != null)
                this.Metadata = node.InnerXml;

            node = xmlNode.SelectSingleNode("Original");
            if (node != null)
                this.Original = new Guid(node.InnerXml);

            node = xmlNode.SelectSingleNode("Timestamp");
            if (node != null)
                this.Timestamp = DateTime.FromBinary(Int64.Parse(node.InnerXml));

            node = xmlNode.SelectSingleNode("Owner");
            if (node != null)
                this.Owner = new SecurityIdentifier(node.InnerXml);

            // Indicate we are not in our library
            this.InMyLibrary = false;

            // Indicate that we are a new object
            this._objectState = RowState.New;

            // Indicate whether we have all properties
            if (xmlNode.ChildNodes.Count == RepositoryFactory.GetInstanceInternal().TableColumnCount)
                this._hasAllProps = true;
            else
                this._hasAllProps = false;
        }

        internal void InitializeFromRepoObjects(RepositoryObjects objs)
        {
            this._parentObjs = objs;
            // The source repository id decides whether this object counts as remote and whether
            // saving it creates a new local version.
            this._remoteRepo = objs.RepositoryId;
        }

        internal bool IsDirty
        {
            get { return this._isDirty; }
            set { this._isDirty = value; }
        }

        internal RepositoryObjects Parent
        {
            get { return this._parentObjs; }
        }

        internal void DeleteWithoutCommit()
        {
            this._objectState = RowState.Delete;
        }

        #region PRIVATE MEMBERS

        // This enum is used for _published member to say "Like a boolean, except if none then we never loaded from the
        //  database and need to hit the database since the InternalProps member variable wasnt loaded using all the other props.
        internal enum PublishState
        {
            /// <summary>
            /// None must stay 0 so that a default-initialized field means not loaded.
            /// </summary>
            None = 0,
            True = 1,
            False = 2
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(RepositoryObject));

        internal string InternalProps
        {
            get
            {
                return this._internalProps;
            }
            set
            {
                this._internalProps = value;
            }
        }

        internal enum RowState
        {
            Delete,
            New,
            Update
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected RepositoryObject(SerializationInfo info, StreamingContext context)
        {
            foreach (SerializationEntry entry in info)
            {
                switch (entry.Name)
                {
                    case "_Guid":
                        // This uses the property setters, so deserialized objects first become
                        // dirty; the flags are reset after the loop.
                        this.Guid = new Guid(info.GetString("_Guid"));
                        this._guidBeforeVersionChange = this.Guid;
                        break;
                    case "_name":
                        if (info.GetString("_name") != null)
                            this.Name = info.GetString("_name");
                        break;
                    case "_description":
                        if (info.GetString("_description") != null)
                            this.Description = info.GetString("_description");
                        break;
                    case "_type":
                        if (info.GetString("_type") != null)
                            this.Type = info.GetString("_type");
                        break;
                    case "_XmlData":
                        if (info.GetString("_XmlData") != null)
                            this.XmlData = info.GetString("_XmlData");
                        break;
                    case "_metadata":
                        if (info.GetString("_metadata") != null)
                            this.Metadata = info.GetString("_metadata");
                        break;
                    case "_internalProps":
                        if (info.GetString("_internalProps") != null)
                            this.InternalProps = info.GetString("_internalProps");
                        break;
                    case "_originalGuid":
                        if (info.GetString("_originalGuid") != null)
                            this.Original = new Guid(info.GetString("_originalGuid"));
                        break;
                    case "_timestamp":
                        DateTime datetime = info.GetDateTime("_timestamp");
                        this.Timestamp = info.GetDateTime("_timestamp");
                        break;
                    case "_owner":
                        if (info.GetString("_owner") != null)
                            this.Owner = new SecurityIdentifier(info.GetString("_owner"));
                        break;
                }
            }

            //After deserializing adjsut the member variables to match what
            //is expected when an object is marked as clean from the CLR (which
            //deserialization calls)
            this._ownerRepo = Guid.Empty;
            this._inMyLibrary = false;
            this._objectState = RowState.New;
            this._published = PublishState.None;
            this._isDirtyNonVersionChange = false;
            this._isDirty = false;

            // See if we got all the internal properties
            if (info.MemberCount == RepositoryFactory.GetInstanceInternal().TableColumnCount)
                this._hasAllProps = true;
            else
                this._hasAllProps = false;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //Note when adding or modeifying these, look for those members to be
            //initialized in the de-serialization constructor above!

            info.AddValue("_Guid", this.Guid.ToString());
            info.AddValue("_name", this.Name);
            info.AddValue("_description", this.Description);
            info.AddValue("_type", this.Type);
            info.AddValue("_XmlData", this.XmlData);
            info.AddValue("_metadata", this.Metadata);
            info.AddValue("_internalProps", this.InternalProps);
            info.AddValue("_originalGuid", this.Original.ToString());
            info.AddValue("_timestamp", this.Timestamp);
            // Owner must be non-null here, or ToString throws during serialization.
            info.AddValue("_owner", this.Owner.ToString());

            WriteObjectData(info, context);
        }

        /// <summary>
        /// Derived classes add extra entries here after the base values have been written.
        /// </summary>
        protected virtual void WriteObjectData(SerializationInfo info, StreamingContext context)
        { }
        

        // constructor - internal so that objects can only be
        // created by the Repository factory class
        internal RepositoryObject(RepositoryObjects objs)
        {
            // When constructing - we start in the update state until
            // we are told otherwise
            this._objectState = RowState.Update;

            // Initialize these
            this._Guid = Guid.NewGuid();
            this._guidBeforeVersionChange = this._Guid;
            this._name = null;
            this._description = null;
            this._type = null;
            this._XmlData = null;
            this._metadata = null;
            this._owner = System.Security.Principal.WindowsIdentity.GetCurrent().Owner;
            this._inMyLibrary = false;
            this._internalProps = null;
            this._originalGuid = Guid.Empty;
            this._parentObjs = objs;
            // This MinValue marks a timestamp that was never set, and BuildUpdateCommand skips the
            // Timestamp column when it sees it.
            this._timestamp = DateTime.MinValue.ToUniversalTime();
            this._ownerRepo = Guid.Empty;
            this._remoteRepo = objs.RepositoryId;
            this._isDirty = false;
            // None defers reading the published flag until InternalProps is first needed.
            this._published = PublishState.None;
            this._publishedBeforeVersionChange = false;
            this._hasAllProps = false;
            this._isDirtyNonVersionChange = false;
        }

        // This method is called during a Commit when the DB is being
        // built to prepare this object - it will be called before the
        // updating methods are called
        internal void Updating(SqlCommand command)
        {
            //This is the first method during every save operation (done when saving down to
            //the underlying database (i.e. instead of actually saving to the file system)

            if ((this._isDirty || this._isDirtyNonVersionChange)
               && (this._isDirty || !this._isDirtyNonVersionChange)
               && (this._isDirty || (this._remoteRepo == RepositoryFactory.GetLocalDBInstance().RepositoryId)))
            {
                this.Timestamp = DateTime.Now.ToUniversalTime();
            }

            #region CREATE INTERNAL PROPS XML FROM MEMBERS

            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
            xmlWriter.WriteStartElement("InternalProps");

            //Written each time, but the sub-objects require initilization to make writing here easier

            //By setting up these variabels from the InternalProps on each save, the file
            //system is kept in sync, even if for some reason someone writes to the InternalProps
            //directly. The problem is, they then need to write to the filesystem themselves.
            IFileCollection files = this.Files;
            this._files.WriteXml(xmlWriter);
            var tempSec = this.Security;
            this._security.WriteXml(xmlWriter);
            xmlWriter.WriteElementString("OwnerRepository", this.OwnerRepository.ToString());
            // Reading Published can load InternalProps; it is read before InternalProps is
            // overwritten on the next line.
            xmlWriter.WriteElementString("Published", this.Published.ToString());
            xmlWriter.WriteEndElement();

            // InternalProps is rebuilt from the members on every save, so a direct change to the
            // stored XML for files, security, owner repository or published state gets
            // overwritten.
            this.InternalProps = stringWriter.ToString();

            #endregion
            
            // The command is built after InternalProps and Timestamp are updated, so it binds the
            // fresh values.
            this.PrepareCommand(command);
        }

        private StringBuilder MakeDataToSign()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Guid.ToString());
            sb.Append(this.Name); sb.Append(this.Description); sb.Append(this.Type);
            sb.Append(this.XmlData); sb.Append(this.Metadata);
            sb.Append(this.Timestamp.ToString());
            sb.Append(this.Original.ToString());
            sb.Append(this.Owner.ToString());
            return sb;
        }

        // This method is called during insert operations to do any
        // updates by the object that need to happen - examples would be inserting files
        internal void BeforeUpdate()
        {
            var tempFiles = this.Files;
            // The files step runs on the current row state, so the state must be final before
            // BeforeUpdate is called.
            this._files.BeforeUpdate(this._objectState);
        }

        // This method is called to undo all updates that may have
        // been done by the BeforeUpdate method
        internal void UndoBeforeUpdate()
        {
            var tempFiles = this.Files;
            this._files.UndoBeforeUpdate(this._objectState);
        }

        // This method is called to indicate that the updates are complete -
        // note that when this is called - the sql command object will have
        // been filled - so this method can pull any information it needs out
        // of that object
        internal void Updated(SqlCommand command)
        {
            // Call the files method - so that they can pull out the needed data
            var tempFiles = this.Files;
            this._files.Updated(this._objectState);
            this._isDirty = false;
            this._isDirtyNonVersionChange = false;
            // After a commit the object lives in the local database, so it no longer counts as
            // remote.
            this._remoteRepo = RepositoryFactory.GetLocalDBInstance().RepositoryId;
            this.FinishCommand(command);
        }

        private void EnsureAllProps()
        {
            // If we don't have all properties - query the database for them
            if (!this._hasAllProps)
            {
                Repository repository = (Repository)RepositoryFactory.GetInstance();
                // BuildSelect asks only for the columns still unset; the [0] index throws if no
                // row matches the Guid.
                RepositoryObject obj = (RepositoryObject)repository.QueryToDB(QueryType.Local,
                    this.BuildSelect())[0];

                // Now update our internal properties
                if (this._name == null)
                    this._name = obj.Name;
                if (this._description == null)
                    this._description = obj.Description;
                if (this._type == null)
                    this._type = obj.Type;
                if (this._XmlData == null)
                    this._XmlData = obj.XmlData;
                if (this._metadata == null)
                    this._metadata = obj.Metadata;
                if (this._internalProps == null)
                    this._internalProps = obj.InternalProps;
                // Guid.Empty stands for an unloaded Original, so an object whose real Original is
                // empty is queried again.
                if (this._originalGuid == Guid.Empty)
                    this._originalGuid = obj.Original;

                // Indicate that we now have all props
                this._hasAllProps = true;
            }
        }

        private void EnsureInternalProps()
        {
            // If we don't have our internal props - load them
            if (this.InternalProps == null)
            {
                Repository repository = (Repository)RepositoryFactory.GetInstance();
                // Only Guid and InternalProps are selected; the loaded temporary object is used
                // just to read that column.
                SqlCommand command = new SqlCommand("SELECT Guid, InternalProps from Objects WHERE [Guid] = @Guid");
                command.Parameters.Add(new SqlParameter("@Guid", this.Guid));
                RepositoryObject obj = (RepositoryObject)repository.QueryToDB(
                    QueryType.Local,
                    command)[0];

                // Don't need to ensure all props is right because this means we
                // already had all of the props - so it would have been set
                this.InternalProps = obj.InternalProps;
            }

            // Now make sure we have an actual xmldoc loaded for our internal props
            if (this._internalPropsNode == null && this.InternalProps.Length > 0)
            {
                XmlDocument doc = new XmlDocument();
                if (this.InternalProps.Length > 0)
                    doc.LoadXml(this.InternalProps);

                this._internalPropsNode = doc.DocumentElement;
            }
        }

        // Provided as a convenience mechanism so objects can more easily create
        // properties - dons't do much checking
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("RepositoryObject");
            writer.WriteElementString("Guid", this.Guid.ToString());

            if (this.Name != null)
                writer.WriteElementString("Name", this.Name);
            if (this.Description != null)
                writer.WriteElementString("Description", this.Description);
            if (this.Type != null)
                writer.WriteElementString("Type", this.Type);
            if (this.XmlData != null)
            {
                writer.WriteStartElement("XmlData");
                // WriteRaw inserts the text unescaped, so XmlData, InternalProps and Metadata must
                // already be well-formed XML fragments.
                writer.WriteRaw(this.XmlData);
                writer.WriteEndElement();
            }
            if (this.InternalProps != null)
            {
                writer.WriteStartElement("InternalProps");
                writer.WriteRaw(this.InternalProps);
                writer.WriteEndElement();
            }
            if (this.Metadata != null)
            {
                writer.WriteStartElement("Metadata");
                writer.WriteRaw(this.Metadata);
                writer.WriteEndElement();
            }
            if (this.Original != Guid.Empty)
            {
                writer.WriteStartElement("Original");
                writer.WriteRaw(this.Original.ToString());
                writer.WriteEndElement();
            }
            if (this.Timestamp != DateTime.MinValue)
            {
                writer.WriteStartElement("Timestamp");
                Int64 ticks = this.Timestamp.ToBinary();
                writer.WriteRaw(ticks.ToString());
                writer.WriteEndElement();
            }
            if (this.Owner != null)
            {
                writer.WriteStartElement("Owner");
                writer.WriteRaw(this.Owner.ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        private void PrepareCommand(SqlCommand command)
        {
            if (this._objectState == RowState.New)
                this.BuildInsertCommand(command);
            else if (this._objectState == RowState.Update)
                this.BuildUpdateCommand(command);
            else if (this._objectState == RowState.Delete)
                this.BuildDeleteCommand(command);
        }

        /// <summary>
        /// Create and return a command selecting the columns not loaded yet where Guid = @Guid
        /// </summary>
        private SqlCommand BuildSelect()
        {
            // Build the sql statement
            string sqlStmt = "select ";
            bool AddComma = false;

            AddComma = BuildSelectHelper("Name", this._name, AddComma, ref sqlStmt);
            AddComma = BuildSelectHelper("Description", this._description, AddComma, ref sqlStmt);
            AddComma = BuildSelectHelper("Type", this._type, AddComma, ref sqlStmt);
            AddComma = BuildSelectHelper("XmlData", this._XmlData, AddComma, ref sqlStmt);
            AddComma = BuildSelectHelper("Metadata", this._metadata, AddComma, ref sqlStmt);
            AddComma = BuildSelectHelper("InternalProps", this._internalProps, AddComma, ref sqlStmt);
            // The Guid overload picks Original only when it is Guid.Empty. Value types like
            // DateTime and bool box to non-null objects, so TimeStamp, InMyLibrary and a set Owner
            // are never selected.
            AddComma = BuildSelectHelper("Original", this._originalGuid, AddComma, ref sqlStmt);
            AddComma = BuildSelectHelper("TimeStamp", this._timestamp, AddComma, ref sqlStmt);
            AddComma = BuildSelectHelper("InMyLibrary", this._inMyLibrary, AddComma, ref sqlStmt);
            AddComma = BuildSelectHelper("Owner", this._owner, AddComma, ref sqlStmt);
            // With every column loaded the list would be empty; the Guid keeps the statement valid.
            if (!AddComma)
                sqlStmt += "[Guid]";

            sqlStmt = sqlStmt + " FROM [dbo].[Objects] WHERE [Guid] = @Guid";

            SqlCommand command = new SqlCommand(sqlStmt);
            command.Parameters.Add(new SqlParameter("@Guid", this._Guid));
            return command;
        }

        private bool BuildSelectHelper(string columnName, object value, bool addComma, ref string sqlStmt)
        {
            // Null means the column has not been loaded, so it is added to the select list.
            if (value == null)
            {
                if (addComma)
                    sqlStmt += ",";
                sqlStmt += "[" + columnName + "]";
                return true;
            }
            return addComma;
        }

        private bool BuildSelectHelper(string columnName, Guid value, bool addComma, ref string sqlStmt)
        {
            if (value == Guid.Empty)
            {
                if (addComma)
                    sqlStmt += ",";
                sqlStmt += "[" + columnName + "]";
                return true;
            }
            return addComma;
        }

        private void BuildDeleteCommand(SqlCommand command)
        {
            command.Parameters.Clear();

            string commandText = "DELETE FROM [dbo].[Objects] WHERE [Guid] = @Guid";

            command.Parameters.Add(new SqlParameter("@Guid", this.Guid));
            command.CommandText = commandText;
        }

        private void BuildUpdateCommand(SqlCommand command)
        {
            command.Parameters.Clear();

            string commandText = "UPDATE [dbo].[Objects] SET ";
            bool AddComma = false;

            AddComma = BuildUpdateCommandHelper("Name", this.Name, command, AddComma, ref commandText);
            AddComma = BuildUpdateCommandHelper("Description", this.Description, command, AddComma, ref commandText);
            AddComma = BuildUpdateCommandHelper("Type", this.Type, command, AddComma, ref commandText);
            AddComma = BuildUpdateCommandHelper("XmlData", this.XmlData, command, AddComma, ref commandText);
            AddComma = BuildUpdateCommandHelper("Metadata", this.Metadata, command, AddComma, ref commandText);
            AddComma = BuildUpdateCommandHelper("InternalProps", this.InternalProps, command, AddComma, ref commandText);
            // The Timestamp column is left out of the UPDATE while the timestamp still holds the
            // constructor's MinValue marker.
            if (this.Timestamp != DateTime.MinValue.ToUniversalTime())
                AddComma = BuildUpdateCommandHelper("Timestamp", this.Timestamp, command, AddComma, ref commandText);
            AddComma = BuildUpdateCommandHelper("Original", this.Original, command, AddComma, ref commandText);
            AddComma = BuildUpdateCommandHelper("Owner", this.Owner.ToString(), command, AddComma, ref commandText);
            AddComma = BuildUpdateCommandHelper("InMyLibrary", this.InMyLibrary, command, AddComma, ref commandText);

            commandText += " WHERE [Guid] = @Guid";

            command.CommandText = commandText;

            command.Parameters.Add(new SqlParameter("@Guid", this.Guid));
        }

        private bool BuildUpdateCommandHelper(string columnName, object value, SqlCommand command, bool addComma, ref string sql)
        {
            // Null values are left out of the SET list, so an unloaded column keeps its stored
            // value instead of being cleared.
            if (value != null)
            {
                if (addComma)
                    sql += ",";
                sql += "[" + columnName + "] = @" + columnName;
                command.Parameters.Add(new SqlParameter("@" + columnName, value));
                return true;
            }
            return addComma;
        }

        /// <summary>
        /// Every column is bound; after InitializeForNewObject the strings are non-null, since a
        /// null value given to SqlParameter is not sent as DBNull.
        /// </summary>
        private void BuildInsertCommand(SqlCommand command)
        {
            command.Parameters.Clear();

            //Note that if this changes we must also change LocalDBRepo.cs top level insert stored proc
            string commandText = "INSERT INTO [dbo].[Objects] " +
                "([Guid], [Name], [Description], [Type], [XmlData], [Metadata], [InternalProps], [Timestamp], [Original], [Owner], [InMyLibrary] ) " +
                "VALUES(@Guid, @Name, @Description, @Type, @XmlData, @Metadata, @InternalProps, @Timestamp, @Original, @Owner, @InMyLibrary)";

            command.Parameters.Add(new SqlParameter("@Guid", this.Guid));
            command.Parameters.Add(new SqlParameter("@Name", this.Name));
            command.Parameters.Add(new SqlParameter("@Description", this.Description));
            command.Parameters.Add(new SqlParameter("@Type", this.Type));
            command.Parameters.Add(new SqlParameter("@XmlData", this.XmlData));
            command.Parameters.Add(new SqlParameter("@Metadata", this.Metadata));
            command.Parameters.Add(new SqlParameter("@InternalProps", this.InternalProps));
            command.Parameters.Add(new SqlParameter("@Timestamp", this.Timestamp));
            command.Parameters.Add(new SqlParameter("@Original", this.Original));
            command.Parameters.Add(new SqlParameter("@Owner", this.Owner.ToString()));
            command.Parameters.Add(new SqlParameter("@InMyLibrary", this.InMyLibrary));

            command.CommandText = commandText;
        }

        private void FinishCommand(SqlCommand command)
        {
            // Put any code here that runs after the command is executed
        }

        // Get's the file path for the current object
        internal string GetFilePath()
        {
            // RepositoryFileLocation must end with a path separator, because the Guid is appended
            // directly to it.
            return Repository.RepositoryFileLocation + this.Guid.ToString() + "\\";
        }

        // Get's the file path for the object that has been deleted
        internal string GetDeletedFilePath()
        {
            return Repository.RepositoryFileLocation + "ToBeDeleted\\" + this.Guid.ToString() + "\\";
        }

        // Get's the file path for where the new, unsaved files are located
        internal string GetSavedFilePath()
        {
            return Repository.RepositoryFileLocation + "ToBeSaved\\" + this.Guid.ToString() + "\\";
        }

        RepositoryObjects _parentObjs;
        string _name, _description, _type, _XmlData, _internalProps, _metadata;
        Guid _Guid;
        Guid _ownerRepo;        //not serialized
        Guid _remoteRepo;        //not serialized
        Guid _guidBeforeVersionChange;    //not serailzied
        Guid _originalGuid;
        DateTime _timestamp;
        Files _files;
        Security _security;
        XmlElement _internalPropsNode;
        RowState _objectState;
        bool _isDirty;
        bool _isDirtyNonVersionChange;
        bool _hasAllProps;
        bool _inMyLibrary;
        SecurityIdentifier _owner;
        PublishState _published;
        bool _publishedBeforeVersionChange;
        #endregion PRIVATE MEMBERS

        //The digital signature is not within the list of properties that are saved down to
        //the local repository - it is read from the internal properties
        private string _digitalSignature;   //==null says has not been loaded and needs updating from _internalPropsNode
        private bool _createSignature;          //when marked, the object is considered signed
        #endregion
    }
}
