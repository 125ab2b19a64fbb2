/*
 * These tests check that the settings survive a save and load, that choices made in the settings
 * window are saved and shown again, and how an update download is handled. Work that touches the
 * program's statics runs on the program's thread, through OnProgramThread or RunProgram. The
 * settings window is driven by setting its combo boxes and calling btnOk_Click through reflection,
 * and Settings.Load then rereads what was saved. Files the tests put beside the program are
 * deleted in finally blocks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FacebookDiscovery.Forms;
using Xunit;

namespace FacebookDiscovery.Tests.Program
{
    /// <summary>
    /// Sharing the "FacebookStandIn" collection keeps xUnit from running these tests in parallel
    /// with the other classes in it, which use the same program thread and statics.
    /// </summary>
    [Collection("FacebookStandIn")]
    public class SettingsTests : ProgramSession
    {
        [Fact]
        public void SavedSettingsLoadBack()
        {
            OnProgramThread(() =>
            {
                // Values of several kinds are set: a string, a bool, an int, a skin name, a
                // colour, a date and a window position.
                SettingsValues saved = new SettingsValues { UserEmail = "alice@example.com", MessageSound = false, ContactImageSize = 3, AlertSkin = "Night" };
                saved.DrawColor = Color.FromArgb(10, 20, 30);
                saved.LastCacheClear = new DateTime(2020, 1, 2, 3, 4, 5);
                saved.WindowPositionData.Add(new WindowPositionDataCache { Name = "ContactList", Location = new Point(5, 6), Width = 300 });
                Settings.Values = saved;
                Settings.Save();
                // A fresh object is put in place, so Load has to rebuild the values from the saved
                // file.
                Settings.Values = new SettingsValues();

                Settings.Load();

                SettingsValues loaded = Settings.Values;
                // NotSame shows that Load made a new object instead of handing back the saved one.
                Assert.NotSame(saved, loaded);
                Assert.Equal("alice@example.com", loaded.UserEmail);
                Assert.False(loaded.MessageSound);
                Assert.Equal(3, loaded.ContactImageSize);
                Assert.Equal("Night", loaded.AlertSkin);
                Assert.Equal(Color.FromArgb(10, 20, 30), loaded.DrawColor);
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), loaded.LastCacheClear);
                WindowPositionDataCache position = Assert.Single(loaded.WindowPositionData);
                Assert.Equal(new Point(5, 6), position.Location);
                Assert.Equal(300, position.Width);
                // Height was never set, and it comes back as null.
                Assert.Null(position.Height);
            });
        }

        /// <summary>
        /// A second language beside English.ini, chosen in the settings window, is saved, and the settings
        /// window's own check boxes then read in it.
        /// </summary>
        [Fact]
        public void ChosenLanguageIsSavedAndTranslatesTheSettingsWindow()
        {
            // The language file goes into the folder that RunProgram uses as Language.Directory.
            string other = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages", "Testish.ini");
            // A [Lang] section with one key, which translates the cbAllowEmoticons box.
            File.WriteAllText(other, "[Lang]\r\ncbAllowEmoticons=Smileys\r\n");
            try
            {
                RunProgram("alice@example.com", "alice-pass", list =>
                {
                    frmSettings settings = WindowManager.ShowSettings();
                    Field<LComboBox>(settings, "cbLanguage").SelectedItem = "Testish";
                    Call(settings, "btnOk_Click", settings, EventArgs.Empty);

                    // Reloading from disk shows the choice was saved, not just held in
                    // Settings.Values.
                    Settings.Load();
                    Assert.Equal("Testish.ini", Settings.Values.Language);
                    settings = WindowManager.ShowSettings();
                    // A newly opened window reads its check box text from the chosen file.
                    Assert.Equal("Smileys", Field<LCheckBox>(settings, "cbAllowEmoticons").Text);
                    settings.Close();
                });
            }
            finally
            {
                // Deleted even if the test fails, so other tests see only the languages that were
                // there before.
                File.Delete(other);
            }
        }

        /// <summary>
        /// An alert skin chosen in the settings window is the one the window shows when it opens again.
        /// </summary>
        [Fact]
        public void ChosenAlertSkinIsShownWhenTheSettingsWindowOpensAgain()
        {
            string skin = Path.Combine(FacebookDiscoverySkin.AlertSkinDirectory, "Night.fdas");
            // A minimal skin that holds only its Name, enough for the combo box to offer "Night".
            File.WriteAllText(skin, "<AlertSkin><Name>Night</Name></AlertSkin>");
            try
            {
                RunProgram("alice@example.com", "alice-pass", list =>
                {
                    frmSettings settings = WindowManager.ShowSettings();
                    settings.cbSkin.SelectedItem = "Night";
                    Call(settings, "btnOk_Click", settings, EventArgs.Empty);

                    Settings.Load();
                    settings = WindowManager.ShowSettings();
                    // The new window selects the saved skin on opening.
                    Assert.Equal("Night", settings.cbSkin.SelectedItem);
                    settings.Close();
                });
            }
            finally
            {
                File.Delete(skin);
            }
        }

        /// <summary>
        /// An update download that failed or was cancelled is not marked to start at the next start.
        /// </summary>
        [Fact]
        public void FailedOrCancelledUpdateDownloadIsNotRunAtTheNextStart()
        {
            OnProgramThread(() =>
            {
                // The completion handler is private and static on an internal type, so it is
                // reached by reflection.
                MethodInfo completed = typeof(Settings).Assembly.GetType("FacebookDiscovery.Updates").GetMethod("updateDownloader_DownloadFileCompleted", BindingFlags.NonPublic | BindingFlags.Static);
                // The two outcomes are a failed download, with a WebException, and a cancelled
                // one, with cancelled set to true.
                foreach (AsyncCompletedEventArgs outcome in new[] { new AsyncCompletedEventArgs(new WebException("404"), false, null), new AsyncCompletedEventArgs(null, true, null) })
                {
                    // The flag is saved as false in each round, so a true after the reload could
                    // only come from the handler.
                    Settings.Values = new SettingsValues { UpdateFilePath = Path.Combine(Cache.Path, "update.exe"), UpdateFileNextRun = false };
                    Settings.Save();

                    // The handler is called with a null sender.
                    completed.Invoke(null, new object[] { null, outcome });

                    Settings.Load();
                    Assert.False(Settings.Values.UpdateFileNextRun);
                }
            });
        }

        /// <summary>
        /// An update downloaded in the last run (here a script that leaves a mark) starts at the next start in place
        /// of the program, once.
        /// </summary>
        [Fact]
        public void DownloadedUpdateStartsInPlaceOfTheProgram()
        {
            // The file is named .exe but written as a shell script, which runs here once it is
            // executable.
            string update = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe");
            OnProgramThread(() =>
            {
                // $0 is the script's own path, so the mark it leaves is update + ".ran".
                File.WriteAllText(update, "#!/bin/sh\ntouch \"$0.ran\"\n");
                // chmod makes the script runnable, so it can be started as a process.
                Process.Start("chmod", "+x " + update).WaitForExit();
                Settings.Values = new SettingsValues { UpdateFilePath = update, UpdateFileNextRun = true };
                Settings.Save();
            });

            // Program.Main runs on its own STA thread, as the program's main thread would.
            Thread main = new Thread(() => typeof(Settings).Assembly.GetType("FacebookDiscovery.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            main.IsBackground = true;
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            // Main must return within 15 s; a Main that opened the program's windows would still
            // be running.
            Assert.True(main.Join(15000), "the program started instead of the update");

            // The script can finish after Main has returned, so the test waits for its mark.
            WaitUntil(() => File.Exists(update + ".ran"), "the update to run");
            OnProgramThread(() =>
            {
                // The flag is cleared after the run, so the update starts only once.
                Settings.Load();
                Assert.False(Settings.Values.UpdateFileNextRun);
            });
            File.Delete(update);
            File.Delete(update + ".ran");
        }
    }
}
