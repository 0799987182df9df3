using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using BrightIdeasSoftware;
using SELVILOR.Printer.Properties;
using WF.SDK.Common.Imaging;
using WF.SDK.Models;
using Xunit;

namespace SELVILOR.Printer.Tests
{
    /// <summary>
    /// The main window and what it opens: sign-in at start, documents added from disk or printed,
    /// deleting and saving them, the update offer, the debug log and the purge on close.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// WaitStatus compares with ==, so this text must match exactly, including the two spaces
        /// after "OK.".
        /// </summary>
        const string StatusOk = "Status: OK.  User and Product selected.";

        [Fact]
        public void Start_SignsInAndShowsBrandedWindow()
        {
            Harness.Reset();
            var main = Harness.ShowMain();

            // The status comes from frmMain's startup thread, so it is polled; on failure the
            // current status text becomes the assertion message.
            Assert.True(WaitStatus(main, StatusOk), Status(main));
            Assert.Equal("Allania Fax", Ui.Get(() => main.Text));
            Assert.NotNull(Ui.Get(() => Harness.Field<PictureBox>(main, "picLogo").Image));
            Assert.True(Ui.Get(() => Control<Button>(main, "cmdAddDoc").Enabled));
            // Start Fax stays disabled with an empty list; the AddDoc test shows it enabled once a
            // Ready document is listed.
            Assert.False(Ui.Get(() => Control<Button>(main, "cmdStartFax").Enabled));
        }

