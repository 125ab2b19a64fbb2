/*
 * Declares the callback shapes for chat messages, fetched message history and a contact's typing
 * state.
 */
using System.Collections.Generic;
using FacebookDiscovery.Facebook.Messages;

namespace FacebookDiscovery.Facebook
{
    public delegate void MessageEventHandler(FacebookChatMessage message,MessageEventArgs e);

    public delegate void MessageHistoryReceivedHandler(Contact contact, List<HistoryMessage> messages, MessageEventArgs e);

    public delegate void TypingMessageEventHandler( Contact contact, bool typing);
}
