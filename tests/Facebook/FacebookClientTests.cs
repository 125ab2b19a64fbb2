using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Facebook.Messages;
using Xunit;

namespace FacebookDiscovery.Tests.Facebook
{
    /// <summary>
    /// Each job of FacebookClient, run against the Facebook stand-in with Alice (1001) and Bob (1002), who are friends.
    /// </summary>
    [Collection("FacebookStandIn")]
    public class FacebookClientTests : StandInSession
    {
        [Fact]
        public void SignInLoadsTheUser()
        {
            // Checked without waiting, so the sign-in is already complete when Alice() returns.
            FacebookClient alice = Alice();

            Assert.Equal(ELogInProgress.SignInComplete, alice.LoginStatus);
            Assert.Equal(1001, alice.User.ID);
            Assert.Equal("Alice Archer", alice.User.Name);
            Assert.Equal(UserStatus.Online, alice.User.Status);
        }

        [Fact]
        public void SignInWithAWrongPasswordIsRefused()
        {
            Exception failure;
            // The third argument true forces a full password login instead of reusing stored
            // cookies (see StoredCookiesAreReusedUnlessAFullLoginIsForced), so the wrong password
            // actually reaches the server.
            FacebookClient client = SignIn("alice@example.com", "not-her-password", true, out failure);

            Assert.Contains("password you entered is incorrect", failure.Message);
            Assert.NotEqual(ELogInProgress.SignInComplete, client.LoginStatus);
        }

        [Fact]
        public void CancelledSignInLeavesChatAgainWithoutAFailure()
        {
            FacebookClient bob = Bob();
            Contact aliceAtBob = bob.Contacts.Find(1001);
            List<ContactStatus> seen = new List<ContactStatus>();
            // Filters to Alice's contact and locks the list, because StatusChange is raised on
            // another thread than the one polling it.
            bob.Contacts.StatusChange += c => { if (c == aliceAtBob) lock (seen) seen.Add(c.Status); };
            FacebookClient alice = NewClient("alice@example.com", "alice-pass");
            Exception failure = null;
            // The ?? records a failure even when the event passes null, so Assert.Null below
            // catches every raise.
            alice.LogInFailed += ex => failure = ex ?? new Exception();
            // Cancelled while the sign-in runs, as the window's Cancel does.
            alice.LogInProgress += progress => { if (progress == ELogInProgress.GetAPIPermissions) alice.LogOut(); };

            // The handler above calls LogOut while the sign-in is at the API-permissions step; the
            // test passes only if this ends with Bob seeing Alice offline and LogInFailed never
            // raised.
            alice.Login();
            // Waits for a recorded Offline change rather than the current status, which proves a
            // StatusChange was actually raised.
            WaitUntil(() => { lock (seen) return seen.Contains(ContactStatus.Offline); }, "Alice offline again at Bob");

            Assert.Null(failure);
            Assert.Equal(ContactStatus.Offline, aliceAtBob.Status);
        }

        [Fact]
        public void BuddyListHoldsTheOnlineFriendAndAllFriendsLoad()
        {
            // Bob signs in first so that he is online when Alice's buddy list loads; Carol (1003)
            // is never signed in.
            Bob();
            FacebookClient alice = NewClient("alice@example.com", "alice-pass");
            List<Contact> friends = null;
            alice.Contacts.LoadAllFreindsCompleted += list => friends = list;
            // Set before Login so that the full friend load runs as part of sign-in and
            // LoadAllFreindsCompleted fires.
            alice.AutoLoadAllFreindsIds = true;
            alice.Login();
            WaitUntil(() => friends != null, "all friends");

            Contact bob = alice.Contacts.Find(1002);
            // ContactList holds only online friends: Bob is its single entry, while offline Carol
            // appears only in the full list and through Find.
            Assert.Same(bob, alice.Contacts.ContactList.Single());
            Assert.Equal(ContactStatus.Online, bob.Status);
            Assert.Equal("Bob Baker", bob.Name);
            Assert.Equal(new long[] { 1002, 1003 }, friends.Select(f => f.ID).OrderBy(id => id));
            Assert.Equal("Carol Cooper", alice.Contacts.Find(1003).Name);
        }

        [Fact]
        public void SentMessageArrivesAtTheFriend()
        {
            FacebookClient alice = Alice();
            FacebookClient bob = Bob();
            FacebookChatMessage sent = null, received = null;
            alice.Messages.MessageSent += (m, e) => sent = m;
            bob.Messages.MessageReceived += (m, e) => received = m;

            // Recipient comes first and sender second: 1002 is Bob and 1001 is Alice, as the From
            // check below confirms.
            SendMessage message = new SendMessage(1002, 1001, "Hello Bob", new long[0]);
            message.Send(alice);
            WaitUntil(() => sent != null && received != null, "the message");

            // The same ID on both sides ties the sent and the received message to this one
            // SendMessage.
            Assert.Equal(message.ID, sent.ID);
            Assert.Equal("Hello Bob", received.Text);
            Assert.Equal(1001, received.From);
            Assert.Equal(message.ID, received.ID);
        }

