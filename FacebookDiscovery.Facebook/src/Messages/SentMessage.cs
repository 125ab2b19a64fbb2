using System;

namespace FacebookDiscovery.Facebook.Messages
{
    /// <summary>
    /// A message the user sent, as the server reports it: with the SendMessage's ID when this client sent it,
    /// or with the server's ID when it was sent from another session.
    /// </summary>
    public class SentMessage : FacebookChatMessage
    {
        internal SentMessage(long to, long from, string messageText, DateTime time, long messageID)
        {
            _text = messageText;
            _from = from;
            _to = to;
            _id = messageID;
            _time = time;
        }
    }
}
