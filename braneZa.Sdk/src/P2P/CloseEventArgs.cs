using System;

namespace TorriRa.P2P
{
    /// <summary>
    /// Event args for the peer close event handler
    /// </summary>
    public sealed class CloseEventArgs : EventArgs
    {
        /// <summary>
        /// Common args for address change reasons
        /// when the peer closes
        /// </summary>
        public static CloseEventArgs AddressChangeEventArgs = new CloseEventArgs(CloseReason.AddressChange);
        /// <summary>
        /// Common args for fault reason reasons
        /// when the peer closes
        /// </summary>
        public static CloseEventArgs FaultEventArgs = new CloseEventArgs(CloseReason.CommunicationFault);
        /// <summary>
        /// Common args for license restriction
        /// reasons when the peer closes
        /// </summary>
        public static CloseEventArgs LicenseRestrictionEventArgs = new CloseEventArgs(CloseReason.LicenseRestriction);
        /// <summary>
        /// Common args for user initiated
        /// reasons when the peer closes
        /// </summary>
        public static CloseEventArgs UserRequestEventArgs = new CloseEventArgs(CloseReason.UserRequest);

        private readonly CloseReason _reason;
        /// <summary>
        /// Initializes a new instance of the CloseEventArgs class.
        /// </summary>
        /// <param name="reason">The reason this instance is closing.</param>
        public CloseEventArgs(CloseReason reason)
        {
            _reason = reason;
        }
        /// <summary>
        /// Get the reason for closure
        /// </summary>
        public CloseReason Reason
        {
            get
            {
                return _reason;
            }
        }
        /// <summary>
        /// String representation of the reason
        /// </summary>
        /// <returns>The reason enumeration value the peer closed</returns>
        public override string ToString()
        {
            return _reason.ToString();
        }
    }
}
