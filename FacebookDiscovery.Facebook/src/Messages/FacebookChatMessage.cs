using System;

namespace FacebookDiscovery.Facebook.Messages
{
    /// <summary>
    /// A chat message between the user and a contact.
    /// </summary>
    public abstract class FacebookChatMessage
    {
        protected string _text;
        protected long _from;
        protected long _to;
        protected long _id;
        protected DateTime _time;

        /// <summary>
        /// For derived messages, which fill the fields themselves.
        /// </summary>
        protected FacebookChatMessage()
        {
        }

        /// <summary>
        /// The message text.
        /// </summary>
        public string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// The message ID; a sent message keeps the ID of the SendMessage it came from.
        /// </summary>
        public long ID
        {
            get { return _id; }
        }

        /// <summary>
        /// The ID of the receiver.
        /// </summary>
        public long To
        {
            get { return _to; }
        }

        /// <summary>
        /// The ID of the sender.
        /// </summary>
        public long From
        {
            get { return _from; }
        }

        /// <summary>
        /// When the message was sent, in local time.
        /// </summary>
        public DateTime Time
        {
            get { return _time; }
        }
    }
}
