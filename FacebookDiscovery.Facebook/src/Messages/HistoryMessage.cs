namespace FacebookDiscovery.Facebook.Messages
{
    /// <summary>
    /// A message loaded from the server's history of a conversation.
    /// </summary>
    public class HistoryMessage : FacebookChatMessage
    {
        internal HistoryMessage(long to, long from, string messageText, long unixTime, long messageID)
        {
            _text = messageText;
            _from = from;
            _to = to;
            _id = messageID;
            _time = Unix.Time.FromUnixTimestamp(unixTime, true);
        }
    }
}
