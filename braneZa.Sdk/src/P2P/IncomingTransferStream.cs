using System.Collections.Generic;
using System.IO;

namespace TorriRa.P2P
{
    /// <summary>
    /// A transfer being received packet by packet. Each packet's contents are written at the
    /// packet's stream offset, so packets may arrive in any order; the transfer is complete once
    /// the last packet and every packet before it have arrived.
    /// </summary>
    internal sealed class IncomingTransferStream : MemoryStream
    {
        private readonly HashSet<int> _receivedSequences = new HashSet<int>();
        private int _lastSequence;

        internal IncomingTransferStream(BinaryMessagePacket firstPacket)
        {
            _lastSequence = 0;
        }

        internal void Write(BinaryMessagePacket packet, out bool completed)
        {
            lock (_receivedSequences)
            {
                if (_receivedSequences.Add(packet.PacketSequence))
                {
                    byte[] contents = packet.Contents ?? new byte[0];
                    Position = packet.PacketStreamOffset;
                    Write(contents, 0, contents.Length);
                    if (packet.IsLastPacket)
                    {
                        _lastSequence = packet.PacketSequence;
                    }
                }
                completed = _lastSequence != 0 && _receivedSequences.Count == _lastSequence;
            }
        }
    }
}
