using System;
using System.ServiceModel;
using System.Net.NetworkInformation;
using TorriRa.Sdk;
using System.IO;

namespace TorriRa.P2P
{
    /// <summary>
    /// Represents a direct connection to another peer.
    /// </summary>
    internal sealed class PeerDirectConnection
    {
        /// <summary>
        /// 20 KB per packet; a 50,000-byte stream goes out as packets of 20480, 20480 and 9056
        /// bytes and then an empty closing packet.
        /// </summary>
        private const int MAX_BUFFER_SIZE = 20480;

        private IPeerDirectConnection m_connectionChannel;    // Peer direct connection channel.
        private readonly Peer _Peer;
        private System.Timers.Timer _inactivityTimer;
        private EventHandler _faultedHandler;
        private EndpointAddress _address;

        /// <summary>
        /// Initializes a new instance of the DirectConnection class.
        /// </summary>
        /// <param name="owner">Owning peer instance.</param>
        /// <param name="contactInfo"></param>
        internal PeerDirectConnection(Peer owner, ContactInfo contactInfo, EventHandler faultedHandler)
            : this(owner, contactInfo.GetEndpointAddress(), faultedHandler)
        {
        }

        internal PeerDirectConnection(Peer owner, EndpointAddress address, EventHandler faultedHandler)
        {
            this._Peer = owner;

            _address = address;
            _faultedHandler = faultedHandler;

            // The connection closes itself after a period of no sends, shorter than the binding's
            // receive timeout, so the channel is never held past the point the transport would
            // drop it.
            double timerDuration = this._Peer.PeerDirectConnectionBinding.ReceiveTimeout.TotalMilliseconds;

            //timer is at 30 seconds less than the transport receive timeout. 
            //Since 60 seconds is the default protocol send timeout, 30 seconds will allow a sufficient queue to resend any pending messages.
            timerDuration -= TimeSpan.FromSeconds(30).TotalMilliseconds;

            // With the receive timeout at 30 seconds or less the subtraction yields zero or less,
            // which the Timer rejects, so the full timeout is used instead.
            if (timerDuration <= 0)//Account for when the Receive timeout has been shortened from the default (5 minutes).
                timerDuration = this._Peer.PeerDirectConnectionBinding.ReceiveTimeout.TotalMilliseconds;

            _inactivityTimer = new System.Timers.Timer(timerDuration);
            // Fires once; each use of the channel restarts it.
            _inactivityTimer.AutoReset = false;
            _inactivityTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.InactivityTimeoutElapsed);
        }

        /// <summary>
        /// Sends a text message to the remote peer.
        /// </summary>
        /// <param name="text">Text message.</param>
        internal void SendText(String text)
        {
            TextMessage textMsg = new TextMessage(this._Peer, text);

            try
            {
                GetActiveChannel().SendText(textMsg);
            }
            catch (EndpointNotFoundException ex) { Peer.LOGGER.Error("Failed to send text message", ex); }
            catch (System.TimeoutException ex1) { Peer.LOGGER.Error("Failed to send text message", ex1); }
            catch (CommunicationException ex2) { Peer.LOGGER.Error("Failed to send text message", ex2); }
        }

        /// <summary>
        /// Sends a reply to a peer's join request.
        /// </summary>
        /// <param name="logonInfo">Logon information.</param>
        internal void ReplyToJoin(LogonInfo logonInfo)
        {
            try
            {
                GetActiveChannel().ReplyToJoin(logonInfo);
            }
            catch (EndpointNotFoundException ex) { Peer.LOGGER.Error("Failed to send contact info", ex); }
            catch (System.TimeoutException ex1) { Peer.LOGGER.Error("Failed to send contact info", ex1); }
            catch (CommunicationException ex2) { Peer.LOGGER.Error("Failed to send contact info", ex2); }
        }

