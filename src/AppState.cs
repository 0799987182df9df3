/*
 * Holds process-wide state in static members: settings, authentication, document, contact,
 * security and profile managers, UI colours, API configuration and working directories. The static
 * constructor runs once, on first access to AppState. It creates the temp folders, builds the
 * managers and applies the custom user config to the settings. It then copies credentials, API
 * values and flags from AppSettings into AppAuth and the static properties, and re-saves the
 * credentials encrypted if any were stored as plain text. The FormInstance_ helpers find an open
 * form by FormName and forward a call to it, swallowing exceptions, so callers need not check
 * whether the form is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WF.SDK.Models;
using WF.SDK.Common;


namespace SELVILOR.Printer
{
    public static class AppState
    {
        public static AppAuth AppAuth { get; set; }
        public static AppSettings AppSettings { get; private set; }
        public static AppDocs AppDocs { get; set; }
        public static ContactManager ContactManager { get; set; }
        public static SecurityManager SecurityManager { get; set; }
        public static ProfileManager ProfileManager { get; set; }
        public static FaxPrinterInfo PrinterInfo { get; set; }

        /// <summary>
        /// Entries are lowercase and include the leading dot. List.Contains compares
        /// case-sensitively, so an extension must be in that same form to match.
        /// </summary>
        public static List<string> SupportedFileExtentions = new List<string>()
        {
            ".jpeg",
            ".jpg",
            ".png",
            ".gif",
            ".tiff",
            ".tif",
            ".bmp",
            ".pdf",
            ".ps",
            ".eps",
            ".doc",
            ".docx",
            ".xls",
            ".xlsx",
            ".ppt",
            ".pptx",
            ".pub",
            ".rtf",
            ".txt",
            ".html",
        };

        static AppState() {
            PrimaryColor = System.Drawing.ColorTranslator.FromHtml("#B4232D");
            TextBoxBorderColor = System.Drawing.Color.FromArgb(255, 220, 220, 220);
            FaxQuality = "Fine";

            StartupPath = Application.StartupPath;
            UserDocPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            LastUserPath = UserDocPath;

            // A shared folder under the system temp path; it is created on first run and reused by
            // later runs.
            PurgeDirectory = Path.Combine(Path.GetTempPath(), "Fax Printer");
            if (!Directory.Exists(PurgeDirectory))
            {
                Directory.CreateDirectory(PurgeDirectory);
            }


            // Each process gets its own random 8-character alphanumeric subfolder under
            // PurgeDirectory, so working files from different runs stay apart.
            TempDirectory = Path.Combine(
                PurgeDirectory,
                StringHelper.GenerateRandomString(8, GenerationStyle.AlphaNumeric));

            if (!Directory.Exists(TempDirectory))
            {
                Directory.CreateDirectory(TempDirectory);
            }

            // AppSettings must exist before the CustomConfig update and the copies of its values
            // below.
            AppSettings = new AppSettings();
            AppAuth = new AppAuth();

            AppDocs = new AppDocs();
            ContactManager = new ContactManager();
            SecurityManager = new SecurityManager();
            ProfileManager = new ProfileManager();
            PrinterInfo = null;

            // The custom user config is applied before any setting is read, so whatever it changes
            // flows into AppAuth and the static properties below.
            CustomConfig cc = new CustomConfig();
            cc.UpdateFromCustomUserConfig(AppSettings);

            WhiteLabelBrand = AppSettings.WLName;

            // Reading User, Pass and ProdId here is what raises NeedEncrypted for undecryptable
            // values, which the check further down depends on.
            AppAuth.User = AppSettings.User;
            AppAuth.Pass = AppSettings.Pass;
            AppAuth.ProdId = AppSettings.ProdId;

            APIEncoding = AppSettings.APIEncoding;
            APIEndpoint = AppSettings.APIEndpoint;

            Debug = AppSettings.Debug;
            AllowSaveTiff = AppSettings.AllowSaveTiff;
            DeleteFiles = AppSettings.DeleteFiles;

            // Writes the plain-text values just read back in encrypted form. Passing null for the
            // completion-report flag leaves it unchanged. The re-reads inside the call raise the
            // flag again, so it is cleared only after the save.
            if (AppSettings.NeedEncrypted)
            {
                AppSettings.SaveUserSettings(AppSettings.User, AppSettings.Pass, AppSettings.ProdId, null);
                AppSettings.NeedEncrypted = false;
            }
        }

        public static Color PrimaryColor;
        public static Color TextBoxBorderColor;

        public static Color AccentPrimary
        {
            get { return WhitelabelHelper.AccentColorPrimary; }
        }

        public static string APIEncoding { get; set; }
        public static string APIEndpoint { get; set; }

        /// <summary>
        /// The {0} placeholder is meant for string.Format. With encoding "json", the tail after the
        /// endpoint is "/REST/{0}/json".
        /// </summary>
        public static string RestUrlTemplate
        {
            get
            {
                return APIEndpoint + "/REST/{0}/" + APIEncoding;
            }
        }

        public static Color AccentSecondary
        {
            get { return WhitelabelHelper.AccentColorSecondary; }
        }

        public static string WhiteLabelBrand { get; set; }
        public static bool AllowSaveTiff { get; set; }
        public static bool DeleteFiles { get; set; }
        public static bool Debug { get; set; }

        public static string FaxQuality;
        public static string StartupPath;
        public static string UserDocPath;
        public static string LastUserPath;

        public static string TempDirectory;
        public static string PurgeDirectory;
        public static string PrinterDirectory;

        /// <summary>
        /// Does nothing unless Debug is on. By default it closes any open debug form and opens a
        /// fresh one; with destroyexisting false, an already open debug form is kept.
        /// </summary>
        public static void Debug_StartForm(bool destroyexisting = true)
        {
            if (!Debug)
                return;

            if (destroyexisting)
                FormInstance_Destroy(FormName.Debug);

            try
            {
                if (AppState.FormInstance_Get(FormName.Debug) == null)
                {
                    frmDebug frm = new frmDebug();
                    frm.Show();
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes only when Debug is on and the debug form is open. Exceptions are swallowed, so
        /// logging never throws to the caller.
        /// </summary>
        public static void Debug_WriteLine(string message)
        {
            try
            {
                if (AppState.Debug && AppState.FormInstance_Get(FormName.Debug) != null)
                {
                    ((frmDebug)AppState.FormInstance_Get(FormName.Debug)).WriteLine(message);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the first open form of the type that matches name. First throws when no such
        /// form is open, and the catch turns that into null; any name not handled in the switch
        /// also gives null.
        /// </summary>
        public static WFForm FormInstance_Get(FormName name)
        {
            try
            {
                switch (name)
                {
                    case FormName.ContactSearch:
                        return Application.OpenForms.OfType<frmContactSearch>().First();
                    case FormName.Fax:
                        return Application.OpenForms.OfType<frmFax>().First();
                    case FormName.Main:
                        return Application.OpenForms.OfType<frmMain>().First();
                    case FormName.Debug:
                        return Application.OpenForms.OfType<frmDebug>().First();
                    case FormName.Settings:
                        return Application.OpenForms.OfType<frmSettings>().First();
                    case FormName.Update:
                        return Application.OpenForms.OfType<frmUpdate>().First();
                }
            }
            catch { return null; }

            return null;
        }

        /// <summary>
        /// Closes the form with Cancel and then disposes it. Each step has its own catch, so a
        /// failing close still leads to the dispose.
        /// </summary>
        public static void FormInstance_Destroy(FormName name)
        {
            WFForm frm = FormInstance_Get(name);
            if (frm != null)
            {
                try
                {
                    frm.Form_Close(DialogResult.Cancel);
                }
                catch { }

                try
                {
                    frm.Dispose();
                }
                catch { }
            }
        }

        /// <summary>
        /// Like the helpers that follow, this does nothing when the form is not open and ignores
        /// any exception thrown by the form.
        /// </summary>
        public static void FormInstance_Set_StatusBar(FormName name, string status)
        {
            WFForm frm = FormInstance_Get(name);

            if (frm != null)
            {
                try
                {
                    frm.Set_StatusBar(status);
                }
                catch { }
            }
        }

        public static void FormInstance_Set_Cursor(FormName name, Cursor cursor)
        {
            WFForm frm = FormInstance_Get(name);

            if (frm != null)
            {
                try
                {
                    frm.Set_Cursor(cursor);
                }
                catch { }
            }
        }

        public static void FormInstance_Form_Close(FormName name, DialogResult result)
        {
            WFForm frm = FormInstance_Get(name);
            if (frm != null)
            {
                try
                {
                    frm.Form_Close(result);
                }
                catch { }
            }
        }

        public static void FormInstance_Show_MessageBox(FormName name, MessageBoxDesc msg)
        {
            WFForm frm = FormInstance_Get(name);
            if (frm != null)
            {
                try
                {
                    frm.Show_MessageBox(msg);
                }
                catch { }
            }
        }
    }
}
