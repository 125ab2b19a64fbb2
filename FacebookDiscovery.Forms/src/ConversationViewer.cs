/*
 * Renders a chat conversation as HTML inside an embedded browser, grouping consecutive messages
 * from one sender into blocks with an optional avatar and a name and time heading. AddMessage is
 * the single entry point for both live and history messages. AddHistory feeds a batch of history
 * through AddMessage into a container created at load time at the top of the body, so history sits
 * above live messages. Message text has '<' escaped, then goes through ParseBold, ParseUnderline,
 * line-break conversion and ParseEmoticons, which uses ConvertToEmoticon and GetEmoticon to build
 * sprite images. The _last* fields carry the open group between calls, and AddHistory swaps them
 * out so the two streams never merge.
 */
using System;
using System.Windows.Forms;
using FacebookDiscovery.Facebook.Messages;
using System.Collections.Generic;
using FacebookDiscovery.Facebook;

namespace FacebookDiscovery.Forms
{
    public class ConversationViewer : WebBrowser
    {
        /// <summary>
        /// Maps each rendered message ID to the group container it was placed in; several IDs share
        /// one container when messages are grouped. AddMessage checks it first, so a repeated ID is
        /// ignored.
        /// </summary>
        private Dictionary<long, HtmlElement> _addedMessages = new Dictionary<long, HtmlElement>();
        private HtmlElement _historyContainer;
        /// <summary>
        /// The open group is tracked by these three fields: the previous message, its outer
        /// container, and the inner text container that later messages from the same sender are
        /// appended to. All three are null until the first message, and AddHistory temporarily
        /// clears and restores them.
        /// </summary>
        private FacebookChatMessage _lastMessage;
        private HtmlElement _lastMessageContainer;
        private HtmlElement _lastMessageTextContainer;
        /// <summary>
        /// Holds the IDs of SentMessage and SendMessage instances already seen, checked in addition
        /// to _addedMessages.
        /// </summary>
        private List<long> _sentMessages = new List<long>();
        /// <summary>
        /// Set after the first non-empty AddHistory call; later calls return immediately.
        /// </summary>
        private bool _addedHistory;
        /// <summary>
        /// Default sprite sheet path, under the common application data folder; GetEmoticon reads
        /// it through EmoticonsFilePath for every emoticon it builds.
        /// </summary>
        private string _emoticonsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\FacebookDiscovery\emoticons.png";

        public ConversationViewer()
        {
            AddProfilePictures = true;
            _initViewer();
        }

        private void _initViewer()
        {

            DocumentText = @"  <html>
                                        <head></head>
                                        <body>
                                        </body>
                                    </html>";
            // Setting DocumentText loads the page asynchronously, so the message loop is pumped
            // until the browser is idle; otherwise Document.Body below may not exist yet.
            do Application.DoEvents();
            while (IsBusy);

            Document.Body.Style = "margin: 0; padding: 0; font-family: 'Segoe UI,Verdana,Arial'";
            // Created before any message, so it stays the first child of the body and history
            // groups render above every live message appended later.
            _historyContainer = Document.CreateElement("div");
            Document.Body.AppendChild(_historyContainer);
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Invalidate();
        }

        public bool AddProfilePictures { get; set; }