        /// <summary>
        /// Sends a binary stream.
        /// </summary>
        /// <param name="requestID"></param>
        /// <param name="contentType">Binary packet content type.</param>
        /// <param name="stream">Stream to send.</param>
        internal void SendBinaryStream(Guid requestID, ContentType contentType, Stream stream)
        {
            byte[] buffer = new byte[MAX_BUFFER_SIZE];
            BinaryMessagePacket request = new BinaryMessagePacket(this._Peer, requestID, Guid.NewGuid(), contentType);

            Peer.LOGGER.InfoFormat("Sending Stream {1} to {0}", this.GetActiveChannel().RemoteAddress.Uri, 
                request.TransferId);

            // Non-seekable streams are sent from their current position.
            if (stream.CanSeek)
                stream.Position = 0;

            while (!request.IsLastPacket)
            {
                int cbRead = stream.Read(buffer, 0, buffer.Length);
                // End of stream is always signalled by an extra empty packet flagged last, even
                // when the length is an exact multiple of the buffer size.
                if (cbRead <= 0)
                {
                    request.MoveToNextPacket(new byte[0], true);
                }
                else if (cbRead == buffer.Length)
                {
                    // The shared buffer is passed and refilled on the next read, so the packet
                    // must have sent or taken a copy of the contents before looping.
                    request.MoveToNextPacket(buffer, false);
                }
                else
                {
                    // A short read is copied to an exact-size array so the packet does not carry
                    // stale bytes from the previous read.
                    byte[] tempBuffer = new byte[cbRead];
                    Array.Copy(buffer, tempBuffer, cbRead);
                    request.MoveToNextPacket(tempBuffer, false);
                }

                Peer.LOGGER.DebugFormat("Transferring {0} packet {1} of size {2} bytes", request.TransferId, 
                    request.PacketSequence, request.Contents.Length);

                try
                {
                    // Unlike text and join replies, a failed packet rethrows, aborting the
                    // transfer so the receiver never completes a partial stream.
                    this.GetActiveChannel().SendBinaryPacket(request);
                }
                catch (EndpointNotFoundException ex) { Peer.LOGGER.Error("Failed to send message packet", ex); throw; }
                catch (System.TimeoutException ex2) { Peer.LOGGER.Error("Failed to send message packet", ex2); throw; }
                catch (CommunicationException ex3) { Peer.LOGGER.Error("Failed to send message packet", ex3); throw; }
            }
        }

        /// <summary>
        /// Sends a query.
        /// </summary>
        /// <param name="query">The query to send.</param>
        internal void SendQuery(QueryMessage query)
        {
            try
            {
                GetActiveChannel().SendQuery(query);
            }
            catch (EndpointNotFoundException ex) { Peer.LOGGER.Error("Failed to send message packet", ex); throw; }
            catch (System.TimeoutException ex2) { Peer.LOGGER.Error("Failed to send message packet", ex2); throw; }
            catch (CommunicationException ex3) { Peer.LOGGER.Error("Failed to send message packet", ex3); throw; }
        }

        internal void Close()
        {
            this._inactivityTimer.Stop();

            if (this.m_connectionChannel == null)
                return;

            try
            {
                // Close may block up to the peer's remote close timeout; failures are only logged
                // since the connection is being dropped anyway.
                this.m_connectionChannel.Close(Peer.CommunicationRemoteCloseTimeout);
            }
            catch (TimeoutException ex1) { Peer.LOGGER.Warn("PeerDirectConnection.Close", ex1); }
            catch (CommunicationException ex) { Peer.LOGGER.Warn("PeerDirectConnection.Close", ex); }
            finally
            {
                // Cleared even on failure so the next send builds a fresh channel.
                m_connectionChannel = null;
            }
        }

        /// <summary>
        /// Raised when the inactivity timer elapses.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void InactivityTimeoutElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a timer thread; a send racing with it may get a channel that is being
            // closed.
            Peer.LOGGER.Info("OnlinePeer -- the inactivity timeout has elapsed");

            this.Close();
        }

        /// <summary>
        /// Returns an active client channel.
        /// </summary>
        private IPeerDirectConnection GetActiveChannel()
        {
            //If we're actively using the channel then stop the timeout
            _inactivityTimer.Stop();

            // A new channel is created lazily after Close or on first use, with the faulted
            // handler attached again each time.
            if (m_connectionChannel == null)
            {
                //Endpoint is not online, instantiate new connection
                ChannelFactory<IPeerDirectConnection> channelFactory = new ChannelFactory<IPeerDirectConnection>(
                    this._Peer.PeerDirectConnectionBinding, this._address);

                m_connectionChannel = channelFactory.CreateChannel();

                if (_faultedHandler != null)
                    m_connectionChannel.Faulted += _faultedHandler;
            }

            //Restart the timeout again
            _inactivityTimer.Start();
            return m_connectionChannel;
        }
    }
}