        [Fact]
        public void MessageToAnOfflineFriendFails()
        {
            FacebookClient alice = Alice();
            MessageEventArgs failed = null;
            alice.Messages.MessageFailed += (m, e) => failed = e;

            // Carol has no client signed in, so the send fails with ContactOffline instead of
            // waiting.
            new SendMessage(1003, 1001, "Carol?", new long[0]).Send(alice);
            WaitUntil(() => failed != null, "the failure");

            Assert.Equal(EMessageFailedReason.ContactOffline, failed.FailedReason);
        }

        [Fact]
        public void TypingNoticeReachesTheFriend()
        {
            FacebookClient alice = Alice();
            FacebookClient bob = Bob();
            Contact typist = null;
            bool? typing = null;
            bob.Messages.TypingMessage += (c, t) => { typist = c; typing = t; };

            alice.Messages.SendTypingAsync(alice.Contacts.Find(1002), true);
            WaitUntil(() => typing.HasValue, "the typing notice");

            // The notice resolves to Bob's existing Contact for Alice, not to a new object.
            Assert.Same(bob.Contacts.Find(1001), typist);
            Assert.True(typing.Value);
        }

        [Fact]
        public void HistoryHoldsTheConversationUntilCleared()
        {
            FacebookClient alice = Alice();
            FacebookClient bob = Bob();
            bool received = false;
            bob.Messages.MessageReceived += (m, e) => received = true;
            new SendMessage(1002, 1001, "Remember me", new long[0]).Send(alice);
            WaitUntil(() => received, "the message");
            List<HistoryMessage> history = null;
            bob.Messages.MessageHistoryReceived += (c, list, e) => history = list;
            Contact aliceContact = bob.Contacts.Find(1001);

            bob.Messages.GetMessageHistoryAsync(aliceContact);
            WaitUntil(() => history != null, "the history");
            Assert.Equal("Remember me", history.Single().Text);
            Assert.Equal(1001, history.Single().From);

            // ClearConversationAsync raises no event the test waits for, so the outer WaitUntil
            // requests the history again on each poll until a fetch comes back empty.
            bob.Messages.ClearConversationAsync(aliceContact);
            WaitUntil(() =>
            {
                history = null;
                bob.Messages.GetMessageHistoryAsync(aliceContact);
                WaitUntil(() => history != null, "the history");
                return history.Count == 0;
            }, "the cleared history");
        }

        [Fact]
        public void FriendSeesStatusChanges()
        {
            FacebookClient alice = Alice();
            FacebookClient bob = Bob();
            Contact aliceContact = bob.Contacts.Find(1001);
            List<ContactStatus> seen = new List<ContactStatus>();
            // Records each change so that the final check can prove the order was Idle then
            // Offline, with no Online or repeated step in between.
            bob.Contacts.StatusChange += c => { if (c == aliceContact) lock (seen) seen.Add(c.Status); };

            alice.User.Status = UserStatus.Idle;
            WaitUntil(() => aliceContact.Status == ContactStatus.Idle, "idle");
            // PreviousStatus keeps the status from before the last change, which is Online here.
            Assert.Equal(ContactStatus.Online, aliceContact.PreviousStatus);
            alice.User.Status = UserStatus.Invisible;
            WaitUntil(() => aliceContact.Status == ContactStatus.Offline, "invisible");

            Assert.Equal(new List<ContactStatus> { ContactStatus.Idle, ContactStatus.Offline }, seen);
            // Offline contacts leave the buddy list, matching the single-entry list in
            // BuddyListHoldsTheOnlineFriendAndAllFriendsLoad.
            Assert.DoesNotContain(aliceContact, bob.Contacts.ContactList);
        }

        [Fact]
        public void FriendsPostBecomesANotificationThatCanBeMarkedRead()
        {
            // Bob signs in first so that he is listening before Alice posts.
            FacebookClient bob = Bob();
            FacebookClient alice = Alice();
            NotificationItem notification = null;
            List<NotificationItem> updated = null;
            bob.Notifications.NewNotificationReceived += n => notification = n;
            bob.Notifications.NotificationsUpdated += list => updated = list;

            // Alice's status post reaches Bob as a notification titled with her full name and the
            // message.
            alice.User.PublishMessageAsync("Lunch at noon?");
            WaitUntil(() => notification != null, "the notification");
            Assert.Equal("Alice Archer posted: Lunch at noon?", notification.title_text);
            Assert.Equal("1001", notification.sender_id);

            bob.Notifications.MarkAllAsReadAsync();
            // Waits until one update shows every item read, because earlier NotificationsUpdated
            // raises may still hold unread ones.
            WaitUntil(() => updated != null && updated.All(n => n.is_unread == "0"), "all read");
            // Three items: the update carries the whole notification list, not just the new post.
            Assert.Equal(3, updated.Count);
        }