        [Fact]
        public void Start_UnreachableApiShowsApiErrorBox()
        {
            Harness.Reset();
            // A fresh start: not signed in yet, with the stored login.
            AppState.AppAuth = new AppAuth { User = "demo", Pass = "demo1234" };
            // A port that takes connections but never answers them while the window opens (the
            // startup thread needs the window's handle), then resets them when it closes.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port; nothing ever calls Accept, so the sign-in
            // request waits without an answer.
            listener.Start();
            try
            {
                // Redirects every SDK template and AppState.APIEndpoint to the silent port.
                Harness.PointAt("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                var main = Harness.ShowMain();
                // ShowMain has returned with the handle created, so stopping now resets the
                // waiting connection and the call fails at once instead of after RestClient's 30
                // second timeout.
                listener.Stop();

                // TakeMessageBox also closes the box; only then is the failed status checked.
                string box = Ui.TakeMessageBox();
                Assert.StartsWith("API Error|There was a problem communicating with the Fax API.", box);
                Assert.True(WaitStatus(main, "Status: API call failed."), Status(main));
                Assert.False(Ui.Get(() => Control<Button>(main, "cmdAddDoc").Enabled));
            }
            finally
            {
                // Covers a throw before the first Stop.
                listener.Stop();
                // Later tests must not stay pointed at the closed port.
                Harness.PointAt(Harness.Api.Endpoint);
            }
        }

        [Fact]
        public void Start_WrongPasswordReportsAuthenticationFailure()
        {
            // Reset's StartupProcessing already ran with the wrong password, so the window starts
            // from a failed sign-in.
            Harness.Reset("demo", "wrong");
            var main = Harness.ShowMain();

            Assert.True(WaitStatus(main, "Status: User Authentication failed. Check your settings."), Status(main));
            Assert.False(Ui.Get(() => Control<Button>(main, "cmdAddDoc").Enabled));
        }

        [Fact]
        public void AddDoc_ImageAndMultiPageTiffBecomeReadyDocuments()
        {
            Harness.Reset();
            var main = Harness.ShowMain();
            Assert.True(WaitStatus(main, StatusOk), Status(main));

            // Each file goes into its own new folder; AddDoc picks it through the Open dialog.
            AddDoc(main, WritePng("Letter.png"));
            // WaitRows also waits until no row is still Processing, so the page count and status
            // in the row are final.
            Assert.True(WaitRows(main, 1) && WaitStatus(main, "Status: Letter.png processed Successfully."), Status(main));
            AddDoc(main, WriteTiff("Scan.tif", 3));
            Assert.True(WaitRows(main, 2) && WaitStatus(main, "Status: Scan.tif processed Successfully."), Status(main));

            // Rows are "name|pages|status": one page for the PNG, three for the three-page TIFF.
            Assert.Equal(new[] { "Letter.png|1|Ready", "Scan.tif|3|Ready" }, Rows(main));
            // Counts only files that exist on disk: one page file for the PNG document and three
            // for the TIFF.
            Assert.Equal(new[] { 1, 3 }, AppState.AppDocs.Documents.Select(d => d.Files.Count(File.Exists)));
            Assert.True(Ui.Get(() => Control<Button>(main, "cmdStartFax").Enabled));
        }

        [Fact]
        public void AddDoc_UnsupportedExtensionIsRefused()
        {
            Harness.Reset();
            var main = Harness.ShowMain();
            Assert.True(WaitStatus(main, StatusOk), Status(main));
            string path = Path.Combine(NewFolder(), "notes.xyz");
            File.WriteAllText(path, "not a fax document");

            // The .xyz extension is refused before any document is created, so the list and
            // AppState.AppDocs both stay empty.
            AddDoc(main, path);

            Assert.Equal("Document Error|The selected file is not one of the supported Fax Document types.", Ui.TakeMessageBox());
            Assert.Empty(AppState.AppDocs.Documents);
            Assert.Equal(0, Ui.Get(() => Control<ObjectListView>(main, "olv").GetItemCount()));
        }

        [Fact]
        public void AddDoc_FileTheApiCannotConvertEndsFailed()
        {
            Harness.Reset();
            var main = Harness.ShowMain();
            Assert.True(WaitStatus(main, StatusOk), Status(main));
            string path = Path.Combine(NewFolder(), "report.pdf");
            File.WriteAllText(path, "%PDF-1.4 not renderable by the stand-in");

            AddDoc(main, path);

            Assert.True(WaitStatus(main, "Status: report.pdf processed UnSuccessfully."), Status(main));
            Assert.True(WaitRows(main, 1));
            // A failed document stays listed with zero pages.
            Assert.Equal(new[] { "report.pdf|0|Failed" }, Rows(main));
            Assert.False(Ui.Get(() => Control<Button>(main, "cmdStartFax").Enabled));
            // Delete stays available so the failed row can be removed.
            Assert.True(Ui.Get(() => Control<Button>(main, "cmdDeleteDoc").Enabled));
        }

        [Fact]
        public void PrintedDocument_IsLoadedAndOtherUsersDocumentIgnored()
        {
            string oldType = Settings.Default.VPDMessageType;
            // Switches the window to reading print jobs from the PipeServer queue; the old value
            // is restored in finally.
            Settings.Default.VPDMessageType = "NamedPipes";
            frmMain main = null;
            try
            {
                Harness.Reset();
                string folder = NewFolder("PrintJob-");
                // A job by another user name, which the window must skip.
                string other = WritePrintJob(folder, "Other", "Budget.xlsx", "SomeoneElse", 1);
                // Environment.UserName matches the current user; the "Microsoft Word - " prefix is
                // dropped in the row shown later.
                string mine = WritePrintJob(folder, "Mine", "Microsoft Word - Memo.docx", Environment.UserName, 2);
                // As Program.Start does; the pipe itself does not start on Mono, its queue works.
                PipeServer.CreateServer(null, System.Text.Encoding.Unicode, true, 3);
                // Both messages are queued before the window opens, so it finds them waiting.
                PipeServer.Instance.EnqueueMessage(new Message(other));
                PipeServer.Instance.EnqueueMessage(new Message(mine));

                main = Harness.ShowMain();

                // A queue count of zero shows that the other user's message was consumed as well,
                // not just left waiting.
                Assert.True(WaitRows(main, 1) && Harness.WaitFor(() => PipeServer.Instance.MessageCount == 0), Status(main));
                Assert.Equal(new[] { "Memo.docx|2|Ready" }, Rows(main));
                var doc = AppState.AppDocs.Documents.Single();
                Assert.Equal(2, doc.Files.Count);
                // Each page file holds a single image.
                Assert.All(doc.Files, f => Assert.Equal(1, ImageUtility.LoadImage(f).Count));
            }
            finally
            {
                if (main != null)
                    Ui.Run(() => main.Close()); // in pipe mode, closing destroys the pipe server
                // DestroyServer runs whether or not the window was opened, so the next test's
                // CreateServer starts anew.
                PipeServer.DestroyServer();
                Settings.Default.VPDMessageType = oldType;
            }
        }

        [Fact]
        public void DeleteDoc_RemovesTheSelectedDocument()
        {
            Harness.Reset();
            var main = Harness.ShowMain();
            Assert.True(WaitStatus(main, StatusOk), Status(main));
            AddDoc(main, WritePng("First.png"));
            Assert.True(WaitRows(main, 1) && WaitStatus(main, "Status: First.png processed Successfully."), Status(main));
            AddDoc(main, WritePng("Second.png"));
            Assert.True(WaitRows(main, 2) && WaitStatus(main, "Status: Second.png processed Successfully."), Status(main));

            var olv = Control<ObjectListView>(main, "olv");
            // Selection and click both run through Ui.Run, which waits, so the list is read after
            // the delete handler has returned.
            Ui.Run(() => olv.Items[0].Selected = true);
            Ui.Run(() => Control<Button>(main, "cmdDeleteDoc").PerformClick());

            Assert.Equal(new[] { "Second.png|1|Ready" }, Rows(main));
            Assert.Equal(new[] { "Second.png" }, AppState.AppDocs.Documents.Select(d => d.DocName));
        }

        [Fact]
        public void SaveFilesAs_WritesTheDocumentsPagesAsOneTiff()
        {
            bool oldAllow = AppState.AllowSaveTiff;
            // The test turns AllowSaveTiff on; its old value is restored in finally.
            AppState.AllowSaveTiff = true;
            try
            {
                Harness.Reset();
                var main = Harness.ShowMain();
                Assert.True(WaitStatus(main, StatusOk), Status(main));
                AddDoc(main, WriteTiff("Contract.tif", 3));
                Assert.True(WaitRows(main, 1) && WaitStatus(main, "Status: Contract.tif processed Successfully."), Status(main));
                // The target lies in a new empty folder, so the dialog's Save writes a new file.
                string target = Path.Combine(NewFolder(), "Saved.tiff");

                // A right click on the row, as the list raises it, builds the context menu.
                var olv = Control<ObjectListView>(main, "olv");
                Ui.Run(() =>
                {
                    var bounds = olv.Items[0].Bounds;
                    // The point lies 5 pixels in from the row's left edge, at half its height, so
                    // the list's hit test lands on the first row.
                    Harness.Call(olv, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 5, bounds.Y + bounds.Height / 2, 0));
                });
                var ctx = Harness.Field<ContextMenuStrip>(main, "ctx");
                var item = Ui.Get(() => ctx.Items.Cast<ToolStripItem>().FirstOrDefault(i => i.Text == "Save File(s) As..."));
                // The item is found by its text; a null here means the context menu was built
                // without it.
                Assert.NotNull(item);
                // The menu raises ItemClicked (Mono's PerformClick raises only the item's Click).
                DriveFileDialog(() => Harness.Call(ctx, "OnItemClicked", new ToolStripItemClickedEventArgs(item)), target, "Save");

                Assert.True(WaitStatus(main, "Status: Document Saved."), Status(main));
                // The saved TIFF keeps all three pages of the source.
                Assert.Equal(3, ImageUtility.LoadImage(target).Count);
            }
            finally
            {
                AppState.AllowSaveTiff = oldAllow;
            }
        }