        public void AddMessage(User user, Contact contact, FacebookChatMessage message, MessageEventArgs e)
        {
            // Duplicate IDs are dropped before any DOM work, so a re-delivered message never
            // renders twice.
            if (_addedMessages.ContainsKey(message.ID))
                return;

            if (message is SentMessage || message is Facebook.Messages.SendMessage)
            {
                if (_sentMessages.Contains(message.ID))
                    return;
                _sentMessages.Add(message.ID);
            }

            this.Visible = true;
            // Any message not addressed to the user's ID counts as the user's own, which picks the
            // user's picture, name and colours.
            bool isOwn = !(message.To == user.ID);
            bool addedNew = false;
            // A new group starts when there is no open group, when more than one minute passed
            // since the previous message (not since the group began), or when the sender changed.
            // Example: one sender at 10:00:00, 10:00:50 and 10:01:30 stays one group because each
            // gap is under a minute; a message at 10:02:40 comes 70 s after 10:01:30 and opens a
            // new one.
            if (_lastMessage == null || _lastMessageTextContainer == null || message.Time - _lastMessage.Time > new TimeSpan(0, 1, 0) || _lastMessage.From != message.From)
            {
                _lastMessageContainer = Document.CreateElement("div");
                _lastMessageContainer.Style = "clear: both; margin-top: 4px";
                // With pictures, a 50 px floated avatar sits on the left and the text column is
                // indented 60 px; without them the text gets a 4 px indent. History entries are
                // drawn faded (own at 40%, the contact's at 50%), and live own messages at 80%.
                if (AddProfilePictures)
                {
                    HtmlElement img = Document.CreateElement("img");
                    img.SetAttribute("src", isOwn ? user.PicSquare : contact.PicSquare);
                    img.SetAttribute("width", "50");
                    img.SetAttribute("height", "50");
                    if (isOwn)
                    {
                        if (message is HistoryMessage)
                            img.Style = "float: left; opacity:0.40;filter:alpha(opacity=40)";
                        else
                            img.Style = "float: left; opacity:0.80;filter:alpha(opacity=80)";
                    }
                    else
                    {
                        if (message is HistoryMessage)
                            img.Style = "float: left; opacity:0.50;filter:alpha(opacity=50)";
                        else
                            img.Style = "float: left";
                    }
                    _lastMessageContainer.AppendChild(img);
                    _lastMessageTextContainer = Document.CreateElement("div");
                    _lastMessageTextContainer.Style = "margin-left: 60px; margin-top: -4px";
                }
                else
                {
                    _lastMessageTextContainer = Document.CreateElement("div");
                    _lastMessageTextContainer.Style = "margin-left: 4px; margin-top: -4px";
                }

                HtmlElement title = Document.CreateElement("div");
                if (isOwn)
                {
                    if (message is HistoryMessage)
                        title.Style = "font-size: 10.5pt; font-weight: bold; color: #999999";
                    else
                        title.Style = "font-size: 10.5pt; font-weight: bold; color: #222222";
                }
                else
                {
                    if (message is HistoryMessage)
                        title.Style = "font-size: 10.5pt; font-weight: bold; color: #777777";
                    else
                        title.Style = "font-size: 10.5pt; font-weight: bold; color: #000000";
                }
                // History headings add the short date after the short time; live headings show the
                // time only.
                if (message is HistoryMessage)
                    title.InnerText = string.Format("{0} ({1} on {2})", isOwn ? user.Name : contact.Name, message.Time.ToShortTimeString(), message.Time.ToShortDateString());
                else
                    title.InnerText = string.Format("{0} ({1})", isOwn ? user.Name : contact.Name, message.Time.ToShortTimeString());
                _lastMessageTextContainer.AppendChild(title);
                _lastMessageContainer.AppendChild(_lastMessageTextContainer);

                // Marks that this container is not yet in the document, so the live branch below
                // appends it to the body; a continuing group is already attached.
                addedNew = true;
            }
            HtmlElement messageElement = Document.CreateElement("div");
            if (isOwn)
            {
                if (message is HistoryMessage)
                    messageElement.Style = "font-size: 10pt; color: #888888";
                else
                    messageElement.Style = "font-size: 10pt; color: #333333";
            }
            else
            {
                if (message is HistoryMessage)
                    messageElement.Style = "font-size: 10pt; color: #666666";
                else
                    messageElement.Style = "font-size: 10pt; color: #000000";
            }
            // Only '<' is escaped, and this happens before the markup passes add their own tags.
            // Bold runs before underline, then newlines become <br /> and emoticons are
            // substituted last, so emoticon patterns containing '<' are matched in escaped form,
            // such as '&lt;3'.
            string _messageText = ParseUnderline(ParseBold((message.Text.Replace("<", "&lt;")))).Replace("\n", "<br />");
            _messageText = ParseEmoticons(_messageText);
            messageElement.InnerHtml = _messageText;
            _lastMessageTextContainer.AppendChild(messageElement);

            // History groups go into the top container. Live groups go to the end of the body and
            // are scrolled into view so the newest message is visible.
            if (message is HistoryMessage)
            {
                _historyContainer.AppendChild(_lastMessageContainer);
                _historyContainer.Style = "margin-bottom: 10px";
            }
            else
            {
                if (addedNew)
                    Document.Body.AppendChild(_lastMessageContainer);

                _lastMessageContainer.ScrollIntoView(false);
            }

            // Every ID, including one that continues a group, records the container it landed in.
            _addedMessages.Add(message.ID, _lastMessageContainer);

            _lastMessage = message;
        }

