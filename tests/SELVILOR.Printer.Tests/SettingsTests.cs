/*
 * Checks how credentials and other settings are stored: SaveUserSettings and SaveAllSettings write
 * the user, password and product as encrypted Setting1 to Setting3 while AppSettings returns the
 * plain values. Re-running AppState's static constructor stands for a new program start, which
 * encrypts plain stored values and imports, then deletes, a user.config file in the "Print Driver"
 * local application data folder. One test signs in through the Settings window and follows the
 * main window's status. Each test runs inside a SettingsSnapshot, which records every setting and
 * several AppState flags when created and restores and saves them on dispose.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELVILOR.Printer.Properties;
using WF.SDK.Common;
using Xunit;

namespace SELVILOR.Printer.Tests
{
    /// <summary>
    /// What the program keeps: credentials stored encrypted, plain ones encrypted at start, the
    /// import file read at start, the Settings window, and SaveAllSettings' clear and keep rules.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// The product id that the harness gives "Main Office Fax".
        /// </summary>
        static readonly Guid MainOfficeFax = Guid.Parse("22222222-0000-0000-0000-000000000001");

        [Fact]
        public void SaveUserSettings_StoresCredentialsEncrypted()
        {
            using (new SettingsSnapshot())
            {
                AppState.AppSettings.SaveUserSettings("clerk", "clerk1234", MainOfficeFax, true);

                // None of the three stored values equals its plain text, yet AppSettings hands
                // back the plain values.
                Assert.NotEqual("clerk", Settings.Default.Setting1);
                Assert.NotEqual("clerk1234", Settings.Default.Setting2);
                Assert.NotEqual(MainOfficeFax.ToString(), Settings.Default.Setting3);
                Assert.Equal("clerk", AppState.AppSettings.User);
                Assert.Equal("clerk1234", AppState.AppSettings.Pass);
                Assert.Equal(MainOfficeFax, AppState.AppSettings.ProdId);
            }
        }

        [Fact]
        public void Start_EncryptsPlainStoredCredentials()
        {
            using (new SettingsSnapshot())
            {
                // Plain values are written straight into the settings, as an older store would
                // hold them.
                Settings.Default.Setting1 = "clerk";
                Settings.Default.Setting2 = "clerk1234";
                Settings.Default.Setting3 = MainOfficeFax.ToString();

                RestartAppState();

                // Decrypted returns null when the stored text is not encrypted, so a match shows
                // each value was encrypted at start.
                Assert.Equal("clerk", Decrypted(Settings.Default.Setting1));
                Assert.Equal("clerk1234", Decrypted(Settings.Default.Setting2));
                Assert.Equal(MainOfficeFax.ToString(), Decrypted(Settings.Default.Setting3));
                Assert.Equal("clerk", AppState.AppAuth.User);
                Assert.Equal("clerk1234", AppState.AppAuth.Pass);
                Assert.Equal(MainOfficeFax, AppState.AppAuth.ProdId);
            }
        }

        [Fact]
        public void Start_ReadsAndDeletesTheImportFile()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Print Driver");
            string file = Path.Combine(folder, "user.config");
            using (new SettingsSnapshot())
            {
                try
                {
                    // Set to false first so that the "True" in the import file is visibly applied.
                    Settings.Default.SendCompletionReport = false;
                    Directory.CreateDirectory(folder);
                    // The user name plain, the password and the product encrypted: both kinds land decrypted.
                    File.WriteAllText(file, ImportFile(
                        ("Setting1", "clerk"),
                        ("Setting2", Encrypted("clerk1234")),
                        ("Setting3", Encrypted(MainOfficeFax.ToString())),
                        ("SendCompletionReport", "True")));

                    RestartAppState();

                    // The import file is deleted once it has been read.
                    Assert.False(File.Exists(file));
                    Assert.True(Settings.Default.SendCompletionReport);
                    Assert.Equal("clerk", AppState.AppAuth.User);
                    Assert.Equal("clerk1234", AppState.AppAuth.Pass);
                    Assert.Equal(MainOfficeFax, AppState.AppAuth.ProdId);
                    // The user name, plain in the file, is stored encrypted after the import.
                    Assert.Equal("clerk", Decrypted(Settings.Default.Setting1));
                }
                finally
                {
                    // Removes the file even when an assertion fails, so it cannot be imported by a
                    // later start.
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void SettingsWindow_SignsInAsOtherLoginSavesAndMainWindowFollows()
        {
            using (new SettingsSnapshot())
            {
                // The wrong password makes the main window report the authentication failure
                // before the Settings window is used.
                Harness.Reset("demo", "wrong");
                var main = Harness.ShowMain();
                var status = Harness.Field<ToolStripStatusLabel>(main, "sbStatus");
                Assert.True(Harness.WaitFor(() => Ui.Get(() => status.Text) == "Status: User Authentication failed. Check your settings."), Ui.Get(() => status.Text));

                // Posted because the click opens the Settings window, which the test then waits
                // for.
                Ui.Post(() => Harness.Field<Button>(main, "cmdSettings").PerformClick());
                var settings = Ui.WaitOpen<frmSettings>();
                Assert.NotNull(settings);
                Ui.Run(() =>
                {
                    Harness.Field<TextBox>(settings, "txtUser").Text = "clerk";
                    Harness.Field<TextBox>(settings, "txtPass").Text = "clerk1234";
                    Harness.Field<CheckBox>(settings, "chkRememberMe").Checked = true;
                    Harness.Field<Button>(settings, "cmdLogin").PerformClick();
                });
                var settingsStatus = Harness.Field<ToolStripStatusLabel>(settings, "sbStatus");
                Assert.True(Harness.WaitFor(() => Ui.Get(() => settingsStatus.Text) == "Status: Logged in as clerk."), Ui.Get(() => settingsStatus.Text));
                // After sign-in the product list holds only the one product offered to this login.
                Assert.Equal(new[] { "Main Office Fax" }, Ui.Get(() => Harness.Field<ComboBox>(settings, "cboProduct").Items.Cast<object>().Select(i => Harness.Field<ComboBox>(settings, "cboProduct").GetItemText(i)).ToArray()));
                Ui.Run(() => Harness.Field<Button>(settings, "cmdOK").PerformClick());

                // Pressing OK closes the window, and the main window's status and Add Document
                // button follow the new login.
                Assert.True(Harness.WaitFor(() => Ui.Get(() => status.Text) == "Status: OK.  User and Product selected."), Ui.Get(() => status.Text));
                Assert.True(Ui.Get(() => Harness.Field<Button>(main, "cmdAddDoc").Enabled));
                Assert.Null(Ui.Open<frmSettings>());
                Assert.Equal("clerk", AppState.AppSettings.User);
                Assert.Equal("clerk1234", AppState.AppSettings.Pass);
                Assert.Equal("Main Office Fax", AppState.AppAuth.CurrentProduct.Name);
            }
        }

        /// <summary>
        /// SaveAllSettings: "none" in any case or a blank clears a credential and Guid.Empty clears
        /// the product; null leaves each as it was.
        /// </summary>
        [Theory]
        [InlineData("none", true)]
        [InlineData("NONE", true)]
        [InlineData("  ", true)]
        [InlineData(null, false)]
        public void SaveAllSettings_NoneOrBlankClearsAndNullKeeps(string value, bool clears)
        {
            using (new SettingsSnapshot())
            {
                AppState.AppSettings.SaveUserSettings("clerk", "clerk1234", MainOfficeFax, null);

                // The product argument is Guid.Empty when clearing and null when keeping; the
                // remaining options are passed as null.
                AppState.AppSettings.SaveAllSettings(value, value, value == null ? (Guid?)null : Guid.Empty, null, null, null, null, null, null, null);

                Assert.Equal(clears, string.IsNullOrEmpty(Settings.Default.Setting1));
                Assert.Equal(clears, string.IsNullOrEmpty(Settings.Default.Setting2));
                Assert.Equal(clears, string.IsNullOrEmpty(Settings.Default.Setting3));
                // Cleared credentials read back as "None" and a cleared product reads back as
                // Guid.Empty.
                Assert.Equal(clears ? "None" : "clerk", AppState.AppSettings.User);
                Assert.Equal(clears ? "None" : "clerk1234", AppState.AppSettings.Pass);
                Assert.Equal(clears ? Guid.Empty : MainOfficeFax, AppState.AppSettings.ProdId);
            }
        }

        // ----- helpers -----

        /// <summary>
        /// Runs AppState's static constructor again, as a new start of the program does, then puts
        /// back what the harness set up.
        /// </summary>
        static void RestartAppState()
        {
            // Invoking the type initializer runs the static constructor again, with the settings
            // as they stand.
            typeof(AppState).TypeInitializer.Invoke(null, null);
            Harness.PointAt(Harness.Api.Endpoint);
            AppState.Debug = false;
        }

        static string Encrypted(string text) => StringCrypto.EncryptString(StringCrypto.ToSecureString(text));

        static string Decrypted(string stored)
        {
            System.Security.SecureString secure;
            // A value that cannot be decrypted gives null instead of throwing.
            return StringCrypto.TryDecryptString(stored, out secure) ? StringCrypto.ToInsecureString(secure) : null;
        }

        /// <summary>The import file in the form Mono's configuration reader accepts (as start.sh writes it).</summary>
        static string ImportFile(params (string Name, string Value)[] settings)
        {
            // Each setting is written as a String-serialized value inside a userSettings section.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <configSections>\n"
                + "    <section name=\"userSettings\" type=\"System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\" />\n"
                + "  </configSections>\n  <userSettings>\n"
                + string.Concat(settings.Select(s => "    <setting name=\"" + s.Name + "\" serializeAs=\"String\"><value>" + s.Value + "</value></setting>\n"))
                + "  </userSettings>\n</configuration>\n";
        }

        /// <summary>Puts every setting, and AppState's copies of them, back as they were.</summary>
        sealed class SettingsSnapshot : IDisposable
        {
            /// <summary>
            /// Every setting's value is captured by name when the snapshot is created.
            /// </summary>
            readonly Dictionary<string, object> values = Settings.Default.Properties.Cast<SettingsProperty>()
                .ToDictionary(p => p.Name, p => Settings.Default[p.Name]);
            readonly bool debug = AppState.Debug, allowSaveTiff = AppState.AllowSaveTiff, deleteFiles = AppState.DeleteFiles;
            readonly string encoding = AppState.APIEncoding;

            public void Dispose()
            {
                // Windows are closed first, then every value is restored and saved so that the
                // next test reads the original settings.
                Ui.CloseAll();
                foreach (var value in values)
                    Settings.Default[value.Key] = value.Value;
                Settings.Default.Save();
                AppState.Debug = debug;
                AppState.AllowSaveTiff = allowSaveTiff;
                AppState.DeleteFiles = deleteFiles;
                AppState.APIEncoding = encoding;
                Harness.PointAt(Harness.Api.Endpoint);
            }
        }
    }
}
