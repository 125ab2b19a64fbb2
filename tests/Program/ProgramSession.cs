using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Forms;
using FacebookDiscovery.IMWindows;
using FacebookDiscovery.Tests.Facebook;
using Xunit;

namespace FacebookDiscovery.Tests.Program
{
    /// <summary>
    /// The program started as Program.Main starts it, against the Facebook stand-in. Its windows, timers and
    /// statics outlive a test, so one thread makes and pumps every window of every test; message boxes are
    /// answered (and their texts kept) so that nothing waits for a user.
    /// </summary>
    public abstract class ProgramSession : StandInSession
    {
        private static readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private static ExceptionDispatchInfo _uiFailure;
        private static bool _stuck;

        /// <summary>
        /// The texts of the message boxes shown during the test.
        /// </summary>
        protected static readonly List<string> MessageBoxes = new List<string>();

        static ProgramSession()
        {
            // tests/run gives a fresh data folder; a bare dotnet test gets one here, before Cache.Path is read.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_DATA_HOME")))
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "fbd-tests-" + Guid.NewGuid().ToString("N")));
            }
            Thread thread = new Thread(() => { foreach (Action work in _work.GetConsumingEnumerable()) work(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            _work.Add(StartProgram);
        }

        /// <summary>
        /// Program.Main's steps up to the first window (less the registry and picture clean-ups; the server
        /// address comes from StandInSession), then the message box answerer.
        /// </summary>
        private static void StartProgram()
        {
            Application.ThreadException += (sender, e) => _uiFailure = ExceptionDispatchInfo.Capture(e.Exception);
            Cache.EnsurePath();
            Settings.Load();
            FacebookDiscoverySkin.Load();
            System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer();
            answerer.Interval = 50;
            answerer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    MessageBoxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            answerer.Start();
        }

        /// <summary>
        /// Runs the program signed in with the remembered email and password (the contact list signs in by
        /// itself), on the program's thread, with beforeStart run first; afterwards signs out as the program
        /// does and closes every window.
        /// </summary>
        protected static void RunProgram(string email, string password, Action<frmContactList> test, Action beforeStart = null)
        {
            OnProgramThread(() =>
            {
                MessageBoxes.Clear();
                foreach (string file in Directory.GetFiles(Cache.Path))
                {
                    File.Delete(file);
                }
                // No update check: it would leave 127.0.0.1.
                Settings.Values = new SettingsValues { UpdateMethod = 2, UserEmail = email, UserPassword = Encrypt.EncryptString(password, email) };
                Language.Directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
                Language.File = Settings.Values.Language;
                beforeStart?.Invoke();
                List<Command> commands = Commands.RegisteredCommands.ToList();
                frmContactList list = new frmContactList();
                try
                {
                    list.Show();
                    test(list);
                }
                finally
                {
                    Call(list, "LogOut");
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != list && f.Visible).ToArray())
                    {
                        form.Close();
                    }
                    list.Dispose();
                    foreach (Command command in Commands.RegisteredCommands.Except(commands).ToArray())
                    {
                        Commands.Deregister(command);
                    }
                }
            });
        }

        /// <summary>
        /// Runs body on the program's thread, failing after a minute if the thread is stuck.
        /// </summary>
        protected static void OnProgramThread(Action body)
        {
            Assert.False(_stuck, "the program's thread is stuck since an earlier test");
            ExceptionDispatchInfo failure = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            _work.Add(() =>
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    failure = ExceptionDispatchInfo.Capture(ex);
                }
                finally
                {
                    done.Set();
                }
            });
            _stuck = !done.Wait(60000);
            Assert.False(_stuck, "the program's thread is stuck");
            failure?.Throw();
        }

        /// <summary>
        /// Pumps the program's events until condition holds, failing after 15 s or on an exception the program
        /// left unhandled. Mono drops the exceptions of BeginInvoke'd handlers, so tests check a handler's last step.
        /// </summary>
        protected static void Pump(Func<bool> condition, string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(15);
            while (true)
            {
                Application.DoEvents();
                ExceptionDispatchInfo failure = Interlocked.Exchange(ref _uiFailure, null);
                failure?.Throw();
                if (condition())
                    return;
                Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Pumps until the contact list has signed in and shows a friend (the list fills before sign-in ends).
        /// </summary>
        protected static void WaitForFriend(frmContactList list)
        {
            Pump(() => list.Client != null && list.Client.LoginStatus == ELogInProgress.SignInComplete && Click(list, 1, 1) != null, "a friend in the signed-in list");
        }

        /// <summary>
        /// Presses the mouse clicks times on the contact list row at y; returns the row's contact's name.
        /// </summary>
        protected static string Click(frmContactList list, int y, int clicks)
        {
            Call(list._contactListView, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, clicks, 5, y, 0));
            return list._contactListView.SelectedItem == null ? null : list._contactListView.SelectedItem.Contact.Name;
        }

        /// <summary>
        /// Types text into a conversation's input box and presses Enter (the box's key-down).
        /// </summary>
        internal static void Type(IMWindow window, string text)
        {
            TextBox input = Field<TextBox>(window, "txtInput");
            input.Text = text;
            Call(input, "OnKeyDown", new KeyEventArgs(Keys.Return));
        }

        /// <summary>
        /// The text of a conversation's history.
        /// </summary>
        internal static string History(IMWindow window)
        {
            return Field<RichTextBox>(window, "txtHistory").Text;
        }

        protected static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        protected static void Call(object owner, string name, params object[] args)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(owner, args);
                    }
                    catch (TargetInvocationException ex)
                    {
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                    return;
                }
            }
            throw new MissingMethodException(owner.GetType().Name, name);
        }
    }
}
