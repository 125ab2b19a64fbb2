/*
 * Checks how Language.T picks a text from .ini files in a temporary folder, and that changing
 * Language.File retexts the L controls that are still alive. Each fact writes English.ini and
 * Deutsch.ini anew and chooses Deutsch.ini.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FacebookDiscovery.Forms;
using Xunit;

namespace FacebookDiscovery.Tests.Forms
{
    /// <summary>
    /// Language.T through the Win32 stand-in: the chosen .ini first, English.ini second, the
    /// default text last. Language joins Directory and File with a backslash.
    /// </summary>
    public class LanguageTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "lang-" + Guid.NewGuid().ToString("N"));

        public LanguageTests()
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "English.ini"),
                "[Lang]\r\nbtnLogin=Log in\r\nlblStatus=Status\r\n");
            // Deutsch.ini holds btnLogin in a section other than Lang, then a comment line, then
            // in Lang a value with spaces round "=" and in quotes with a trailing space.
            File.WriteAllText(Path.Combine(_dir, "Deutsch.ini"),
                "[Other]\r\nbtnLogin=Falsch\r\n\r\n; comment\r\n[Lang]\r\nbtnLogin = \"Anmelden \"\r\n");
            Language.Directory = _dir;
            Language.File = "Deutsch.ini";
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void T_ReadsKeyFromChosenLanguageSection()
        {
            // The Other section is not read, the quotes are dropped and the space inside them is
            // kept.
            Assert.Equal("Anmelden ", Language.T("Lang", "btnLogin", "x"));
        }

        [Fact]
        public void T_FallsBackToEnglishForMissingKey()
        {
            // lblStatus exists only in English.ini, so the lookup falls through to it.
            Assert.Equal("Status", Language.T("Lang", "lblStatus", "x"));
        }

        [Fact]
        public void T_ReturnsDefaultWhenNoFileHasKey()
        {
            Assert.Equal("Cancel", Language.T("Lang", "btnCancel", "Cancel"));
        }

        [Fact]
        public void LanguageChange_UpdatesLiveControlsButNotDisposedOnes()
        {
            Control[] disposed = Controls();
            Control[] live = Controls();
            foreach (Control control in disposed)
                control.Dispose();

            // Each control takes its text from the chosen file when created, here Deutsch's
            // "Anmelden "; after the switch only the live ones read English's "Log in".
            Language.File = "English.ini";

            foreach (Control control in live)
            {
                Assert.Equal("Log in", control.Text);
                control.Dispose();
            }
            foreach (Control control in disposed)
                Assert.Equal("Anmelden ", control.Text);
        }

        private static Control[] Controls()
        {
            return new Control[] { new LCheckBox { Name = "btnLogin" }, new LButton { Name = "btnLogin" },
                new LLabel { Name = "btnLogin" }, new LRadioButton { Name = "btnLogin" } };
        }
    }
}