        [Fact]
        public void Update_NewerVersionShowsWindowAndUpdateNowStartsUpdater()
        {
            // NewerVersion captures VersionHelper's state before Reset and restores it and closes
            // every window when disposed.
            using (var update = new NewerVersion())
            {
                Harness.Reset();
                update.Offer();
                var main = Harness.ShowMain();

                // frmUpdate opens by itself when the window is shown; WaitOpen polls for it.
                var window = Ui.WaitOpen<frmUpdate>();
                Assert.NotNull(window);
                Assert.Equal("Latest version: " + update.Latest, Ui.Get(() => Control<Label>(window, "lblLatest").Text));

                // The updater is looked for beside the running exe; the test host's is elsewhere.
                string oldExeDir = UpdateHelper.ExeDir;
                // Restored in finally together with the vetoes.
                UpdateHelper.ExeDir = Path.GetDirectoryName(typeof(frmMain).Assembly.Location);

                // Update Now ends with Application.Exit(), which would close every window and end
                // the test's UI loop: a window that vetoes the exit records that it was reached.
                bool exitReached = false;
                // The veto cancels only an ApplicationExitCall close, so other closes still go
                // through.
                FormClosingEventHandler veto = (s, e) =>
                {
                    if (e.CloseReason == CloseReason.ApplicationExitCall)
                    {
                        exitReached = true;
                        e.Cancel = true;
                    }
                };
                // The snapshot is taken on the UI thread so that the same forms get the handler
                // added and removed.
                var forms = Ui.Get(() => Application.OpenForms.Cast<Form>().ToList());
                Ui.Run(() => forms.ForEach(f => f.FormClosing += veto));
                try
                {
                    // Ui.Run waits, so the updater has been started and the exit attempted when
                    // this returns.
                    Ui.Run(() => Control<Button>(window, "cmdUpdateNow").PerformClick());
                }
                finally
                {
                    Ui.Run(() => forms.ForEach(f => f.FormClosing -= veto));
                    UpdateHelper.ExeDir = oldExeDir;
                }

                // Expected updater arguments: -s with the download URL, -t with the entry
                // assembly's path, then -r.
                string expected = "-s " + update.DownloadUrl + " -t " + Assembly.GetEntryAssembly().Location + " -r";
                // The updater writes its command lines to the file named by UPDATER_LOG; the
                // failure message shows frmUpdate's status and the log.
                Assert.True(Harness.WaitFor(() => UpdaterLog().Contains(expected)), Ui.Get(() => Control<ToolStripStatusLabel>(window, "sbStatus").Text) + "\n" + string.Join("\n", UpdaterLog()));
                Assert.True(exitReached);
            }
        }

