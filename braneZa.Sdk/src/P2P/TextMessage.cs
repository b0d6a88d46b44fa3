/*
 * Carries one line of chat text sent straight to a peer, with the sending peer recorded by the
 * PeerMessage base.
 */
using System;
using System.Runtime.Serialization;

namespace TorriRa.P2P
{
    /// <summary>
    /// A chat line sent directly to another peer.
    /// </summary>
    [DataContract(Namespace = "http://TorriRa.P2P")]
    public class TextMessage : PeerMessage
    {
        /// <summary>
        /// IsRequired makes deserialization fail when Text is absent.
        /// </summary>
        [DataMember(Name = "Text", IsRequired = true)]
        private string _text;

        protected TextMessage() : base() { }

        public TextMessage(Peer peer, string text)
            : base(peer)
        {
            _text = text;
        }

        public string Text
        {
            get { return _text; }
        }
    }
}