        /// <summary>
        /// Does nothing before the first message, when no group container exists yet.
        /// </summary>
        public void ScrollToBottom()
        {
            if (_lastMessageContainer == null)
                return;

            _lastMessageContainer.ScrollIntoView(false);
        }

        /// <summary>
        /// Splits on single spaces and converts each whole token, keeping the spaces; a token
        /// changes only if it exactly equals a known emoticon. Example: 'hi :) there' yields the
        /// tokens 'hi', ':)' and 'there', and only ':)' becomes an image. Text without any space is
        /// treated as one token.
        /// </summary>
        private string ParseEmoticons(string text)
        {
            string parsedText = string.Empty;
            if (!text.Contains(" "))
                return ConvertToEmoticon(text);

            parsedText = ConvertToEmoticon(text.Substring(0, text.IndexOf(' ')));
            for (int i = text.IndexOf(' '); i < text.Length; i++)
            {
                if (text[i] == ' ')
                {
                    if (text.IndexOf(' ', i + 1) == -1)
                        return parsedText + text[i] + ConvertToEmoticon(text.Substring(i + 1));
                    else
                    {
                        string emoticonCandidate = text.Substring(i + 1, text.IndexOf(' ', i + 1) - (i + 1));
                        parsedText += text[i] + ConvertToEmoticon(emoticonCandidate);
                        // Skips past the token so that the loop's increment lands on the next
                        // space. Empty tokens from double spaces advance by zero and are still
                        // handled.
                        i += emoticonCandidate.Length;
                        continue;
                    }
                }
                parsedText += text[i];
            }
            return parsedText;
        }