        [Fact]
        public void Update_HideUpdateSuppressesTheWindow()
        {
            bool oldHide = Settings.Default.HideUpdate;
            // The Harness type initializer set HideUpdate to false; the old value is restored in
            // finally.
            Settings.Default.HideUpdate = true;
            try
            {
                using (var update = new NewerVersion())
                {
                    Harness.Reset();
                    update.Offer();
                    var main = Harness.ShowMain();
                    Assert.True(WaitStatus(main, StatusOk), Status(main));

                    // CheckVersion is called directly, after sign-in has finished.
                    Ui.Run(() => main.CheckVersion());

                    // Open does not wait, so this checks that no update window is open right after
                    // CheckVersion returns.
                    Assert.Null(Ui.Open<frmUpdate>());
                }
            }
            finally
            {
                Settings.Default.HideUpdate = oldHide;
            }
        }

        [Fact]
        public void DebugWindow_ShowsLogLinesWhenDebugIsOn()
        {
            bool oldDebug = AppState.Debug;
            // Debug is on before Reset and ShowMain, so the window opens frmDebug while it starts.
            AppState.Debug = true;
            try
            {
                Harness.Reset();
                var main = Harness.ShowMain();
                Assert.True(WaitStatus(main, StatusOk), Status(main));

                // Once the status is OK, the debug window is already open, so Open needs no wait.
                var debug = Ui.Open<frmDebug>();
                Assert.NotNull(debug);
                var log = Control<TextBox>(debug, "txtLog");
                // Authentication is logged from another thread, so the text is polled.
                Assert.True(Harness.WaitFor(() => Ui.Get(() => log.Text).Contains("ApiHelper.Authenticate() returned: True")), Ui.Get(() => log.Text));
                Assert.Contains("frmMain frmMain Started()", Ui.Get(() => log.Text));
            }
            finally
            {
                AppState.Debug = oldDebug;
                // Also closes the debug window when an assertion fails.
                Ui.CloseAll();
            }
        }

        [Fact]
        public void Close_WithDeleteFilesPurgesTemporaryPrintFiles()
        {
            bool oldDelete = AppState.DeleteFiles;
            string oldPrinter = AppState.PrinterDirectory;
            // A copy, since the restore clears the same list object and refills it.
            var oldExtensions = AppState.SupportedFileExtentions.ToList();
            try
            {
                Harness.Reset();
                var main = Harness.ShowMain();
                Assert.True(WaitStatus(main, StatusOk), Status(main));
                // Set after sign-in, so only closing the window sees it.
                AppState.DeleteFiles = true;
                AppState.PrinterDirectory = NewFolder("Printer-");
                string printed = Path.Combine(AppState.PrinterDirectory, "job1.tif");
                string printedIni = Path.Combine(AppState.PrinterDirectory, "job1.ini");
                // A file in a subfolder of PurgeDirectory, left over from an earlier run.
                string leftOver = Path.Combine(AppState.PurgeDirectory, "old-run", "page.tif");
                Directory.CreateDirectory(Path.GetDirectoryName(leftOver));
                foreach (var file in new[] { printed, printedIni, leftOver })
                {
                    File.WriteAllText(file, "x");
                    // Each file is dated one minute back, so it is older than the moment the
                    // window closes.
                    File.SetLastWriteTime(file, DateTime.Now.AddMinutes(-1));
                }

                // The assertions follow at once, so the purge must be finished when Close returns.
                Ui.Run(() => main.Close());

                Assert.False(File.Exists(printed));
                Assert.False(File.Exists(printedIni));
                Assert.False(File.Exists(leftOver));
            }
            finally
            {
                AppState.DeleteFiles = oldDelete;
                AppState.PrinterDirectory = oldPrinter;
                AppState.SupportedFileExtentions.Clear();
                AppState.SupportedFileExtentions.AddRange(oldExtensions);
                // The purge also empties the program's own temporary folder under PurgeDirectory.
                Directory.CreateDirectory(AppState.TempDirectory);
            }
        }

