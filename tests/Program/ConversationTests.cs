using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Facebook.Messages;
using FacebookDiscovery.IMWindows;
using Xunit;

namespace FacebookDiscovery.Tests.Program
{
    /// <summary>
    /// Conversations through IMWindowManager, between Alice (1001) in the program and Bob (1002) as a plain client.
    /// </summary>
    [Collection("FacebookStandIn")]
    public class ConversationTests : ProgramSession
    {
        [Fact]
        public void ConversationOpenedFromTheListSendsAndReceives()
        {
            FacebookClient bob = Bob();
            FacebookChatMessage atBob = null;
            bob.Messages.MessageReceived += (m, e) => atBob = m;

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                WaitForFriend(list);
                Click(list, 1, 2);
                IMWindow window = IMWindowManager.Windows.Single();
                Assert.True(window.Visible);
                Assert.Equal(1002, window.Contact.ID);

                Type(window, "Hello Bob");
                Pump(() => atBob != null, "the message at Bob");
                new SendMessage(1001, 1002, "Hi Alice :)", new long[0]).Send(bob);
                Pump(() => History(window).Contains("Hi Alice"), "the reply");
                // Emoticons become pictures unless the setting turns them off.
                Settings.Values.AllowEmoticons = false;
                new SendMessage(1001, 1002, "Bye :)", new long[0]).Send(bob);
                Pump(() => History(window).Contains("Bye"), "the second reply");

                Assert.Equal("Hello Bob", atBob.Text);
                Assert.Contains("Hello Bob", History(window));
                Assert.DoesNotContain("Hi Alice :)", History(window));
                Assert.Contains("Bye :)", History(window));
                Assert.Same(window, IMWindowManager.Windows.Single());
            });
        }

        /// <summary>
        /// The window is made without taking the focus, flashes and plays its sound through the Win32 stand-in
        /// (whose ShowWindow only reports success); the received count is the handler's last step. Opening the
        /// conversation from the list then shows that same window.
        /// </summary>
        [Fact]
        public void MessageWithNoConversationOpenOpensOne()
        {
            FacebookClient bob = Bob();

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                WaitForFriend(list);
                new SendMessage(1001, 1002, "Are you there?", new long[0]).Send(bob);
                Pump(() => Cache.Contacts.GetContactCacheItem(1002).MessagesReceived == 1, "the message handled");

                IMWindow window = IMWindowManager.Windows.Single();
                Assert.Equal(1002, window.Contact.ID);
                Assert.Contains("Are you there?", History(window));
                Click(list, 1, 2);
                Assert.Same(window, IMWindowManager.Windows.Single());
                Assert.True(window.Visible);
                // The bold name line made while the window was hidden stays bold once it shows.
                Assert.Contains(@"\b Bob (", Field<RichTextBox>(window, "txtHistory").Rtf);
            });
        }

        /// <summary>
        /// History loaded into a window with no live text yet (opened from the list), then into one that already shows
        /// the message that opened it (whose live text is put back after the history).
        /// </summary>
        [Fact]
        public void LiveMessagesFollowTheLoadedHistory()
        {
            FacebookClient bob = Bob();
            FacebookChatMessage atBob = null;
            bob.Messages.MessageReceived += (m, e) => atBob = m;

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                WaitForFriend(list);
                Click(list, 1, 2);
                Type(IMWindowManager.Windows.Single(), "before");
                Pump(() => atBob != null, "the message at Bob");
                IMWindowManager.Windows.Single().Close();
                Click(list, 1, 2);
                IMWindow window = IMWindowManager.Windows.Single();
                Pump(() => History(window).Contains("before"), "the history");
                new SendMessage(1001, 1002, "after", new long[0]).Send(bob);
                Pump(() => History(window).Contains("after"), "the live message");
                Assert.Matches(@"^Alice \([^)]*\)\nbefore\nBob \([^)]*\)\nafter$", History(window));

                window.Close();
                new SendMessage(1001, 1002, "again", new long[0]).Send(bob);
                Pump(() => IMWindowManager.Windows.Count == 1 && History(IMWindowManager.Windows[0]).Contains("after"), "the history in the new window");
                window = IMWindowManager.Windows[0];
                new SendMessage(1001, 1002, "last", new long[0]).Send(bob);
                Pump(() => History(window).Contains("last"), "the last message");
                Assert.Matches(@"\nafter\nBob \([^)]*\)\nagain\nlast$", History(window));
            });
        }

        [Fact]
        public void SlashStartsACommandUnlessDoubled()
        {
            FacebookClient bob = Bob();
            FacebookChatMessage atBob = null;
            bob.Messages.MessageReceived += (m, e) => atBob = m;

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                WaitForFriend(list);
                Click(list, 1, 2);
                IMWindow window = IMWindowManager.Windows.Single();

                Type(window, "/nosuch thing");
                Pump(() => MessageBoxes.Count == 1, "the message box");
                Type(window, "//nosuch thing");
                Pump(() => atBob != null, "the message at Bob");

                Assert.Contains("nosuch is not a known command", MessageBoxes.Single());
                Assert.Equal("/nosuch thing", atBob.Text);
            });
        }

        /// <summary>
        /// A message that comes while the window has lost the keyboard focus waits and flashes the window; taking the
        /// focus back acknowledges it and stops the flashing, and a message that comes then is read at once.
        /// </summary>
        [Fact]
        public void MessagesWaitOnlyWhileTheWindowHasNoFocus()
        {
            FacebookClient bob = Bob();

            RunProgram("alice@example.com", "alice-pass", list =>
            {
                WaitForFriend(list);
                Settings.Values.MessageAlert = false;
                Click(list, 1, 2);
                IMWindow window = IMWindowManager.Windows.Single();
                Timer flash = Field<Timer>(window, "tmrFlash");

                Call(window, "OnLostFocus", EventArgs.Empty);
                new SendMessage(1001, 1002, "away", new long[0]).Send(bob);
                Pump(() => History(window).Contains("away"), "the message while away");
                Assert.True(flash.Enabled);

                Call(window, "OnGotFocus", EventArgs.Empty);
                Assert.False(flash.Enabled);
                new SendMessage(1001, 1002, "back", new long[0]).Send(bob);
                Pump(() => History(window).Contains("back"), "the message while focused");
                Assert.False(flash.Enabled);
            });
        }

        /// <summary>
        /// Two conversations with Bob saved on close, started at the same clock time on two days of one month,
        /// are kept in two files.
        /// </summary>
        [Fact]
        public void SavedConversationsOfTwoDaysAreBothKept()
        {
            string logs = Path.Combine(Path.GetTempPath(), "fbd-logs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(logs);
            Bob();

            try
            {
                RunProgram("alice@example.com", "alice-pass", list =>
                {
                    WaitForFriend(list);
                    Settings.Values.AutomaticMessageSave = true;
                    Settings.Values.MessageLogDirectory = logs;
                    foreach (int day in new[] { 1, 2 })
                    {
                        Click(list, 1, 2);
                        IMWindow window = IMWindowManager.Windows.Single();
                        typeof(IMWindow).GetField("ConversationStarted").SetValue(window, new DateTime(2026, 3, day, 15, 5, 0));
                        Type(window, "day " + day);
                        Pump(() => History(window).Contains("day " + day), "the message of day " + day);
                        window.Close();
                    }
                });

                string[] files = Directory.GetFiles(logs, "*.rtf", SearchOption.AllDirectories);
                Assert.Equal(2, files.Length);
                Assert.Contains(files, f => File.ReadAllText(f).Contains("day 1"));
            }
            finally
            {
                Directory.Delete(logs, true);
            }
        }
    }
}
