using System;

namespace TorriRa.Communications
{
    /// <summary>
    /// Defines the base communication exception type class.
    /// </summary>
    [Serializable()]
    public class CommunicationException : Exceptions.BaseException
    {
        /// <summary>
        /// Initializes a new instance of the Peer.CommunicationException class.
        /// </summary>
        public CommunicationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Peer.CommunicationException class.
        /// </summary>
        /// <param name="resourceID">The unique resource identifier for the error 
        /// message to be displayed.</param>
        public CommunicationException(String resourceID)
            : base(resourceID)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Peer.CommunicationException class.
        /// </summary>
        /// <param name="resourceID">The unique resource identifier for the error 
        /// message to be displayed.</param>
        /// <param name="args">Arguments for string-format based error text.</param>
        public CommunicationException(String resourceID, params object[] args)
            : base(resourceID, args)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Peer.CommunicationException class.
        /// </summary>
        /// <param name="ex">The exception that caused this exception to be raised.</param>
        /// <param name="resourceID">The unique resource identifier for the error 
        /// message to be displayed.</param>
        public CommunicationException(Exception ex, String resourceID)
            : base(ex, resourceID)
        {
        }
    }
}