        // ----- helpers -----

        static T Control<T>(object form, string name) => Harness.Field<T>(form, name);

        /// <summary>
        /// Read on the UI thread, which owns the label.
        /// </summary>
        static string Status(frmMain main) => Ui.Get(() => Control<ToolStripStatusLabel>(main, "sbStatus").Text);

        /// <summary>
        /// Polls with Harness.WaitFor's default timeout of 30 seconds.
        /// </summary>
        static bool WaitStatus(frmMain main, string text) => Harness.WaitFor(() => Status(main) == text);

        /// <summary>The document list's rows as "name|pages|status".</summary>
        static string[] Rows(frmMain main) => Ui.Get(() => Control<ObjectListView>(main, "olv").Items.Cast<ListViewItem>()
            .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray());

        /// <summary>Waits for the list to show the given number of rows, none of them still Processing.</summary>
        static bool WaitRows(frmMain main, int count) => Harness.WaitFor(() =>
        {
            // Rows are read through Ui.Get on each poll.
            var rows = Rows(main);
            // Example: two rows "a.png|1|Ready" and "b.tif|0|Processing" do not yet satisfy a
            // count of two.
            return rows.Length == count && rows.All(r => !r.EndsWith("|Processing"));
        });

        /// <summary>Clicks Add Doc and picks the file in the open file dialog it shows.</summary>
        static void AddDoc(frmMain main, string path)
        {
            // The Open button of the dialog picks the typed path.
            DriveFileDialog(() => Control<Button>(main, "cmdAddDoc").PerformClick(), path, "Open");
        }

