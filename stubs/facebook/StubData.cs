// Stand-in for Facebook's servers: the accounts, friendships, friend lists, notifications, applications and pages
// it serves, read from facebook-data.xml, with the state the running stand-in adds to them.
using System;
using System.Collections.Generic;
using System.Xml;

namespace FacebookStub
{
    /// <summary>
    /// A Facebook account and everything the stand-in keeps for it.
    /// </summary>
    public class Account
    {
        public long Id;
        public string Email;
        public string Password;
        public string Name;
        public string FirstName;
        public string StatusMessage;
        public readonly HashSet<long> Friends = new HashSet<long>();
        public readonly List<FriendList> Lists = new List<FriendList>();
        public readonly List<Notification> Notifications = new List<Notification>();
        public readonly List<Post> Posts = new List<Post>();
        /// <summary>The uploaded profile picture; null until the first upload.</summary>
        public byte[] Picture;
        public string PictureType;
        public int PictureVersion;
        /// <summary>The chat channel: items waiting for the account's long polls.</summary>
        public readonly List<KeyValuePair<long, object>> Channel = new List<KeyValuePair<long, object>>();
        public long NextSeq = 1;
        /// <summary>Conversations by the other account's ID, as this account sees them.</summary>
        public readonly Dictionary<long, List<Dictionary<string, object>>> Conversations = new Dictionary<long, List<Dictionary<string, object>>>();
        /// <summary>Unread message counts of the open chat tabs, by the other account's ID.</summary>
        public readonly Dictionary<long, int> OpenTabs = new Dictionary<long, int>();
    }

    /// <summary>
    /// A friend list; when Online is false its owner appears offline in chat to the members.
    /// </summary>
    public class FriendList
    {
        public long Id;
        public long Owner;
        public string Name;
        public bool Online;
        public readonly HashSet<long> Members = new HashSet<long>();
    }

    public class Notification
    {
        public long Id;
        public long Sender;
        public long Recipient;
        public long AppId;
        public bool Unread;
        public string Title;
        public string Body;
        public string Href;
        public DateTime Created;
    }

    public class Post
    {
        public long Id;
        public string Message;
        public string ActionText;
        public string ActionHref;
    }

    /// <summary>
    /// A signed-in web session (the c_user and xs cookies) with its form tokens and chat presence.
    /// </summary>
    public class Session
    {
        public string Xs;
        public long Uid;
        public string PostFormId;
        public string Dtsg;
        /// <summary>0 not in chat, 1 invisible, 2 idle, 3 online.</summary>
        public int Chat = 3;
    }

    /// <summary>
    /// Everything the stand-in knows.
    /// </summary>
    public class StubData
    {
        public readonly Dictionary<long, Account> Accounts = new Dictionary<long, Account>();
        public readonly Dictionary<long, string[]> Apps = new Dictionary<long, string[]>();
        public readonly Dictionary<long, string> Pages = new Dictionary<long, string>();
        public readonly Dictionary<long, HashSet<long>> Fans = new Dictionary<long, HashSet<long>>();
        public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        /// <summary>REST auth tokens and the account that authorised each (0 until authorised).</summary>
        public readonly Dictionary<string, long> Tokens = new Dictionary<string, long>();
        /// <summary>REST sessions: key to (uid, secret).</summary>
        public readonly Dictionary<string, KeyValuePair<long, string>> RestSessions = new Dictionary<string, KeyValuePair<long, string>>();
        /// <summary>The presence each account was last told about each friend: [viewer, friend] to 0 offline, 1 idle, 2 online.</summary>
        public readonly Dictionary<string, int> Told = new Dictionary<string, int>();
        public long NextId = 100000;

        public static StubData Load(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            StubData data = new StubData();
            foreach (XmlElement e in document.DocumentElement.SelectNodes("account"))
            {
                Account account = new Account { Id = Long(e, "id"), Email = e.GetAttribute("email"), Password = e.GetAttribute("password"), Name = e.GetAttribute("name"), FirstName = e.GetAttribute("first"), StatusMessage = e.GetAttribute("status") };
                data.Accounts.Add(account.Id, account);
            }
            foreach (XmlElement e in document.DocumentElement.SelectNodes("friends"))
            {
                data.Accounts[Long(e, "a")].Friends.Add(Long(e, "b"));
                data.Accounts[Long(e, "b")].Friends.Add(Long(e, "a"));
            }
            foreach (XmlElement e in document.DocumentElement.SelectNodes("friendlist"))
            {
                FriendList list = new FriendList { Id = Long(e, "id"), Owner = Long(e, "owner"), Name = e.GetAttribute("name"), Online = e.GetAttribute("online") == "true" };
                foreach (string member in e.GetAttribute("members").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    list.Members.Add(long.Parse(member));
                }
                data.Accounts[list.Owner].Lists.Add(list);
            }
            foreach (XmlElement e in document.DocumentElement.SelectNodes("app"))
            {
                data.Apps.Add(Long(e, "id"), new[] { e.GetAttribute("name"), e.GetAttribute("icon") });
            }
            foreach (XmlElement e in document.DocumentElement.SelectNodes("notification"))
            {
                data.Accounts[Long(e, "to")].Notifications.Add(new Notification { Id = Long(e, "id"), Recipient = Long(e, "to"), Sender = Long(e, "from"), AppId = Long(e, "app"), Unread = e.GetAttribute("unread") == "true", Title = e.GetAttribute("title"), Body = e.GetAttribute("body"), Href = e.GetAttribute("href"), Created = DateTime.UtcNow.AddHours(-1) });
            }
            foreach (XmlElement e in document.DocumentElement.SelectNodes("page"))
            {
                data.Pages.Add(Long(e, "id"), e.GetAttribute("name"));
                data.Fans.Add(Long(e, "id"), new HashSet<long>());
            }
            return data;
        }

        private static long Long(XmlElement e, string name)
        {
            return long.Parse(e.GetAttribute(name));
        }

        public Account FindEmail(string email)
        {
            foreach (Account account in Accounts.Values)
            {
                if (string.Equals(account.Email, email, StringComparison.OrdinalIgnoreCase))
                {
                    return account;
                }
            }
            return null;
        }

        /// <summary>
        /// How viewer sees target in chat: 0 offline, 1 idle, 2 online. Only friends see each other, and a friend list
        /// of target that is offline hides target from its members.
        /// </summary>
        public int Presence(long viewer, long target)
        {
            Account account = Accounts[target];
            if (!account.Friends.Contains(viewer))
            {
                return 0;
            }
            foreach (FriendList list in account.Lists)
            {
                if (!list.Online && list.Members.Contains(viewer))
                {
                    return 0;
                }
            }
            int chat = 0;
            foreach (Session session in Sessions.Values)
            {
                if (session.Uid == target)
                {
                    chat = Math.Max(chat, session.Chat);
                }
            }
            return chat == 3 ? 2 : chat == 2 ? 1 : 0;
        }
    }
}
