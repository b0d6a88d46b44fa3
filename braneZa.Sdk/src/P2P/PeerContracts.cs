/*
 * Declares the WCF contracts, enums and delegates for peer-to-peer messaging. Group traffic goes
 * through the duplex multicast contract and direct traffic through the unicast one. The delegates
 * describe handlers for joins, leaves, contact updates, queries, text and transfers.
 */
using System;
using System.IO;
using System.ServiceModel;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Repository;

namespace TorriRa.P2P
{
    public enum CloseReason
    {
        CommunicationFault,
        LicenseRestriction,
        UserRequest,
        AddressChange
    }

    public enum ContentType
    {
        Error,
        Binary,
        RepoDBQuery,
        RepoFileQuery,
        RepoMetaQuery
    }

    /// <summary>
    /// The callback contract is the service contract itself, so a peer receives group messages
    /// through the same four operations it calls.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IPeerMulticast))]
    public interface IPeerMulticast
    {
        /// <summary>
        /// One-way operations return void, and the caller does not wait for the receiver to process
        /// the message.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Join(LogonInfo contactInfo);

        [OperationContract(IsOneWay = true)]
        void BroadcastQuery(QueryMessage query);

        [OperationContract(IsOneWay = true)]
        void Leave(PeerMessage msg);

        [OperationContract(IsOneWay = true)]
        void UpdateContactInfo(ContactInfo contactInfo);
    }

    [ServiceContract]
    public interface IPeerUnicast
    {
        [OperationContract(IsOneWay = true)]
        void SendText(TextMessage msg);

        /// <summary>
        /// Carries the same LogonInfo type as Join, but over the unicast contract.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReplyToJoin(LogonInfo contactInfo);

        [OperationContract(IsOneWay = true)]
        void SendBinaryPacket(BinaryMessagePacket obj);

        [OperationContract(IsOneWay = true)]
        void SendQuery(QueryMessage query);
    }

    public delegate void PeerJoinedHandler(LogonInfo contactInfo);

    public delegate void PeerLeavesHandler(Guid peerId);

    public delegate void PeerUpdateContactInfoHandler(ContactInfo contactInfo);

    public delegate void QueryCancelledHandler(Guid queryId);

    /// <summary>
    /// The ContentType argument carries the form in which the sender wants the results.
    /// </summary>
    public delegate void QueryReceivedHandler(Guid peerId, Guid queryId, QueryType queryType, ContentType queryDesiredType, string query, IParameters queryParams);

    public delegate void ReceiveTextFromPeerHandler(Guid peerId, string text);

    public delegate void TransferReceivedHandler(Guid senderId, Guid queryId, Guid transferId, ContentType contentType, Stream transferContents);
}
