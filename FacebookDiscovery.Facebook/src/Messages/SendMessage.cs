/*
 * Builds an outgoing chat message stamped with local time and a random id. The id is redrawn until
 * it is absent from the caller's used ids, and Send then hands the message to the client's message
 * sender.
 */
using System.Collections.Generic;
namespace FacebookDiscovery.Facebook.Messages
{
    public class SendMessage : FacebookChatMessage
    {
        public SendMessage(long to, long from, string messageText,  IEnumerable<long> alreadyUsedIds)
        {
            _text = messageText;
            _to = to;
            _from = from;
            _time = System.DateTime.Now;

            // Random is static, so every instance draws from one shared generator.
            do
            {
                _id = Random.Next();
            } while (HasId(alreadyUsedIds, ID));
        }

        bool HasId(IEnumerable<long> ids, long id)
        {
            foreach (var val in ids)
                if (val == id)
                    return true;

            return false;
        }

        static System.Random Random = new System.Random();

        public void Send(FacebookClient client)
        {
            // A null client makes Send a silent no-op.
            if (client == null)
                return;

            client.Messages.Send(this);
        }
    }
}