        /// <summary>
        /// Posts the handler that shows a file dialog, waits for Mono's dialog (an internal form),
        /// types the path into its file name box and clicks its Open or Save button. The dialog
        /// starts in an empty folder (the program's last folder): Mono's dialog makes thumbnails of
        /// the pictures it lists on a thread that invokes on the UI thread while holding a lock
        /// that closing the dialog takes, so closing it while pictures are listed can deadlock.
        /// </summary>
        static void DriveFileDialog(Action open, string path, string button)
        {
            // Each call gets a new empty folder.
            AppState.LastUserPath = NewFolder("Browse-");
            // Posted rather than run: the handler shows a modal dialog, so Run would not return
            // until it closed.
            Ui.Post(open);
            Form dialog = null;
            // Mono's dialog is found by its type name, and only once it is visible.
            Assert.True(Harness.WaitFor(() => (dialog = Ui.Get(() => Application.OpenForms.Cast<Form>()
                .FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible))) != null), "no file dialog opened");
            Ui.Run(() =>
            {
                var controls = AllControls(dialog).ToList();
                // The file name box is the one control of exact type ComboBox with DropDown style;
                // Single throws if the dialog's layout differs.
                var name = controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = path;
                // button is "Open" or "Save", matched against the button's text.
                controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            });
            // The dialog hides once its handler accepts the path.
            Assert.True(Harness.WaitFor(() => !Ui.Get(() => dialog.Visible)), "the file dialog stayed open");
        }

        static IEnumerable<Control> AllControls(Control parent)
        {
            // Depth first: each control comes before its children.
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var child in AllControls(c))
                    yield return child;
            }
        }

        static string NewFolder(string prefix = "Docs-")
        {
            // Eight hex characters of a new Guid keep the folders apart.
            string folder = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            return folder;
        }

        static Bitmap Page(string text)
        {
            // 850 × 1100 pixels at 100 dpi is 8.5 × 11 inches.
            var bmp = new Bitmap(850, 1100);
            bmp.SetResolution(100, 100);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                // The text and the black bar give each page visible content.
                g.DrawString(text, new Font(FontFamily.GenericSansSerif, 40), Brushes.Black, 80, 80);
                g.FillRectangle(Brushes.Black, 80, 300, 600, 40);
            }
            return bmp;
        }

        static string WritePng(string name, string folder = null)
        {
            // Without a folder, each PNG goes to a new folder of its own.
            string path = Path.Combine(folder ?? NewFolder(), name);
            using (var bmp = Page(name))
                bmp.Save(path, ImageFormat.Png);
            return path;
        }

        static string WriteTiff(string name, int pages)
        {
            string path = Path.Combine(NewFolder(), name);
            // Pages are numbered from 1 in their text.
            var images = Enumerable.Range(1, pages).Select(p => new PageImage { Image = Page("Page " + p) }).ToList();
            ImageUtility.SaveAsFaxTiff(images, path, FaxQuality.Fine, PaperSize.Auto);
            // The bitmaps are disposed only after the TIFF is written.
            images.ForEach(i => i.Image.Dispose());
            return path;
        }

        /// <summary>
        /// Writes a print job as the printer driver leaves it: PNG pages and an INI that lists
        /// them, with mixed-case paths (the program lower-cases them).
        /// </summary>
        static string WritePrintJob(string folder, string job, string docName, string user, int pages)
        {
            // Page files are named with an upper-case ".PNG" extension, for example Mine-Page0.PNG
            // and Mine-Page1.PNG for two pages.
            var files = Enumerable.Range(0, pages).Select(p => WritePng(job + "-Page" + p + ".PNG", folder)).ToList();
            // The INI's own name is upper-case too, and its [INI] section lists the INI itself.
            string ini = Path.Combine(folder, job + ".INI");
            var lines = new List<string>
            {
                "[Device]", "DeviceName=Allania Fax Printer",
                "[Document]", "Name=" + docName, "JobID=42", "UserName=" + user, "MachineName=OFFICE-PC",
                "Pages=" + pages, "Copies=1", "Orientation=1",
                "[INI]", "Count=1", "File0=" + ini,
                "[PNG]", "Count=" + pages,
            };
            // The [PNG] section lists File0 to File(n−1), one per page, after its Count.
            lines.AddRange(files.Select((f, i) => "File" + i + "=" + f));
            File.WriteAllLines(ini, lines);
            return ini;
        }

        static List<string> UpdaterLog()
        {
            // An unset variable or missing file gives an empty list, so WaitFor keeps polling.
            string log = Environment.GetEnvironmentVariable("UPDATER_LOG");
            return log != null && File.Exists(log) ? File.ReadAllLines(log).ToList() : new List<string>();
        }

        /// <summary>
        /// Offers a version newer than the installed one (the test host's), through the stand-in's
        /// printer info and VersionHelper, and puts VersionHelper back when disposed.
        /// </summary>
        sealed class NewerVersion : IDisposable
        {
            /// <summary>
            /// Captured when the object is built, before any test changes them.
            /// </summary>
            readonly bool needsUpdate = VersionHelper.NeedsUpdate, ready = VersionHelper.Ready;
            readonly Version latest = VersionHelper.LatestVersion;

            public Version Latest { get; } = new Version(VersionHelper.InstalledVersion.Major + 1, 0, 0, 0);
            /// <summary>
            /// A fresh Guid keeps an earlier run's log lines from matching.
            /// </summary>
            public string DownloadUrl { get; } = "http://127.0.0.1/allania/download/update-" + Guid.NewGuid().ToString("N") + ".exe";

            /// <summary>After Harness.Reset: the stand-in's data is fresh, and AppState.PrinterInfo came from it.</summary>
            public void Offer()
            {
                var info = Harness.Api.Data.PrinterInfo["allania"];
                info.LatestVersion = Latest.ToString();
                info.Update_DownloadUrl = DownloadUrl;
                // AppState.PrinterInfo was read at Reset, so it is changed as well.
                AppState.PrinterInfo.LatestVersion = Latest.ToString();
                // Setup recomputes NeedsUpdate from the changed versions.
                VersionHelper.Setup();
                Assert.True(VersionHelper.NeedsUpdate);
            }

            public void Dispose()
            {
                // Windows close before VersionHelper is restored.
                Ui.CloseAll();
                VersionHelper.NeedsUpdate = needsUpdate;
                VersionHelper.Ready = ready;
                VersionHelper.LatestVersion = latest;
            }
        }
    }
}
