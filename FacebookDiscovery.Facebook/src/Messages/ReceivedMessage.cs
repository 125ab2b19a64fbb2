/*
 * Builds a chat message from raw received values and keeps the sender, recipient, text and id as
 * given.
 */
using FacebookDiscovery.Facebook.Unix;

namespace FacebookDiscovery.Facebook.Messages
{
    public class ReceivedMessage : FacebookChatMessage
    {
        internal ReceivedMessage(long to, long from, string messageText, long unixTime, long messageID)
        {
            _text = messageText;
            _from = from;
            _to = to;
            _id = messageID;
            // Converts the Unix timestamp into the message time through the Unix helper.
            _time = Unix.Time.FromUnixTimestamp(unixTime, true);
        }
    }
}
