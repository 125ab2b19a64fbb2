using System;
using System.Collections.Generic;
using System.Threading;
using FacebookDiscovery.Facebook.Messages;
using FacebookDiscovery.Json;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// Chat messages: sending, the channel's incoming messages and typing notices, history and conversation notices.
    /// </summary>
    public class MessageHandler
    {
        /// <summary>
        /// The send reply's error code when the receiver is not available in chat.
        /// </summary>
        private const long SendDestinationNotOnline = 1356003;

        private readonly FacebookClient _client;
        private readonly HashSet<long> _sentIds = new HashSet<long>();

        /// <summary>
        /// A message from a contact arrived.
        /// </summary>
        public event MessageEventHandler MessageReceived;
        /// <summary>
        /// A message of the user was delivered: a SentMessage with the SendMessage's ID, or with the server's ID when it
        /// was sent from another session.
        /// </summary>
        public event MessageEventHandler MessageSent;
        /// <summary>
        /// A message of the user could not be delivered; e.FailedReason says why.
        /// </summary>
        public event MessageEventHandler MessageFailed;
        /// <summary>
        /// A contact started or stopped typing.
        /// </summary>
        public event TypingMessageEventHandler TypingMessage;
        /// <summary>
        /// The history of a conversation arrived, oldest first.
        /// </summary>
        public event MessageHistoryReceivedHandler MessageHistoryReceived;

        internal MessageHandler(FacebookClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Sends message in the background, then raises MessageSent or MessageFailed.
        /// </summary>
        internal void Send(SendMessage message)
        {
            lock (_sentIds)
            {
                _sentIds.Add(message.ID);
            }
            ThreadPool.QueueUserWorkItem(delegate
            {
                EMessageFailedReason reason;
                try
                {
                    if (!_client.SignedIn)
                    {
                        reason = EMessageFailedReason.NotOnline;
                    }
                    else
                    {
                        JsonParser json = _client.Ajax("ajax/chat/send.php", FacebookClient.Form("msg_text", message.Text, "msg_id", message.ID, "client_time", Unix.Time.ToUnixTimestamp(message.Time) * 1000, "to", message.To));
                        if (!json.HasErrors)
                        {
                            Raise(MessageSent, new SentMessage(message.To, message.From, message.Text, message.Time, message.ID), new MessageEventArgs());
                            return;
                        }
                        reason = FailedReason(json.ErrorCode);
                    }
                }
                catch (Exception)
                {
                    reason = EMessageFailedReason.Unknown;
                }
                Raise(MessageFailed, message, new MessageEventArgs(reason));
            });
        }

        private static EMessageFailedReason FailedReason(long errorCode)
        {
            switch (errorCode)
            {
                case SendDestinationNotOnline:
                    return EMessageFailedReason.ContactOffline;
                case (long)FacebookErrors.Maintenance:
                    return EMessageFailedReason.Maintenance;
                case (long)FacebookErrors.ForcedLogOut:
                    return EMessageFailedReason.NotOnline;
                default:
                    return EMessageFailedReason.Unknown;
            }
        }

        private static void Raise(MessageEventHandler handler, FacebookChatMessage message, MessageEventArgs e)
        {
            if (handler != null)
            {
                handler(message, e);
            }
        }

        /// <summary>
        /// Handles a "msg" or "typ" item of the channel. The channel also echoes the user's own messages; those this
        /// client sent are already reported by Send.
        /// </summary>
        internal void HandleChannelMessage(Dictionary<string, object> item)
        {
            long from = JsonParser.GetLong(item, "from");
            long to = JsonParser.GetLong(item, "to");
            if (JsonParser.GetString(item, "type") == "typ")
            {
                TypingMessageEventHandler typing = TypingMessage;
                if (typing != null && from != _client.User.ID)
                {
                    typing(_client.Contacts.Find(from), JsonParser.GetLong(item, "st") == 1);
                }
                return;
            }
            Dictionary<string, object> msg = JsonParser.GetJsonObject(item, "msg");
            string text = JsonParser.GetString(msg, "text");
            long time = JsonParser.GetLong(msg, "time");
            long id = JsonParser.GetLong(msg, "msgID");
            if (from != _client.User.ID)
            {
                _client.Contacts.Find(from);
                Raise(MessageReceived, new ReceivedMessage(to, from, text, time, id), new MessageEventArgs());
                return;
            }
            lock (_sentIds)
            {
                if (_sentIds.Contains(id))
                {
                    return;
                }
            }
            Raise(MessageSent, new SentMessage(to, from, text, Unix.Time.FromUnixTimestamp(time, true), id), new MessageEventArgs());
        }

        /// <summary>
        /// Loads the conversation with contact in the background; raises MessageHistoryReceived.
        /// </summary>
        public void GetMessageHistoryAsync(Contact contact)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (!_client.SignedIn)
                    {
                        return;
                    }
                    JsonParser json = _client.Ajax("ajax/chat/history.php", FacebookClient.Form("id", contact.ID));
                    if (json.HasErrors)
                    {
                        return;
                    }
                    List<HistoryMessage> messages = new List<HistoryMessage>();
                    foreach (object entry in JsonParser.GetArray(JsonParser.GetJsonObject(json.Items, "payload"), "history"))
                    {
                        Dictionary<string, object> item = JsonParser.GetObject(entry);
                        Dictionary<string, object> msg = JsonParser.GetJsonObject(item, "msg");
                        messages.Add(new HistoryMessage(JsonParser.GetLong(item, "to"), JsonParser.GetLong(item, "from"), JsonParser.GetString(msg, "text"), JsonParser.GetLong(msg, "time"), JsonParser.GetLong(msg, "msgID")));
                    }
                    MessageHistoryReceivedHandler handler = MessageHistoryReceived;
                    if (handler != null)
                    {
                        handler(contact, messages, new MessageEventArgs());
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Clears the conversation with contact on the server.
        /// </summary>
        public void ClearConversationAsync(Contact contact)
        {
            AjaxAsync("ajax/chat/clear_history.php", "id", contact.ID);
        }

        /// <summary>
        /// Tells the server the conversation window with contact was closed.
        /// </summary>
        public void CloseWindowAsync(Contact contact)
        {
            AjaxAsync("ajax/chat/tabs.php", "close_chat", contact.ID);
        }

        /// <summary>
        /// Marks the messages received from contact as read.
        /// </summary>
        public void AcknowledgeAsync(Contact contact)
        {
            AjaxAsync("ajax/chat/tabs.php", "focus_chat", contact.ID);
        }

        /// <summary>
        /// Tells contact that the user started (true) or stopped (false) typing.
        /// </summary>
        public void SendTypingAsync(Contact contact, bool typing)
        {
            AjaxAsync("ajax/chat/typ.php", "typ", typing ? 1 : 0, "to", contact.ID);
        }

        private void AjaxAsync(string path, params object[] pairs)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (_client.SignedIn)
                    {
                        _client.Ajax(path, FacebookClient.Form(pairs));
                    }
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
