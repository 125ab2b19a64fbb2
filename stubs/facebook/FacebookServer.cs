// Stand-in for Facebook's servers: answers the requests the chat client makes (sign-in pages, AJAX chat with its
// long-poll channel, the REST API, picture upload and pictures) on 127.0.0.1, with state kept in StubData.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace FacebookStub
{
    /// <summary>
    /// A small HTTP server standing in for Facebook. All state is guarded by one lock; long polls wait on it.
    /// </summary>
    public class FacebookServer
    {
        private const long ErrorNotLoggedIn = 1357001;
        private const long ErrorMaintenance = 1356007;
        private const long ErrorUnexpected = 1356004;
        private const long ErrorNotOnline = 1356003;

        private readonly StubData _data;
        private readonly object _sync = new object();
        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        private readonly Random _random = new Random();
        private HttpListener _listener;
        private volatile bool _stopped;

        public FacebookServer(string dataFile)
        {
            _data = StubData.Load(dataFile);
            PollSeconds = 20;
        }

        /// <summary>The base address clients use, e.g. http://127.0.0.1:8087/.</summary>
        public string Address { get; private set; }

        /// <summary>How long a channel poll waits for items before it answers "continue".</summary>
        public int PollSeconds { get; set; }

        /// <summary>While true, chat requests are answered with Facebook's maintenance error.</summary>
        public bool Maintenance { get; set; }

        public void Start(int port)
        {
            Address = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(Address);
            _listener.Start();
            Thread thread = new Thread(Listen) { IsBackground = true, Name = "Facebook stand-in" };
            thread.Start();
        }

        public void Stop()
        {
            _stopped = true;
            lock (_sync)
            {
                Monitor.PulseAll(_sync);
            }
            _listener.Close();
        }

        private void Listen()
        {
            while (!_stopped)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Handle(context); });
            }
        }

        /// <summary>
        /// One request as the handlers see it.
        /// </summary>
        private class Call
        {
            public HttpListenerContext Context;
            public string Path;
            public NameValueCollection Query;
            public NameValueCollection Form = new NameValueCollection();
            public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public Dictionary<string, string> Cookies = new Dictionary<string, string>();
            public Session Session;
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                Call call = new Call { Context = context, Path = context.Request.Url.AbsolutePath.TrimStart('/'), Query = context.Request.QueryString };
                ReadRequest(call);
                lock (_sync)
                {
                    string xs;
                    Session session;
                    if (call.Cookies.TryGetValue("xs", out xs) && _data.Sessions.TryGetValue(xs, out session) && call.Cookies.ContainsKey("c_user") && call.Cookies["c_user"] == session.Uid.ToString())
                    {
                        call.Session = session;
                    }
                    Route(call);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void ReadRequest(Call call)
        {
            HttpListenerRequest request = call.Context.Request;
            string cookieHeader = request.Headers["Cookie"] ?? string.Empty;
            foreach (string cookie in cookieHeader.Split(';'))
            {
                int equals = cookie.IndexOf('=');
                if (equals > 0)
                {
                    call.Cookies[cookie.Substring(0, equals).Trim()] = cookie.Substring(equals + 1).Trim();
                }
            }
            if (!request.HasEntityBody)
            {
                return;
            }
            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            string type = request.ContentType ?? string.Empty;
            if (type.StartsWith("multipart/form-data"))
            {
                ReadMultipart(call, body.ToArray(), "--" + type.Substring(type.IndexOf("boundary=") + 9));
            }
            else
            {
                foreach (string pair in Encoding.UTF8.GetString(body.ToArray()).Split('&'))
                {
                    int equals = pair.IndexOf('=');
                    if (equals > 0)
                    {
                        call.Form[Uri.UnescapeDataString(pair.Substring(0, equals))] = Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
                    }
                }
            }
        }

        /// <summary>
        /// Splits a multipart/form-data body into form fields and files (read as Latin-1, so bytes pass unchanged).
        /// </summary>
        private static void ReadMultipart(Call call, byte[] body, string boundary)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            foreach (string part in latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (split < 0 || part.Length < split + 6)
                {
                    continue;
                }
                string headers = part.Substring(0, split);
                byte[] content = latin1.GetBytes(part.Substring(split + 4, part.Length - split - 6));
                string name = Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value;
                if (headers.Contains("filename="))
                {
                    call.Files[name] = content;
                }
                else
                {
                    call.Form[name] = Encoding.UTF8.GetString(content);
                }
            }
        }

        private void Route(Call call)
        {
            if (call.Path == "login.php")
            {
                Login(call);
            }
            else if (call.Path == "home.php")
            {
                if (call.Session == null)
                {
                    Redirect(call, "login.php");
                    return;
                }
                Account account = _data.Accounts[call.Session.Uid];
                Html(call, "<title>Facebook | Home</title><div id=\"pageNav\">" + WebUtility.HtmlEncode(account.Name) + "</div><form id=\"chat\"><input type=\"hidden\" name=\"post_form_id\" value=\"" + call.Session.PostFormId + "\" /><input type=\"hidden\" name=\"fb_dtsg\" value=\"" + call.Session.Dtsg + "\" /></form>");
            }
            else if (call.Path == "logout.php")
            {
                if (call.Session != null)
                {
                    _data.Sessions.Remove(call.Session.Xs);
                    UpdatePresence(call.Session.Uid);
                }
                SetCookie(call, "c_user", "deleted", new DateTime(1970, 1, 1, 0, 0, 1));
                SetCookie(call, "xs", "deleted", new DateTime(1970, 1, 1, 0, 0, 1));
                Redirect(call, "login.php");
            }
            else if (call.Path.StartsWith("ajax/") || call.Path == "pic_upload.php")
            {
                Ajax(call);
            }
            else if (call.Path.StartsWith("x/"))
            {
                Poll(call);
            }
            else if (call.Path == "restserver.php")
            {
                Rest(call);
            }
            else if (call.Path.StartsWith("pics/"))
            {
                Picture(call);
            }
            else
            {
                Reply(call, 404, "text/html", Encoding.UTF8.GetBytes("<h1>Page not found</h1>"));
            }
        }

        private static readonly string LoginForm = "<form method=\"post\" action=\"login.php?login_attempt=1\"><input name=\"email\" /><input type=\"password\" name=\"pass\" /><input type=\"submit\" name=\"login\" value=\"Login\" /></form>";

        /// <summary>
        /// The sign-in page, the sign-in form's post and the page that authorises a REST token for the signed-in user.
        /// </summary>
        private void Login(Call call)
        {
            string token = call.Query["auth_token"];
            if (token != null)
            {
                if (call.Session != null && _data.Tokens.ContainsKey(token))
                {
                    _data.Tokens[token] = call.Session.Uid;
                    Html(call, "<title>Facebook | Success</title><p>You have granted the application access to your account. You may close this window.</p>");
                    return;
                }
                Html(call, "<title>Facebook | Login</title>" + LoginForm);
                return;
            }
            if (call.Query["login_attempt"] == null)
            {
                Html(call, "<title>Welcome to Facebook!</title>" + LoginForm);
                return;
            }
            Account account = _data.FindEmail(call.Form["email"]);
            if (account == null || account.Password != call.Form["pass"])
            {
                string error = account == null
                    ? "<h2>Incorrect Email</h2><p>The email you entered does not belong to any account.</p>"
                    : "<h2>Please re-enter your password</h2><p>The password you entered is incorrect. Please try again (make sure your caps lock is off).</p>";
                Html(call, "<title>Facebook | Login</title><div class=\"error_box\">" + error + "</div>" + LoginForm);
                return;
            }
            Session session = new Session { Xs = NewToken(), Uid = account.Id, PostFormId = NewToken(), Dtsg = NewToken().Substring(0, 8) };
            _data.Sessions.Add(session.Xs, session);
            UpdatePresence(account.Id);
            DateTime expires = DateTime.UtcNow.AddMonths(1);
            SetCookie(call, "c_user", account.Id.ToString(), expires);
            SetCookie(call, "xs", session.Xs, expires);
            SetCookie(call, "lu", "Tg" + NewToken().Substring(0, 10), expires);
            Redirect(call, "home.php");
        }

        /// <summary>
        /// Every AJAX request: checks the session, the form tokens and maintenance, then does its job.
        /// </summary>
        private void Ajax(Call call)
        {
            Session session = call.Session;
            if (session == null)
            {
                AjaxError(call, ErrorNotLoggedIn, "Not Logged In", "You must be logged in to do that.");
                return;
            }
            if (call.Form["post_form_id"] != session.PostFormId || call.Form["fb_dtsg"] != session.Dtsg)
            {
                AjaxError(call, ErrorUnexpected, "Page out of date", "This page is out of date. Please reload the page.");
                return;
            }
            if (Maintenance && call.Path.StartsWith("ajax/chat/") || Maintenance && call.Path.StartsWith("ajax/presence/"))
            {
                AjaxError(call, ErrorMaintenance, "Chat is down for maintenance", "Chat is currently down for maintenance. Please try again later.");
                return;
            }
            Account me = _data.Accounts[session.Uid];
            long other = Long(call.Form["to"] ?? call.Form["id"] ?? call.Form["close_chat"] ?? call.Form["focus_chat"]);
            Dictionary<string, object> payload = new Dictionary<string, object>();
            switch (call.Path)
            {
                case "ajax/presence/reconnect.php":
                    payload["seq"] = me.NextSeq;
                    payload["user_channel"] = "p_" + me.Id;
                    break;
                case "ajax/chat/buddy_list.php":
                    payload["buddy_list"] = BuddyList(me);
                    break;
                case "ajax/chat/settings.php":
                    session.Chat = call.Form["visibility"] == "false" ? 1 : call.Form["idle"] == "true" ? 2 : 3;
                    UpdatePresence(me.Id);
                    break;
                case "ajax/chat/sign_out.php":
                    session.Chat = 0;
                    UpdatePresence(me.Id);
                    break;
                case "ajax/chat/send.php":
                    if (_data.Presence(me.Id, other) == 0)
                    {
                        AjaxError(call, ErrorNotOnline, "Send destination not online", "This person is no longer online.");
                        return;
                    }
                    Dictionary<string, object> item = new Dictionary<string, object>
                    {
                        { "type", "msg" }, { "from", me.Id }, { "to", other }, { "from_name", me.Name }, { "to_name", _data.Accounts[other].Name },
                        { "msg", new Dictionary<string, object> { { "text", call.Form["msg_text"] }, { "time", UnixNow() }, { "clientTime", Long(call.Form["client_time"]) }, { "msgID", call.Form["msg_id"] } } }
                    };
                    Conversation(me, other).Add(item);
                    Conversation(_data.Accounts[other], me.Id).Add(item);
                    int unread;
                    _data.Accounts[other].OpenTabs.TryGetValue(me.Id, out unread);
                    _data.Accounts[other].OpenTabs[me.Id] = unread + 1;
                    Push(other, item);
                    Push(me.Id, item);
                    break;
                case "ajax/chat/typ.php":
                    Push(other, new Dictionary<string, object> { { "type", "typ" }, { "st", Long(call.Form["typ"]) }, { "from", me.Id }, { "to", other } });
                    break;
                case "ajax/chat/history.php":
                    payload["history"] = Conversation(me, other);
                    int count;
                    me.OpenTabs.TryGetValue(other, out count);
                    payload["unread"] = count;
                    break;
                case "ajax/chat/clear_history.php":
                    Conversation(me, other).Clear();
                    break;
                case "ajax/chat/tabs.php":
                    if (call.Form["close_chat"] != null)
                    {
                        me.OpenTabs.Remove(other);
                    }
                    else
                    {
                        me.OpenTabs[other] = 0;
                    }
                    break;
                case "ajax/chat/friend_lists.php":
                    FriendList list = me.Lists.Find(l => l.Id == Long(call.Form["flid"]));
                    if (list == null)
                    {
                        AjaxError(call, ErrorUnexpected, "No such friend list", "The friend list does not exist.");
                        return;
                    }
                    list.Online = call.Form["online"] == "true";
                    UpdatePresence(me.Id);
                    break;
                case "ajax/chat/friend_list_move.php":
                    FriendList target = me.Lists.Find(l => l.Id == Long(call.Form["to"]));
                    other = Long(call.Form["uid"]);
                    if (target == null || !me.Friends.Contains(other))
                    {
                        AjaxError(call, ErrorUnexpected, "No such friend list", "The friend list or friend does not exist.");
                        return;
                    }
                    me.Lists.ForEach(l => l.Members.Remove(other));
                    target.Members.Add(other);
                    UpdatePresence(me.Id);
                    break;
                case "ajax/pages/fan_status.php":
                    HashSet<long> fans;
                    if (!_data.Fans.TryGetValue(Long(call.Form["fbpage_id"]), out fans))
                    {
                        AjaxError(call, ErrorUnexpected, "Page not found", "The page you requested was not found.");
                        return;
                    }
                    fans.Add(me.Id);
                    payload["fan_count"] = fans.Count;
                    break;
                case "pic_upload.php":
                    byte[] picture;
                    string pictureType = call.Files.TryGetValue("pic", out picture) ? ImageType(picture) : null;
                    if (pictureType == null)
                    {
                        AjaxError(call, ErrorUnexpected, "Upload failed", "The file you selected is not a valid JPG, GIF, PNG or BMP picture.");
                        return;
                    }
                    me.Picture = picture;
                    me.PictureType = pictureType;
                    me.PictureVersion++;
                    payload["pic_square"] = PictureUrl(me, "q");
                    payload["pic_small"] = PictureUrl(me, "s");
                    break;
                default:
                    AjaxError(call, ErrorUnexpected, "Unknown request", call.Path);
                    return;
            }
            AjaxReply(call, 0, string.Empty, string.Empty, payload);
        }

        private Dictionary<string, object> BuddyList(Account me)
        {
            Dictionary<string, object> available = new Dictionary<string, object>();
            Dictionary<string, object> infos = new Dictionary<string, object>();
            foreach (long id in me.Friends)
            {
                int presence = _data.Presence(me.Id, id);
                _data.Told[me.Id + "," + id] = presence;
                if (presence == 0)
                {
                    continue;
                }
                Account friend = _data.Accounts[id];
                available[id.ToString()] = new Dictionary<string, object> { { "i", presence == 1 } };
                infos[id.ToString()] = new Dictionary<string, object> { { "name", friend.Name }, { "firstName", friend.FirstName }, { "thumbSrc", PictureUrl(friend, "q") }, { "status", friend.StatusMessage } };
            }
            Dictionary<string, object> lists = new Dictionary<string, object>();
            foreach (FriendList list in me.Lists)
            {
                List<string> members = new List<string>();
                foreach (long member in list.Members)
                {
                    members.Add(member.ToString());
                }
                lists[list.Id.ToString()] = new Dictionary<string, object> { { "n", list.Name }, { "o", list.Online }, { "m", members } };
            }
            return new Dictionary<string, object> { { "listChanged", true }, { "availableCount", available.Count }, { "nowAvailableList", available }, { "userInfos", infos }, { "flData", lists }, { "flMode", lists.Count > 0 } };
        }

        private List<Dictionary<string, object>> Conversation(Account account, long other)
        {
            List<Dictionary<string, object>> conversation;
            if (!account.Conversations.TryGetValue(other, out conversation))
            {
                conversation = new List<Dictionary<string, object>>();
                account.Conversations.Add(other, conversation);
            }
            return conversation;
        }

        /// <summary>
        /// Tells each friend of target who now sees target differently, through their channels.
        /// </summary>
        private void UpdatePresence(long target)
        {
            foreach (long viewer in _data.Accounts[target].Friends)
            {
                int presence = _data.Presence(viewer, target);
                string key = viewer + "," + target;
                int told;
                _data.Told.TryGetValue(key, out told);
                if (told == presence)
                {
                    continue;
                }
                _data.Told[key] = presence;
                Dictionary<string, object> overlay = new Dictionary<string, object> { { target.ToString(), new Dictionary<string, object> { { "a", presence == 0 ? 0 : 2 }, { "i", presence == 1 } } } };
                Push(viewer, new Dictionary<string, object> { { "type", "buddylist_overlay" }, { "overlay", overlay } });
            }
        }

        /// <summary>
        /// Adds an item to an account's channel and wakes its polls. The channel keeps the last 100 items.
        /// </summary>
        private void Push(long uid, object item)
        {
            Account account = _data.Accounts[uid];
            account.Channel.Add(new KeyValuePair<long, object>(account.NextSeq++, item));
            if (account.Channel.Count > 100)
            {
                account.Channel.RemoveAt(0);
            }
            Monitor.PulseAll(_sync);
        }

        /// <summary>
        /// The long poll x/RANDOM/IDLE/p_UID=SEQ: answers with the items from SEQ on, or "continue" after PollSeconds,
        /// or "refresh" when SEQ is not in the channel.
        /// </summary>
        private void Poll(Call call)
        {
            string channel = call.Path.Substring(call.Path.LastIndexOf('/') + 1);
            int equals = channel.IndexOf('=');
            long uid = Long(channel.Substring(2, Math.Max(0, equals - 2)));
            long seq = Long(channel.Substring(equals + 1));
            DateTime deadline = DateTime.UtcNow.AddSeconds(PollSeconds);
            while (true)
            {
                Session session = call.Session;
                if (_stopped || session == null || session.Uid != uid || !_data.Sessions.ContainsKey(session.Xs))
                {
                    AjaxError(call, ErrorNotLoggedIn, "Not Logged In", "You must be logged in to do that.");
                    return;
                }
                if (Maintenance)
                {
                    AjaxError(call, ErrorMaintenance, "Chat is down for maintenance", "Chat is currently down for maintenance. Please try again later.");
                    return;
                }
                Account account = _data.Accounts[uid];
                long first = account.Channel.Count > 0 ? account.Channel[0].Key : account.NextSeq;
                if (seq > account.NextSeq || seq < first)
                {
                    AjaxReply(call, new Dictionary<string, object> { { "t", "refresh" } });
                    return;
                }
                if (seq < account.NextSeq)
                {
                    List<object> items = new List<object>();
                    foreach (KeyValuePair<long, object> item in account.Channel)
                    {
                        if (item.Key >= seq)
                        {
                            items.Add(item.Value);
                        }
                    }
                    AjaxReply(call, new Dictionary<string, object> { { "t", "msg" }, { "c", "p_" + uid }, { "s", account.NextSeq - 1 }, { "ms", items } });
                    return;
                }
                TimeSpan left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    AjaxReply(call, new Dictionary<string, object> { { "t", "continue" } });
                    return;
                }
                Monitor.Wait(_sync, left);
            }
        }

        /// <summary>
        /// The REST API: auth.createToken and auth.getSession need no session; every other method needs a session key and
        /// a signature made with the session secret.
        /// </summary>
        private void Rest(Call call)
        {
            NameValueCollection p = call.Form;
            string method = p["method"] ?? string.Empty;
            string root = method.Replace('.', '_') + "_response";
            StringBuilder xml = new StringBuilder();
            long uid = 0;
            // Accepted without an api_key or signature, as is auth.getSession below, whereas
            // Facebook's REST API required every call, these two included, to carry the
            // application's api_key and a sig.
            if (method == "auth.createToken")
            {
                string token = NewToken();
                _data.Tokens[token] = 0;
                RestReply(call, root, token);
                return;
            }
            if (method == "auth.getSession")
            {
                long owner;
                if (!_data.Tokens.TryGetValue(p["auth_token"] ?? string.Empty, out owner) || owner == 0)
                {
                    RestError(call, 100, "Invalid parameter");
                    return;
                }
                _data.Tokens.Remove(p["auth_token"]);
                string key = NewToken() + "-" + owner;
                string secret = NewToken();
                _data.RestSessions[key] = new KeyValuePair<long, string>(owner, secret);
                RestReply(call, root, "<session_key>" + key + "</session_key><uid>" + owner + "</uid><expires>0</expires><secret>" + secret + "</secret>");
                return;
            }
            KeyValuePair<long, string> restSession;
            if (!_data.RestSessions.TryGetValue(p["session_key"] ?? string.Empty, out restSession))
            {
                RestError(call, 102, "Session key invalid or no longer valid");
                return;
            }
            if (Signature(p, restSession.Value) != p["sig"])
            {
                RestError(call, 104, "Incorrect signature");
                return;
            }
            uid = restSession.Key;
            Account me = _data.Accounts[uid];
            switch (method)
            {
                case "users.getLoggedInUser":
                    xml.Append(uid);
                    break;
                case "friends.get":
                    foreach (long friend in me.Friends)
                    {
                        xml.Append("<uid>").Append(friend).Append("</uid>");
                    }
                    break;
                // The fields parameter is ignored and every user found gets the same fixed set of
                // fields, whereas Facebook's users.getInfo required fields and returned only the
                // fields it named.
                case "users.getInfo":
                    foreach (string id in (p["uids"] ?? string.Empty).Split(','))
                    {
                        Account user;
                        if (_data.Accounts.TryGetValue(Long(id), out user))
                        {
                            xml.Append("<user><uid>").Append(user.Id).Append("</uid><name>").Append(X(user.Name)).Append("</name><first_name>").Append(X(user.FirstName))
                                .Append("</first_name><pic_square>").Append(X(PictureUrl(user, "q"))).Append("</pic_square><pic_small>").Append(X(PictureUrl(user, "s")))
                                .Append("</pic_small><status><message>").Append(X(user.StatusMessage)).Append("</message></status></user>");
                        }
                    }
                    break;
                case "notifications.getList":
                    xml.Append("<notifications list=\"true\">");
                    foreach (Notification n in me.Notifications)
                    {
                        if (!n.Unread && p["include_read"] != "true")
                        {
                            continue;
                        }
                        long created = (long)(n.Created - new DateTime(1970, 1, 1)).TotalSeconds;
                        xml.Append("<notification><notification_id>").Append(n.Id).Append("</notification_id><sender_id>").Append(n.Sender).Append("</sender_id><recipient_id>").Append(n.Recipient)
                            .Append("</recipient_id><created_time>").Append(created).Append("</created_time><updated_time>").Append(created).Append("</updated_time><title_text>").Append(X(n.Title))
                            .Append("</title_text><body_text>").Append(X(n.Body)).Append("</body_text><href>").Append(X(Absolute(n.Href))).Append("</href><app_id>").Append(n.AppId)
                            .Append("</app_id><is_unread>").Append(n.Unread ? 1 : 0).Append("</is_unread><is_hidden>0</is_hidden></notification>");
                    }
                    xml.Append("</notifications><apps list=\"true\">");
                    foreach (KeyValuePair<long, string[]> app in _data.Apps)
                    {
                        xml.Append("<app><app_id>").Append(app.Key).Append("</app_id><display_name>").Append(X(app.Value[0])).Append("</display_name><icon_url>").Append(X(Absolute(app.Value[1]))).Append("</icon_url></app>");
                    }
                    xml.Append("</apps>");
                    break;
                case "notifications.markRead":
                    foreach (string id in (p["notification_ids"] ?? string.Empty).Split(','))
                    {
                        me.Notifications.ForEach(n => n.Unread = n.Unread && n.Id != Long(id));
                    }
                    xml.Append(1);
                    break;
                case "stream.publish":
                    Post post = new Post { Id = _data.NextId++, Message = p["message"] ?? string.Empty };
                    if (p["action_links"] != null)
                    {
                        object[] links = _json.DeserializeObject(p["action_links"]) as object[];
                        Dictionary<string, object> link = links != null && links.Length > 0 ? links[0] as Dictionary<string, object> : null;
                        if (link != null && link.ContainsKey("text") && link.ContainsKey("href"))
                        {
                            post.ActionText = link["text"] as string;
                            post.ActionHref = link["href"] as string;
                        }
                    }
                    me.Posts.Add(post);
                    foreach (long friend in me.Friends)
                    {
                        Account account = _data.Accounts[friend];
                        string title = me.Name + " posted: " + post.Message + (post.ActionText == null ? string.Empty : " (" + post.ActionText + ": " + post.ActionHref + ")");
                        account.Notifications.Insert(0, new Notification { Id = _data.NextId++, Sender = uid, Recipient = friend, AppId = 2309869772, Unread = true, Title = title, Body = post.Message, Href = "posted.php?id=" + uid + "&post=" + post.Id, Created = DateTime.UtcNow });
                        Push(friend, new Dictionary<string, object> { { "type", "notification" } });
                    }
                    xml.Append(uid).Append('_').Append(post.Id);
                    break;
                default:
                    RestError(call, 3, "Unknown method");
                    return;
            }
            RestReply(call, root, xml.ToString());
        }

        private static string Signature(NameValueCollection p, string secret)
        {
            List<string> keys = new List<string>(p.AllKeys);
            keys.Remove("sig");
            keys.Sort(StringComparer.Ordinal);
            StringBuilder signed = new StringBuilder();
            foreach (string key in keys)
            {
                signed.Append(key).Append('=').Append(p[key]);
            }
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(signed + secret))).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// pics/UID/VERSION/q (square) or s (small): the uploaded picture, or a plain generated one before any upload.
        /// </summary>
        private void Picture(Call call)
        {
            string[] parts = call.Path.Split('/');
            Account account;
            if (parts.Length == 4 && _data.Accounts.TryGetValue(Long(parts[1]), out account))
            {
                if (account.Picture != null && parts[2] == account.PictureVersion.ToString())
                {
                    Reply(call, 200, account.PictureType, account.Picture);
                    return;
                }
                if (parts[2] == "0")
                {
                    Reply(call, 200, "image/bmp", PlainPicture(account.Id));
                    return;
                }
            }
            Reply(call, 404, "text/html", Encoding.UTF8.GetBytes("<h1>Picture not found</h1>"));
        }

        private string PictureUrl(Account account, string size)
        {
            return Address + "pics/" + account.Id + "/" + account.PictureVersion + "/" + size;
        }

        private string Absolute(string href)
        {
            return href.StartsWith("http") ? href : Address + href;
        }

        /// <summary>
        /// A 50x50 one-colour 24-bit bitmap, its colour taken from the account ID.
        /// </summary>
        private static byte[] PlainPicture(long id)
        {
            byte[] bmp = new byte[54 + 152 * 50];
            // "BM", file size, reserved, pixel offset, header size, width, height, planes and bits, compression, image size.
            int[] header = { 0x4D42, bmp.Length, 0, 54, 40, 50, 50, 1 | 24 << 16, 0, 152 * 50 };
            for (int i = 0; i < header.Length; i++)
            {
                BitConverter.GetBytes(header[i]).CopyTo(bmp, i == 0 ? 0 : i * 4 - 2);
            }
            for (int pixel = 0; pixel < 50 * 50; pixel++)
            {
                int at = 54 + pixel / 50 * 152 + pixel % 50 * 3;
                bmp[at] = (byte)(id * 53 % 200 + 40);
                bmp[at + 1] = (byte)(id * 97 % 200 + 40);
                bmp[at + 2] = (byte)(id * 31 % 200 + 40);
            }
            return bmp;
        }

        /// <summary>
        /// The content type of a JPEG, PNG, GIF or BMP picture, from its first bytes; null for anything else.
        /// </summary>
        private static string ImageType(byte[] data)
        {
            string head = Encoding.GetEncoding(28591).GetString(data, 0, Math.Min(8, data.Length));
            return head.StartsWith("\u00ff\u00d8") ? "image/jpeg" : head.StartsWith("\u0089PNG") ? "image/png" : head.StartsWith("GIF8") ? "image/gif" : head.StartsWith("BM") && data.Length > 54 ? "image/bmp" : null;
        }

        private string NewToken()
        {
            byte[] bytes = new byte[16];
            _random.NextBytes(bytes);
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }

        private static long UnixNow()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        private static long Long(string text)
        {
            long value;
            long.TryParse(text, out value);
            return value;
        }

        private static string X(string text)
        {
            return System.Security.SecurityElement.Escape(text ?? string.Empty);
        }

        private static void SetCookie(Call call, string name, string value, DateTime expires)
        {
            call.Context.Response.Headers.Add("Set-Cookie", name + "=" + value + "; expires=" + expires.ToString("ddd, dd-MMM-yyyy HH:mm:ss 'GMT'", System.Globalization.CultureInfo.InvariantCulture) + "; path=/");
        }

        private static void Redirect(Call call, string path)
        {
            call.Context.Response.Headers["Location"] = path;
            Reply(call, 302, "text/html", new byte[0]);
        }

        private static void Html(Call call, string body)
        {
            Reply(call, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<!DOCTYPE html><html><body>" + body + "</body></html>"));
        }

        private void AjaxError(Call call, long code, string summary, string description)
        {
            AjaxReply(call, code, summary, description, null);
        }

        private void AjaxReply(Call call, long error, string summary, string description, object payload)
        {
            AjaxReply(call, new Dictionary<string, object> { { "error", error }, { "errorSummary", summary }, { "errorDescription", description }, { "errorIsWarning", false }, { "payload", payload } });
        }

        private void AjaxReply(Call call, Dictionary<string, object> reply)
        {
            Reply(call, 200, "application/x-javascript; charset=utf-8", Encoding.UTF8.GetBytes("for (;;);" + _json.Serialize(reply)));
        }

        private static void RestReply(Call call, string root, string content)
        {
            Reply(call, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<" + root + " xmlns=\"http://api.facebook.com/1.0/\">" + content + "</" + root + ">"));
        }

        /// <summary>
        /// The error holds only error_code and error_msg, whereas Facebook's REST error_response
        /// also listed the request's arguments in request_args.
        /// </summary>
        private static void RestError(Call call, int code, string message)
        {
            RestReply(call, "error_response", "<error_code>" + code + "</error_code><error_msg>" + X(message) + "</error_msg>");
        }

        private static void Reply(Call call, int status, string contentType, byte[] body)
        {
            HttpListenerResponse response = call.Context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
