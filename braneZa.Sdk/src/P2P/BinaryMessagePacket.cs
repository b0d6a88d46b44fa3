/*
 * Carries one chunk of a binary transfer between peers. One packet object is reused for a whole
 * transfer: MoveToNextPacket swaps in the next chunk and advances the sequence number and stream
 * offset. The request id, transfer id and content type are fixed at construction. The DataMember
 * names, not the field names, set what goes on the wire.
 */
using System;
using System.Runtime.Serialization;

using TorriRa.BusinessLayer;

namespace TorriRa.P2P
{


    /// <summary>
    /// This class is used to send content between two Peers.
    /// </summary>
    [DataContract(Namespace = "http://TorriRa.P2P")]
    public class BinaryMessagePacket : PeerMessage
    {
        [DataMember(Name="Contents")]
        private byte[] _Contents;
        [DataMember(Name = "RequestId")]
        private readonly Guid _RequestId;
        [DataMember(Name = "TransferId")]
        private readonly Guid _TransferId;
        /// <summary>
        /// Zero until the first chunk is loaded, then 1 for the first chunk, 2 for the second, and
        /// so on.
        /// </summary>
        [DataMember(Name = "PacketSequence")]
        private int _PacketSequence;
        /// <summary>
        /// Byte position of the current chunk within the whole content being sent.
        /// </summary>
        [DataMember(Name = "PacketStreamOffset")]
        private int _PacketStreamOffset;
        [DataMember(Name = "ContentType")]
        private readonly ContentType _ContentType;
        [DataMember(Name = "LastPacket")]
        private bool _IsLastPacket;


        /// <summary>
        /// Deserialize from service channel
        /// </summary>
        protected BinaryMessagePacket() : base() { }
        /// <summary>
        /// Starts with no contents at sequence 0. The first MoveToNextPacket therefore yields
        /// sequence 1 at offset 0.
        /// </summary>
        internal BinaryMessagePacket(Peer sender, Guid requestId, Guid transferId, ContentType contentType)
            : base(sender)
        {
            _RequestId = requestId;
            _TransferId = transferId;
            _ContentType = contentType;
            _IsLastPacket = false;
            _PacketStreamOffset = 0;
            _PacketSequence = 0;
        }   
        /// <summary>
        /// Gets the contents of this packet
        /// </summary>
        public byte[] Contents
        {
            get
            {
                return _Contents;
            }
            protected set
            {
                _Contents = value;
            }

        }
        /// <summary>
        /// Gets the sequence of this packet relative to the transfer
        /// </summary>
        internal int PacketSequence
        {
            get
            {
                return _PacketSequence;
            }
            set
            {
                _PacketSequence = value;
            }
        }
        /// <summary>
        /// Gets the offset of this packet relative to the contents that
        /// are being sent
        /// </summary>
        internal int PacketStreamOffset
        {
            get
            {
                return _PacketStreamOffset;
            }
            set
            {
                _PacketStreamOffset = value;
            }
        }

        internal Guid TransferId
        {
            get
            {
                return _TransferId;
            }
        }
        internal Guid RequestId
        {
            get
            {
                return _RequestId;
            }
        }
        internal ContentType PacketContentType
        {
            get
            {
                return _ContentType;
            }
        }
        internal bool IsLastPacket
        {
            get
            {
                return _IsLastPacket;
            }
            set
            {
                _IsLastPacket = value;
            }
        }

        /// <summary>
        /// At sequence 0 no chunk has been loaded yet, so the offset stays 0. Each later call adds
        /// the length of the chunk being replaced. Example: chunks of 100 bytes and then 60 bytes.
        /// The first call gives sequence 1 at offset 0, and the second gives sequence 2 at offset
        /// 100. Once a chunk has been marked last, any further call throws
        /// InvalidOperationException.
        /// </summary>
        internal void MoveToNextPacket(byte[] contents, bool isLastPacket)
        {
            if (IsLastPacket)
            {
                throw new System.InvalidOperationException();
            }
            if (_PacketSequence != 0)
            {
                _PacketStreamOffset += _Contents.Length;
            }
            _Contents = contents;
            _PacketSequence++;
            _IsLastPacket = isLastPacket;
        }

    }

}
