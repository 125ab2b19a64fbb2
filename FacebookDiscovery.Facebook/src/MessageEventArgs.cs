using System;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// Details of a message event; FailedReason says why a message was not delivered.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        private readonly EMessageFailedReason _failedReason;

        /// <summary>
        /// Creates the arguments for a delivered message.
        /// </summary>
        internal MessageEventArgs()
            : this(EMessageFailedReason.Unknown)
        {
        }

        /// <summary>
        /// Creates the arguments for a failed message.
        /// </summary>
        internal MessageEventArgs(EMessageFailedReason failedReason)
        {
            _failedReason = failedReason;
        }

        /// <summary>
        /// Why the message failed; only meaningful for MessageFailed.
        /// </summary>
        public EMessageFailedReason FailedReason
        {
            get { return _failedReason; }
        }
    }
}