        /// <summary>
        /// Turns paired asterisks into &lt;b&gt; tags. An asterisk opens bold only if another
        /// asterisk follows somewhere later, and the next asterisk always closes it. Example:
        /// 'a*b*c' gives 'a&lt;b&gt;b&lt;/b&gt;c', while '5*3' keeps its asterisk because none
        /// follows.
        /// </summary>
        public string ParseBold(string text)
        {
            string _parsedText = string.Empty;
            bool _bold = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '*')
                {
                    if (_bold)
                    {
                        _parsedText += "</b>";
                        _bold = false;
                        continue;
                    }
                    else if (text.IndexOf('*', i + 1) != -1)
                    {
                        _parsedText += "<b>";
                        _bold = true;
                        continue;
                    }
                }
                _parsedText += text[i];
            }
            return _parsedText;
        }

        /// <summary>
        /// Uses the same pairing rule as ParseBold, but with underscores and &lt;u&gt;: 'x_y_z'
        /// becomes 'x&lt;u&gt;y&lt;/u&gt;z', and a lone underscore is kept.
        /// </summary>
        public string ParseUnderline(string text)
        {
            string _parsedText = string.Empty;
            bool _underline = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '_')
                {
                    if (_underline)
                    {
                        _parsedText += "</u>";
                        _underline = false;
                        continue;
                    }
                    else if (text.IndexOf('_', i + 1) != -1)
                    {
                        _parsedText += "<u>";
                        _underline = true;
                        continue;
                    }
                }
                _parsedText += text[i];
            }
            return _parsedText;
        }

        /// <summary>
        /// Runs at most once per viewer. An empty list returns without setting the flag, so a later
        /// non-empty list is still accepted.
        /// </summary>
        public void AddHistory(User user, Contact contact, List<HistoryMessage> messages, MessageEventArgs e)
        {
            if (messages.Count == 0 || _addedHistory)
                return;

            // The live group is saved and cleared so the first history message starts a fresh
            // group instead of appending into the live container. It is restored afterwards so the
            // next live message continues the live group, while history messages still group among
            // themselves through AddMessage.
            HtmlElement _lastElement = _lastMessageContainer;
            HtmlElement _lastTextElement = _lastMessageTextContainer;
            FacebookChatMessage _lastChatMessage = _lastMessage;
            _lastMessageContainer = null;
            _lastMessageTextContainer = null;
            _lastMessage = null;

            SuspendLayout();
            foreach (HistoryMessage message in messages)
                AddMessage(user, contact, message, e);
            _addedHistory = true;
            // Keeps the view on the latest live group if one existed; otherwise it shows the end
            // of the history.
            if (_lastElement != null)
                _lastElement.ScrollIntoView(false);
            else
            if (_lastMessageContainer != null)
                _lastMessageContainer.ScrollIntoView(false);

            _lastMessage = _lastChatMessage;
            _lastMessageContainer = _lastElement;
            _lastMessageTextContainer = _lastTextElement;
            ResumeLayout();
        }



        /// <summary>
        /// Maps an exact token to a sprite index, and returns any other text unchanged. Matching is
        /// case-sensitive, except where both cases are listed, as with ':p' and ':P'.
        /// </summary>
        private string ConvertToEmoticon(string text)
        {
            switch (text)
            {
                case "&lt;(\")":
                    return GetEmoticon(24, text);

                case ":|]":
                    return GetEmoticon(22, text);

                case ">:(":
                case ">:-(":
                case ":@":
                    return GetEmoticon(8, text);

                case "O:)":
                case "O:-)":
                    return GetEmoticon(12, text);

                case "(^^^)":
                    return GetEmoticon(23, text);

                case ";-)":
                case ";)":
                    return GetEmoticon(5, text);

                case ":-D":
                case ":D":
                case "=D":
                    return GetEmoticon(3, text);

                case "o.O":
                case "O.o":
                    return GetEmoticon(17, text);

                case ":'(":
                    return GetEmoticon(10, text);

                case ":3":
                    return GetEmoticon(20, text);

                case "3:)":
                case "3:-)":
                case "(6)":
                    return GetEmoticon(11, text);

                case ":-O":
                case ":O":
                case ":-o":
                case ":o":
                    return GetEmoticon(4, text);

                case "8-)":
                case "8)":
                case "B-)":
                case "B)":
                    return GetEmoticon(6, text);

                case "&lt;3":
                case "(L)":
                case "(l)":
                    return GetEmoticon(14, text);

                case "^_^":
                    return GetEmoticon(15, text);

                case ":-*":
                case ":*":
                case "(K)":
                case "(k)":
                    return GetEmoticon(13, text);

                case ">:O":
                case ">:-O":
                case ">:o":
                case ">:-o":
                    return GetEmoticon(18, text);

                case ":)":
                case ":-)":
                case "=)":
                case ":]":
                    return GetEmoticon(0, text);

                case "-_-":
                    return GetEmoticon(16, text);

                case "8-|":
                case "B-|":
                case "B|":
                case "8|":
                case "(H)":
                case "(h)":
                    return GetEmoticon(7, text);

                case ":-P":
                case ":P":
                case ":-p":
                case ":p":
                case "=P":
                    return GetEmoticon(2, text);

                case ":/":
                case ":-/":
                case ":\\":
                case ":-\\":
                case ":s":
                case ":S":
                    return GetEmoticon(9, text);

                case ":(":
                case ":-(":
                case ":[":
                case "=(":
                    return GetEmoticon(1, text);

                case ":v":
                    return GetEmoticon(19, text);

                default:
                    return text;
            }
        }

        /// <summary>
        /// Can be changed at any time, but only emoticons rendered after the change use the new
        /// path.
        /// </summary>
        public string EmoticonsFilePath
        {
            get { return _emoticonsFilePath; }
            set { _emoticonsFilePath = value; }
        }

        /// <summary>
        /// Builds a 16x16 img whose visible content is the sprite sheet as a background, shifted
        /// left by index * 16 pixels to show one cell; for example, index 5 gives
        /// 'background-position: -80px 0px'. Backslashes in the path become forward slashes for the
        /// file URL, and the original token is kept as alt text.
        /// </summary>
        private string GetEmoticon(int index, string textVersion)
        {
            return
                "<img src=\"http://s-static.ak.facebook.com/images/blank.gif\" width=16 height=16 style=\"background: url(file://"
                + EmoticonsFilePath.Replace("\\", "/") + ") no-repeat; background-position: -" + (index * 16).ToString()
                + "px 0px; overflow: hidden;\" alt=\"" + textVersion + "\">";
        }
    }
}
