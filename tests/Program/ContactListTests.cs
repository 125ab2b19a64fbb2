using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Forms;
using FacebookDiscovery.IMWindows;
using Xunit;

namespace FacebookDiscovery.Tests.Program
{
    /// <summary>
    /// The contact list's jobs, with Alice (1001) in the program; her friends are Bob (1002, a plain client
    /// here) and Carol (1003), and Dave (1004) is no friend of hers.
    /// </summary>
    [Collection("FacebookStandIn")]
    public class ContactListTests : ProgramSession
    {
        /// <summary>
        /// Rows are found by height: row n starts at y = 1 + (n - 1) × ItemHeight, and Click
        /// returns null where no row lies.
        /// </summary>
        [Fact]
        public void RememberedUserIsSignedInAndSeesTheOnlineFriend()
        {
            // Bob's client is online before the program starts, so he is in Alice's first list.
            FacebookClient bob = Bob();

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                WaitForFriend(list);
                // A single press at y = 1 selects the first row, and Click returns the name of the
                // selected contact.
                Assert.Equal("Bob Baker", Click(list, 1, 1));
                // With an ItemHeight of 40 this gives y = 41, the top of the second row.
                int second = 1 + list._contactListView.ItemHeight;
                // Carol is not signed in yet, so the second row is empty.
                Assert.Null(Click(list, second, 1));

                // Friends signing in and out show at once, without waiting for the buddy list reload.
                SignIn("carol@example.com", "carol-pass");
                Pump(() => Click(list, second, 1) == "Carol Cooper", "Carol in the list");
                bob.LogOut();
                Pump(() => Click(list, second, 1) == null, "Bob gone from the list");
                // With Bob gone, Carol moves up into the first row.
                Assert.Equal("Carol Cooper", Click(list, 1, 1));

                // The first list of all friends only fills the contact cache: nobody is announced.
                Pump(() => !Cache.Contacts.ContactContainer.IsFirstTimeList, "the first friends list");
                // The cache holds every friend, offline ones included, so the IDs are sorted
                // before they are compared.
                Assert.Equal(new long[] { 1002, 1003 }, Cache.Contacts.ContactList.Select(c => c.ID).OrderBy(id => id));
                // No frmContactListNotify is open, so no announcement was made for the first list.
                Assert.Empty(Application.OpenForms.OfType<frmContactListNotify>());
            });
        }

        /// <summary>
        /// Bob, in Alice's list "Close friends" at the stand-in, signs in after her, and she moves him to "Work"
        /// from his row's menu.
        /// </summary>
        [Fact]
        public void MoveToPutsTheFriendInTheChosenListAtTheStandIn()
        {
            RunProgram("alice@example.com", "alice-pass", list =>
            {
                // Sign-in must be complete first, so that Bob's sign-in arrives as a live change
                // to a finished list.
                Pump(() => list.Client != null && list.Client.LoginStatus == ELogInProgress.SignInComplete, "the sign-in");
                Bob();
                WaitForFriend(list);
                // The right press at y = 1 targets Bob's row and fills moveToMenuItem with Alice's
                // lists.
                Call(list._contactListView, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 5, 1, 0));
                ToolStripItemCollection lists = Field<ToolStripMenuItem>(list, "moveToMenuItem").DropDownItems;
                // The first item is the list Bob is in now, and it is checked.
                Assert.True(((ToolStripMenuItem)lists[0]).Checked && lists[0].Text == "Close friends");
                // The second item is "Work", the list he is moved to.
                lists[1].PerformClick();
                Field<ContextMenuStrip>(list, "contactListContextMenu").Close();

                Contact bob = list.Client.Contacts.Find(1002);
                // Bob's FriendList only changes when the contacts are reloaded, so each pump
                // reloads before it checks.
                Pump(() => { list.Client.Contacts.Reload(); return bob.FriendList.Name == "Work"; }, "Bob in Work at the stand-in");
            });
        }

        /// <summary>
        /// An empty share is shown to be ignored by the count: Bob must end with exactly one
        /// notification.
        /// </summary>
        [Fact]
        public void SharedTextReachesFriendsAndAnEmptyShareIsIgnored()
        {
            FacebookClient bob = Bob();
            List<string> atBob = new List<string>();
            // The handler can run off the test's thread, so atBob is locked here and wherever it
            // is read.
            bob.Notifications.NewNotificationReceived += n => { lock (atBob) atBob.Add(n.title_text); };

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                WaitForFriend(list);
                ShareBox box = Field<ShareBox>(list, "_shareBox");
                ShareBox2 editor = Field<ShareBox2>(box, "expandedShareBox");
                // A left click on the collapsed share box shows the expanded editor.
                box.OnClick(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Assert.True(editor.Visible);

                // A share made only of spaces is the empty case.
                Field<TextBox>(editor, "shareTextBox").Text = "  ";
                Call(editor, "shareLabel_Click", editor, EventArgs.Empty);
                // The box is clicked again so that the editor is shown before the real share.
                box.OnClick(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Field<TextBox>(editor, "shareTextBox").Text = "Lunch at noon?";
                Call(editor, "shareLabel_Click", editor, EventArgs.Empty);

                Pump(() => { lock (atBob) return atBob.Count > 0; }, "the notification at Bob");
                // Single fails if the blank share had also produced a notification.
                Assert.Equal("Alice Archer posted: Lunch at noon?", atBob.Single());
                // The share box now shows the shared text in place of its own status.
                Assert.Equal("Lunch at noon?", box.WhatsOnMindOverride);
            });
        }

        /// <summary>
        /// The open friend manager (listing an old friend, 1099, from the contact cache) closes when the server signs
        /// Alice out, though LoggedOut comes on the client's channel thread (here a thread of the test's).
        /// </summary>
        [Fact]
        public void FriendManagerClosesWhenTheServerSignsOutOffTheProgramsThread()
        {
            // IsFirstTimeList false marks this as an earlier session, so the cached 1099 is taken
            // as a known friend.
            ContactCacheContainer lastTime = new ContactCacheContainer { IsFirstTimeList = false };
            lastTime.Contacts.Add(new ContactCacheItem(1099) { Name = "Old Friend", LastSeen = new DateTime(2020, 1, 2) });

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                // The wait lasts until 1099 is loaded into the cache, so the manager has it to
                // list.
                Pump(() => list.Client != null && list.Client.LoginStatus == ELogInProgress.SignInComplete && Cache.Contacts.ContactList.Any(c => c.ID == 1099), "the sign-in and the cached friends");
                Call(list, "contactListManagerToolStripMenuItem_Click", list, EventArgs.Empty);
                frmContactListManager manager = Application.OpenForms.OfType<frmContactListManager>().Single();
                Exception offThread = null;
                // This thread stands in for the client's channel thread, so LoggedOut is raised
                // away from the program's thread.
                Thread channel = new Thread(() =>
                {
                    try
                    {
                        // OnForcedLogOut is the path a server sign-out takes, and it raises
                        // LoggedOut on the calling thread.
                        Call(list.Client, "OnForcedLogOut");
                    }
                    catch (Exception ex)
                    {
                        // The exception is kept and asserted on the program's thread, because an
                        // unhandled exception on a plain thread would end the process.
                        offThread = ex;
                    }
                });
                // As under a debugger: a handle touched off its own thread throws.
                bool check = Control.CheckForIllegalCrossThreadCalls;
                // With this check on, any handle the LoggedOut handlers touch directly from the
                // channel thread throws, and the throw lands in offThread.
                Control.CheckForIllegalCrossThreadCalls = true;
                try
                {
                    channel.Start();
                    // The wait pumps events instead of joining the thread, so work the handlers
                    // marshal to the program's thread can run and let the channel thread end.
                    Pump(() => !channel.IsAlive, "LoggedOut raised");
                }
                finally
                {
                    // The earlier value is restored even on failure, so later tests keep their own
                    // setting.
                    Control.CheckForIllegalCrossThreadCalls = check;
                }
                Assert.Null(offThread);
                // The close and the sign-out come through the program's own thread.
                Pump(() => manager.IsDisposed && list.Client == null, "the manager closed and Alice signed out");
            }, () =>
            {
                // The cache file is named after Alice's ID, 1001.
                using (StreamWriter file = new StreamWriter(Cache.Path + "\\1001.Contacts"))
                {
                    new XmlSerializer(typeof(ContactCacheContainer)).Serialize(file, lastTime);
                }
            });
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheServersReason()
        {
            // RunProgram stores this password, so the list's own sign-in uses it.
            RunProgram("alice@example.com", "not-her-password", list =>
            {
                // The refusal comes as a message box, which ProgramSession's timer records and
                // closes.
                Pump(() => MessageBoxes.Count > 0, "the message box");

                Assert.Contains("Logging into Facebook failed", MessageBoxes.Single());
                Assert.Contains("password you entered is incorrect", MessageBoxes.Single());
                // After a failed sign-in the list keeps no client.
                Assert.Null(list.Client);
            });
        }

        [Fact]
        public void StatusCommandsTypedInAConversationChangeWhatTheFriendSees()
        {
            FacebookClient bob = Bob();
            Contact aliceAtBob = null;

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                WaitForFriend(list);
                // A double press on the first row opens the conversation with Bob.
                Click(list, 1, 2);
                IMWindow window = IMWindowManager.Windows.Single();
                // This is Alice as Bob's client sees her, and each status change is checked
                // through it.
                aliceAtBob = bob.Contacts.Find(1001);

                Type(window, "/idle");
                Pump(() => aliceAtBob.Status == ContactStatus.Idle, "idle");
                Type(window, "/invisible");
                // Invisible shows to Bob as Offline.
                Pump(() => aliceAtBob.Status == ContactStatus.Offline, "invisible");
                Type(window, "/online");
                Pump(() => aliceAtBob.Status == ContactStatus.Online, "online again");

                // No box means each command was known and ran without an error.
                Assert.Empty(MessageBoxes);
                // Commands go to the program, not into the conversation, so no "/" reaches the
                // history.
                Assert.DoesNotContain("/", History(window));
            });
        }

        /// <summary>
        /// Since the last sign-in Bob was added, Carol came back after being removed, an old friend (1099) was
        /// removed, and Dave's removal was announced already.
        /// </summary>
        [Fact]
        public void FriendsRemovedAndAddedSinceTheLastSignInAreAnnouncedOnce()
        {
            ContactCacheContainer lastTime = new ContactCacheContainer { IsFirstTimeList = false };
            lastTime.Contacts.Add(new ContactCacheItem(1003) { Name = "Carol Cooper", HasDeleted = true, NotifyDeleted = true });
            lastTime.Contacts.Add(new ContactCacheItem(1004) { Name = "Dave Dunn", HasDeleted = true, NotifyDeleted = true });
            lastTime.Contacts.Add(new ContactCacheItem(1099) { Name = "Old Friend" });

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                // Bob's add, Carol's add and 1099's removal make three announcements.
                Pump(() => Application.OpenForms.OfType<frmContactListNotify>().Count() >= 3, "the announcements");

                // Exactly three, so Dave's removal is not announced a second time.
                Assert.Equal(3, Application.OpenForms.OfType<frmContactListNotify>().Count());
                ContactCacheItem bob = Cache.Contacts.GetContactCacheItem(1002), carol = Cache.Contacts.GetContactCacheItem(1003);
                ContactCacheItem dave = Cache.Contacts.GetContactCacheItem(1004), old = Cache.Contacts.GetContactCacheItem(1099);
                Assert.True(bob.IsNew && bob.NotifyNew && bob.Name == "Bob Baker");
                // Carol's return clears both of her removal flags.
                Assert.True(carol.IsNew && carol.NotifyNew && !carol.HasDeleted && !carol.NotifyDeleted);
                Assert.True(old.HasDeleted && old.NotifyDeleted);
                Assert.True(dave.HasDeleted && dave.NotifyDeleted);
                // The file is read back to show that the new flags were saved, not just held in
                // memory.
                using (StreamReader saved = new StreamReader(Cache.Path + "\\1001.Contacts"))
                {
                    ContactCacheContainer stored = (ContactCacheContainer)new XmlSerializer(typeof(ContactCacheContainer)).Deserialize(saved);
                    Assert.True(stored.Contacts.Single(c => c.ID == 1003).NotifyNew);
                    Assert.True(stored.Contacts.Single(c => c.ID == 1099).NotifyDeleted);
                }
            }, () =>
            {
                // Set here because RunProgram assigns fresh settings before beforeStart; set any
                // earlier, it would be replaced.
                Settings.Values.NotifyNew = true;
                using (StreamWriter file = new StreamWriter(Cache.Path + "\\1001.Contacts"))
                {
                    new XmlSerializer(typeof(ContactCacheContainer)).Serialize(file, lastTime);
                }
            });
        }
    }
}