        [Fact]
        public void ActionPostCarriesItsLink()
        {
            FacebookClient bob = Bob();
            FacebookClient alice = Alice();
            NotificationItem notification = null;
            bob.Notifications.NewNotificationReceived += n => notification = n;

            // The action's text and address are appended to the title in parentheses, after the
            // message, as "text: address".
            alice.User.PublishActionAsync("I've just installed it", "Download For Free", "http://www.product.example/download/");
            WaitUntil(() => notification != null, "the notification");

            Assert.Equal("Alice Archer posted: I've just installed it (Download For Free: http://www.product.example/download/)", notification.title_text);
        }

        [Fact]
        public void UploadedProfilePictureIsServedAtTheNewAddress()
        {
            FacebookClient alice = Alice();
            // Keeps the old address to show that an upload gets a new address while the old one
            // still answers.
            string before = alice.User.PicSquare;
            // The upload is served back byte for byte, so the test compares the download against
            // this exact array.
            byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 1, 2, 3, 4 };
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, png);
            bool succeeded = false;
            alice.User.ChangeProfilePictureSucceeded += () => succeeded = true;

            alice.User.ChangeProfilePictureAsync(file);
            WaitUntil(() => succeeded, "the upload");
            File.Delete(file);

            Assert.NotEqual(before, alice.User.PicSquare);
            Assert.Equal(png, new WebClient().DownloadData(alice.User.PicSquare));
            // The old address still serves the earlier picture, which is checked only by its first
            // byte.
            Assert.Equal((byte)'B', new WebClient().DownloadData(before)[0]);
        }

        [Fact]
        public void PictureThatIsNoImageIsRefusedWithTheServersReason()
        {
            FacebookClient alice = Alice();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            // Text inside a .jpg file: the extension alone does not pass, and the server's refusal
            // text reaches ChangeProfilePictureFailed.
            File.WriteAllText(file, "not a picture");
            string reason = null;
            alice.User.ChangeProfilePictureFailed += r => reason = r;

            alice.User.ChangeProfilePictureAsync(file);
            WaitUntil(() => reason != null, "the failure");
            File.Delete(file);

            Assert.Contains("not a valid", reason);
        }

        [Fact]
        public void OfflineFriendListHidesTheUserUntilTheFriendMovesToAnOnlineList()
        {
            FacebookClient bob = Bob();
            FacebookClient alice = Alice();
            Contact aliceSeenByBob = bob.Contacts.Find(1001);
            // Alice's friend lists are loaded with the sign-in; Bob must start in Close friends
            // for the hiding step to apply to him.
            FriendListItem close = alice.FriendLists.List.Single(l => l.Name == "Close friends");
            FriendListItem work = alice.FriendLists.List.Single(l => l.Name == "Work");
            Contact bobContact = alice.Contacts.Find(1002);
            Assert.Same(close, bobContact.FriendList);
            WaitUntil(() => aliceSeenByBob.Status == ContactStatus.Online, "alice online");

            // Turning the list offline locally has no effect until PostOnlineToServerAsync sends
            // it; after that, Presence hides Alice from every member, Bob included.
            close.Online = false;
            close.PostOnlineToServerAsync(alice);
            WaitUntil(() => aliceSeenByBob.Status == ContactStatus.Offline, "alice hidden");

            // Moving Bob out of the offline list ends the hiding; Work has to be an online list
            // for Alice to reappear.
            bobContact.MoveGroup(close, work, true, true);
            WaitUntil(() => aliceSeenByBob.Status == ContactStatus.Online, "alice visible again");
            Assert.Same(work, bobContact.FriendList);
        }

        [Fact]
        public void StoredCookiesAreReusedUnlessAFullLoginIsForced()
        {
            FacebookClient first = Alice();
            bool loggedOut = false;
            first.LoggedOut += () => loggedOut = true;
            // Ends the client side only: LoggedOut stays unraised, and the server session with its
            // xs cookie survives for the next sign-in.
            first.LogOut();
            Exception failure;

            FacebookClient reused = SignIn("alice@example.com", "alice-pass", false, out failure);
            // false reuses the stored cookies; true forces a fresh password login, which creates a
            // new session with a new xs.
            FacebookClient forced = SignIn("alice@example.com", "alice-pass", true, out failure);

            Assert.Equal(first.Cookies["xs"], reused.Cookies["xs"]);
            Assert.NotEqual(first.Cookies["xs"], forced.Cookies["xs"]);
            Assert.Equal(ELogInProgress.SignInComplete, reused.LoginStatus);
            Assert.False(loggedOut);
        }

        [Fact]
        public void ServerSideLogOutRaisesLoggedOut()
        {
            FacebookClient alice = Alice();
            bool loggedOut = false;
            alice.LoggedOut += () => loggedOut = true;

            // Logs out as a browser would, with the client's cookies and without following the
            // redirect; nothing is called on the client, so it has to notice the lost session on
            // its own.
            HttpWebRequest browser = (HttpWebRequest)WebRequest.Create(Server.Address + "logout.php");
            browser.Headers[HttpRequestHeader.Cookie] = alice.Cookies.ToString();
            browser.AllowAutoRedirect = false;
            browser.GetResponse().Close();
            WaitUntil(() => loggedOut, "LoggedOut");

            // ForcedLogOut separates this case from a LogOut the client asked for.
            Assert.Equal(UserStatus.ForcedLogOut, alice.User.Status);
        }

        [Fact]
        public void MessageSentDuringMaintenanceFailsWithMaintenance()
        {
            FacebookClient alice = Alice();
            // Bob is signed in, so the maintenance flag is the only reason left for the failure,
            // not an offline recipient.
            Bob();
            MessageEventArgs failed = null;
            alice.Messages.MessageFailed += (m, e) => failed = e;

            Server.Maintenance = true;
            new SendMessage(1002, 1001, "Anyone there?", new long[0]).Send(alice);
            WaitUntil(() => failed != null, "the failure");

            Assert.Equal(EMessageFailedReason.Maintenance, failed.FailedReason);
        }

        [Fact]
        public void CookieHandlerKeepsSetCookiesWithExpiresAndDropsDeletedOnes()
        {
            CookieHandler cookies = new CookieHandler();
            // Signs in by hand so that CookieHandler sees the raw Set-Cookie headers; following
            // the redirect would return the next response instead, and these cookies would not
            // reach Parse.
            HttpWebRequest login = (HttpWebRequest)WebRequest.Create(Server.Address + "login.php?login_attempt=1");
            login.Method = "POST";
            login.ContentType = "application/x-www-form-urlencoded";
            login.AllowAutoRedirect = false;
            using (StreamWriter writer = new StreamWriter(login.GetRequestStream()))
            {
                writer.Write("email=bob%40example.com&pass=bob-pass");
            }
            using (HttpWebResponse response = (HttpWebResponse)login.GetResponse())
            {
                cookies.Parse(response);
            }
            Assert.Equal(1002, cookies.GetLong("c_user"));
            Assert.Equal(32, cookies["xs"].Length);
            Assert.StartsWith("Tg", cookies["lu"]);

            HttpWebRequest logout = (HttpWebRequest)WebRequest.Create(Server.Address + "logout.php");
            logout.Headers[HttpRequestHeader.Cookie] = cookies.ToString();
            logout.AllowAutoRedirect = false;
            using (HttpWebResponse response = (HttpWebResponse)logout.GetResponse())
            {
                // The logout response removes c_user and xs; Parse drops those and keeps lu, which
                // logout leaves alone.
                cookies.Parse(response);
            }

            Assert.Equal(new[] { "lu" }, cookies.Cookies.Keys);
        }

        [Fact]
        public void CookieHandlerKeepsEqualsSignsInValues()
        {
            // Binding to port 0 lets the system pick a free port, which the HttpListener takes
            // over once the probe stops.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add(address);
            server.Start();
            try
            {
                // Answers exactly one request, with a cookie value that ends in '=' padding; Parse
                // must split each cookie only at its first '=' to keep that padding.
                server.BeginGetContext(result =>
                {
                    HttpListenerContext context = server.EndGetContext(result);
                    context.Response.Headers.Add("Set-Cookie", "datr=YWJjZA==; expires=Tue, 01-Jan-2030 00:00:00 GMT; path=/");
                    context.Response.Close();
                }, null);
                CookieHandler cookies = new CookieHandler();
                using (HttpWebResponse response = (HttpWebResponse)WebRequest.Create(address).GetResponse())
                {
                    cookies.Parse(response);
                }

                Assert.Equal("YWJjZA==", cookies["datr"]);
            }
            finally
            {
                server.Close();
            }
        }
    }

    public class UnixTimeTests
    {
        [Fact]
        public void ReadsSecondsOrMillisecondsSince1970AsLocalTime()
        {
            // One day after the epoch, converted to local time because FromUnixTimestamp returns
            // local time.
            DateTime day = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();

            // 86400 read as seconds (true) and 86400000 read as milliseconds (false) both give
            // this same instant.
            Assert.Equal(day, FacebookDiscovery.Facebook.Unix.Time.FromUnixTimestamp(86400, true));
            Assert.Equal(day, FacebookDiscovery.Facebook.Unix.Time.FromUnixTimestamp(86400000, false));
        }
    }
}
