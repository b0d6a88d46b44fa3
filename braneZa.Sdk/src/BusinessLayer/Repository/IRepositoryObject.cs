/*
 * Repository item contract: Guid identity, editable name, description, type, XML data and
 * metadata, and Copy with CopyOptions. Save, SaveRemoteObject, Publish and Delete sit beside
 * signature creation and verification, attached files, ownership, timestamp, security principals
 * and a state value.
 */
using System;
using System.Security;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IRepositoryObject
    {
        Guid Guid { get; }
        String Name { get; set; }
        String Description { get; set; }
        String Type { get; set; }
        string XmlData { get; set; }
        string Metadata { get; set; }
        bool FromRemoteRepository { get; }
        IRepositoryObject Copy(CopyOptions opts);
        void Save();
        void SaveRemoteObject();
        void Publish();
        void Delete();

        bool HasSignature { get; }
        void CreateSignature();
        SignatureStatus VerifySignature();


        IFileCollection Files { get; }

        Guid Original { get; }
        Guid OwnerRepository { get; }
        DateTime Timestamp { get; }
        System.Security.Principal.SecurityIdentifier Owner { get; }
        bool InMyLibrary { get; set; }
        ISecurity Security { get; }
        RepositoryObjectState State { get; }
    }
}
