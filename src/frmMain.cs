/*
 * Main window of a fax printing client. It gathers documents to fax from two sources: printer
 * driver messages, which arrive over named pipes or WM_COPYDATA depending on
 * AppState.AppSettings.VPDMessageType, and files the user picks with Add Doc. It lists them and
 * opens the fax form once every document is Ready. Startup authentication runs through
 * Run_ThreadedTask, while view, status and version refreshes go through Run_TaskOnSTAThread
 * wrappers. All of these share AppState: the document list AppState.AppDocs.Documents, the AppAuth
 * flags, the settings and the temporary directories. When the form closes, it shuts down the pipe
 * server and purges leftover print files.
 */
namespace SELVILOR.Printer
{
    using BrightIdeasSoftware;
    using global::WF.SDK.Common;
    using global::WF.SDK.Mgt;
    using global::WF.SDK.Models;
    using System;
    using System.Collections.Concurrent;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Provides the form needed to print a fax document.
    /// </summary>
    public class frmMain : WFForm
    {
        // Constants
        #region "** CONST **"

        /// <summary>
        /// Form Name
        /// </summary>
        public const string MODNAME = "frmMain";

        /// <summary>
        /// Value for a WmCopyData Message.
        /// </summary>
        public const int WM_COPYDATA = 0x4A; // 74

        #endregion

        // Private Members
        #region "** PRIVATE COMPONENTS **"

        [StructLayout(LayoutKind.Sequential)]
        internal struct COPYDATASTRUCT
        {
            /// <summary>
            /// data that will be passed to the recieving process.
            /// </summary>
            internal UIntPtr dwData;

            /// <summary>
            /// size of data to be passed to the recieving process.
            /// </summary>
            internal uint cbData;

            /// <summary>
            /// data pointer to be passed to the recieving process.
            /// </summary>
            internal IntPtr lpData;
        }

        #endregion

        // Components
        #region "** COMPONENTS **"

        /// <summary>
        /// Start Fax button
        /// </summary>
        private Button cmdStartFax;
        /// <summary>
        /// Add Document button
        /// </summary>
        private Button cmdAddDoc;
        /// <summary>
        /// Delete Document button
        /// </summary>
        private Button cmdDeleteDoc;
        /// <summary>
        /// Settings button
        /// </summary>
        private Button cmdSettings;
        /// <summary>
        /// Context Menu for the Document List
        /// </summary>
        private ContextMenuStrip ctx;
        /// <summary>
        /// Tool Tip Control
        /// </summary>
        private ToolTip tt;
        /// <summary>
        /// Document List
        /// </summary>
        private ObjectListView olv;
        /// <summary>
        /// Image Displayed at the top of the form.
        /// </summary>
        private PictureBox picLogo;
        /// <summary>
        /// StatusStrip
        /// </summary>
        private StatusStrip sb;
        /// <summary>
        /// Status Text
        /// </summary>
        private ToolStripStatusLabel sbStatus;

        /// <summary>
        /// Windows Forms Designer container to hold existing components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        // Constructor(s)
        #region "** CONSTRUCTOR **"

        /// <summary>
        /// Initializes a new instance of the <see cref="frmMain"/> class.
        /// </summary>
        public frmMain()
        {
            // InitializeComponent must run before WhitelabelSetup, because WhitelabelSetup assigns
            // picLogo.Image and picLogo only exists once the designer code has created it.
            InitializeComponent();
            WhitelabelSetup();
            // In the Windows Forms designer the constructor stops here, so no startup thread, pipe
            // subscription or AppState access runs at design time.
            if (this.DesignMode == true)
            {
                return;
            }

            // Start Processing
            /////////////////////////////////////////////
            AppState.Debug_StartForm(true);

            // Settings stays disabled and the wait cursor stays on until Startup_Threaded resets
            // both through Invoke. Update_View_Priv reads this cursor to decide whether Settings
            // may be enabled.
            cmdSettings.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            // Authentication runs through Run_ThreadedTask instead of inline, so the constructor
            // returns and the form can be shown while Startup_Threaded is still working.
            GenericArg arg = new GenericArg(Startup_Threaded);
            Run_ThreadedTask(arg); //The user interface is responsive, as the startup is now loading async within threads

            if (AppState.AppSettings.VPDMessageType == VPDMessageType.NamedPipes)
            {
                // Any message queued before this subscription would raise no event, so the queue
                // count is checked right after subscribing and existing messages are drained at
                // once.
                PipeServer.Instance.OnMessageReceived += PipeServer_OnMessageReceived;
                if (PipeServer.Instance.MessageCount > 0)
                {
                    // A null argument is enough because ProcessMessages_FromPipeServer_Priv never
                    // reads the event args; it dequeues directly from PipeServer.Instance.
                    this.PipeServer_OnMessageReceived(null); //No message since this is in memory message.
                }
            }

            // Columns and bindings are set up here, and Update_View computes button states from
            // whatever authentication state exists at this moment. Startup_Threaded calls
            // Update_View again once authentication has finished.
            Create_Olv_Columns();
            Update_View();

            AppState.Debug_WriteLine($"{MODNAME} {MODNAME} Started()");
            AppState.Debug_WriteLine($"Setting: {nameof(AppSettings.VPDMessageType)} = {AppState.AppSettings.VPDMessageType}");
            AppState.Debug_WriteLine($"Setting: {nameof(AppSettings.APIEndpoint)} = {AppState.AppSettings.APIEndpoint}");
            AppState.Debug_WriteLine($"Setting: {nameof(AppSettings.APIEncoding)} = {AppState.AppSettings.APIEncoding}");
        } // frmMain()

        /// <summary>
        /// Whitelabel form set up
        /// </summary>
        private void WhitelabelSetup()
        {
            // Branding comes from WhitelabelHelper before the base form applies its own whitelabel
            // settings.
            this.picLogo.Image = WhitelabelHelper.MainLogo;
            this.Text = WhitelabelHelper.AppName;
            base.WhitelabelSetup();
        } // WhitelabelSetup()
        /// <summary>
        /// Creates the OLV columns.
        /// </summary>
        private void Create_Olv_Columns()
        {
            // Clearing and rebinding happens on every call. The column setup below is guarded, so
            // calling this method again does not duplicate columns.
            olv.ClearObjects();
            olv.UseCustomSelectionColors = true;
            olv.HighlightBackgroundColor = AppState.AccentPrimary;
            olv.HighlightForegroundColor = Color.White;


            // Columns are built only when the list has none, which keeps repeated calls
            // idempotent.
            if (olv.Columns.Count == 0)
            {
                olv.Columns.Clear();

                // The second argument is an aspect name that ObjectListView resolves by name
                // against Doc, so it must match the Doc property name exactly.
                OLVColumn olvcol = new OLVColumn("Document", "DocName");
                // Widths are fractions of the current list width. With the designer width of 388,
                // Document and Status get 129 each and Pages gets 97, leaving the remainder
                // unused.
                olvcol.Width = olv.Width / 3;
                olv.Columns.Add(olvcol);

                OLVColumn olvpg = new OLVColumn("Pages", "PageCount");
                olvpg.Width = olv.Width / 4;
                olv.Columns.Add(olvpg);

                OLVColumn olvstatus = new OLVColumn("Status", "DocumentStatus");
                olvstatus.Width = olv.Width / 3;
                olv.Columns.Add(olvstatus);
            }
            // The list is bound directly to the shared AppState.AppDocs.Documents collection, so
            // code elsewhere that adds or removes documents only needs to refresh the view.
            olv.SetObjects(AppState.AppDocs.Documents);
        } // Create_Olv_Columns()
        #endregion

        // Methods
        #region "** METHODS **"

        /// <summary>
        /// Implements the Set Status Bar Method
        /// </summary>
        /// <param name="status">The StatusBar text to display</param>
        protected override void Set_StatusBar_Priv(GenericArg status)
        {
            // status.AsString supplies the text, with "Status: OK" passed as the fallback value.
            this.sbStatus.Text = status.AsString("Status: OK");
        } // Set_StatusBar_Priv()

        /// <summary>
        /// Checks the version of the application and determines if an update is needed.
        /// If an update is needed, the update form is shown.
        /// </summary>
        public void CheckVersion()
        {
            // The check is wrapped in a GenericArg and handed to Run_TaskOnSTAThread because it
            // may create and show frmUpdate owned by this form.
            GenericArg arg = new GenericArg(CheckVersion_Priv);
            Run_TaskOnSTAThread(arg);
        } // CheckVersion()

        /// <summary>
        /// Checks the version of the application and determines if an update is needed.
        /// If an update is needed, the update form is shown.
        /// </summary>
        private void CheckVersion_Priv(GenericArg arg)
        {
            try
            {
                // The update form appears only when an update is needed and the user has not set
                // HideUpdate. Any exception is swallowed, so a failed version check never
                // interrupts startup.
                if (VersionHelper.NeedsUpdate && !AppState.AppSettings.HideUpdate)
                {
                    frmUpdate f = new frmUpdate();
                    f.Show(this);
                }
            }
            catch { }
        } // CheckVersion_Priv()

        /// <summary>
        /// Updates the Status Bar.
        /// </summary>
        public void Update_StatusBar()
        {
            // This goes through Run_TaskOnSTAThread because it is called from Startup_Threaded,
            // which runs as a threaded task.
            GenericArg arg = new GenericArg(Update_StatusBar_Priv);
            Run_TaskOnSTAThread(arg);
        } // Update_StatusBar()

        /// <summary>
        /// Updates the Status Bar.
        /// </summary>
        private void Update_StatusBar_Priv(GenericArg arg)
        {
            // The checks run in priority order and the first failing one sets the text. An API
            // failure therefore hides authentication problems, and a missing product is reported
            // only after a user has been found.
            if (AppState.AppAuth.ApiFailed == true)
            {
                this.Set_StatusBar("Status: API call failed.");

            }
            else if (AppState.AppAuth.IsAuthenticated == false)
            {
                this.Set_StatusBar("Status: User Authentication failed. Check your settings.");

            }
            else if (AppState.AppAuth.CurrentUser == null)
            {
                this.Set_StatusBar("Status: Could not find user info. Check your settings.");

            }
            else if (AppState.AppAuth.CurrentProduct == null)
            {
                this.Set_StatusBar("Status: No product found for user. Check your settings.");

            }
            else
            {
                this.Set_StatusBar("Status: OK.  User and Product selected.");
            }
        } // Update_StatusBar_Priv()

        /// <summary>
        /// Updates the main UI View
        /// </summary>
        private void Update_View(bool refreshOlv = true)
        {
            // refreshOlv travels as the GenericArg argument and is read back in Update_View_Priv
            // through AsBool(true). Passing false keeps the list binding and only re-evaluates the
            // buttons.
            GenericArg arg = new GenericArg(Update_View_Priv, refreshOlv);
            Run_TaskOnSTAThread(arg);
        } // Update_View()

        /// <summary>
        /// Updates the main UI View
        /// </summary>
        private void Update_View_Priv(GenericArg arg)
        {
            // Init
            this.cmdDeleteDoc.Enabled = false;
            // Every action button is first reset to disabled and then re-enabled by the rules
            // below, so no state carries over from an earlier evaluation.
            this.cmdAddDoc.Enabled = false;
            this.cmdStartFax.Enabled = false;
            // Settings stays disabled while the startup still runs under the wait cursor.
            this.cmdSettings.Enabled = this.Cursor != Cursors.WaitCursor;

            // Refresh
            if (arg.AsBool(true) == true)
            {
                // Clearing before SetObjects forces the list to redraw items that were added to
                // the shared collection from other threads.
                olv.ClearObjects();
                olv.SetObjects(AppState.AppDocs.Documents);
            }

            // Evaluate
            if (AppState.AppDocs.Documents.Count > 0)
            {
                // Delete needs only one document, but Start Fax also needs authentication and
                // every document Ready. For example, two Ready documents and one still Processing
                // leave Start Fax disabled.
                this.cmdDeleteDoc.Enabled = true;
                if (AppState.AppAuth.IsAuthenticated == true && AppState.AppDocs.Documents.All(i => i.DocumentStatus == DocumentStatus.Ready))
                {
                    this.cmdStartFax.Enabled = true;
                }
            }
            if (AppState.AppAuth.IsAuthenticated == true)
            {
                // Adding documents depends only on authentication, not on the list contents.
                this.cmdAddDoc.Enabled = true;
            }
        } // Update_View_Priv()

        /// <summary>
        /// Responds to messages sent by the Pipe Server
        /// </summary>
        private void PipeServer_OnMessageReceived(MessageReceivedArgs args)
        {
            // Events are ignored if the transport setting is no longer NamedPipes.
            if (AppState.AppSettings.VPDMessageType != VPDMessageType.NamedPipes)
            {
                return;
            }
            GenericArg arg = new GenericArg(ProcessMessages_FromPipeServer_Priv, args);
            // Queue draining runs through Run_ThreadedTask so the thread raising the pipe event is
            // not blocked while documents are processed.
            Run_ThreadedTask(arg);
        } // PipeServer_OnMessageReceived()

        /// <summary>
        /// Responds to messages sent by the Pipe Server, processing the queue
        /// </summary>
        private void ProcessMessages_FromPipeServer_Priv(GenericArg arg)
        {
            if (AppState.AppSettings.VPDMessageType != VPDMessageType.NamedPipes)
            {
                return;
            }
            // The processing method repeats the transport check because it can also be reached
            // through the constructor's direct call.
            AppState.Debug_WriteLine($"{MODNAME} {nameof(ProcessMessages_FromPipeServer_Priv)}() msg count:{PipeServer.Instance.MessageCount}");
            // The loop drains the whole queue, so one event can process several documents, and
            // messages enqueued while the loop runs are picked up as well.
            while (PipeServer.Instance.MessageCount > 0)
            {
                Message msg = PipeServer.DequeueMessage();
                ProcessMessage_Priv(msg);
            }
            // A single view refresh follows the batch. Each ProcessMessage_Priv success already
            // requests its own refresh too.
            Update_View();

            // An optional continuation supplied in the GenericArg runs only after every queued
            // message has been handled.
            if (arg.callbackMethod != null)
                arg.callbackMethod(arg);
        }
        /// <summary>
        /// Responds to messages received via the WmCopyDataMessage type.
        /// </summary>
        /// <param name="m">A Windows API Message</param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // WM_COPYDATA is interpreted only when that transport is selected. Every message,
            // handled or not, still reaches base.WndProc below.
            if (AppState.AppSettings.VPDMessageType == VPDMessageType.WmCopyData)
            {
                if (m.Msg == frmMain.WM_COPYDATA)
                {
                    try
                    {
                        // The WM_COPYDATA lParam points to a COPYDATASTRUCT. PtrToStringUni with
                        // no length reads lpData as a null-terminated UTF-16 string. The sender's
                        // buffer is valid only while this message is being handled, so the text is
                        // copied into a managed string here, before any work moves to another
                        // thread.
                        COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                        string strMessage = Marshal.PtrToStringUni(cds.lpData);
                        int intData1 = (int)cds.dwData.ToUInt32();
                        // The message content is later treated as the path of the INI file
                        // produced by the printer driver.
                        Message msg = new Message(strMessage);
                        GenericArg arg = new GenericArg(ProcessMessage_FromWmCopyData_Priv, msg);
                        // Processing is queued on a worker task so WndProc returns quickly.
                        // Malformed data is swallowed by the empty catch, so a bad message cannot
                        // break the window's message loop.
                        Run_ThreadedTask(arg);
                    }
                    catch (Exception)
                    { }
                }
            } //VPDMessageType.WmCopyData

            //Be sure to pass along to the base class.
            base.WndProc(ref m);
        } // WndProc()

        /// <summary>
        /// Processes a message received via the WmCopyDataMessage type.
        /// </summary>
        /// <param name="arg">Thread Data</param>
        private void ProcessMessage_FromWmCopyData_Priv(GenericArg arg)
        {
            AppState.Debug_WriteLine($"{MODNAME} {nameof(ProcessMessage_FromWmCopyData_Priv)}() Called.");
            // Calls queued under WmCopyData are discarded if the setting has since changed.
            if (AppState.AppSettings.VPDMessageType != VPDMessageType.WmCopyData)
            {
                return;
            }
            AppState.Debug_WriteLine($"{MODNAME} {nameof(ProcessMessage_FromWmCopyData_Priv)}() Processing.");
            Message msg = PipeServer.DequeueMessage();
            // The processed message is the one built in WndProc and carried in arg.argument.
            ProcessMessage_Priv((Message)arg.argument);
            Update_View();

            if (arg.callbackMethod != null)
                arg.callbackMethod(arg);
        } // ProcessMessage_FromWmCopyData_Priv()

        /// <summary>
        /// Processes a message sent by the app printer driver
        /// </summary>
        /// <param name="msg">Message</param>
        private void ProcessMessage_Priv(Message msg)
        {
            try
            {
                // Status updates go through AppState.FormInstance_Set_StatusBar because this
                // method runs on worker tasks, not on the form's thread.
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Processing a printed file.  Please wait...");
                string fileName = msg.Content;
                AppState.Debug_WriteLine($"{MODNAME} ProcessMessage(): {fileName}");
                // The message must name an existing INI file. Otherwise the throw lands in the
                // catch below, which logs it and shows the error status without adding anything.
                if (File.Exists(fileName) == false)
                {
                    throw new FileNotFoundException($"The INI file embeded in the message \"{fileName}\" was NOT FOUND.");
                }
                // The INI file's directory is remembered so frmMain_FormClosed can purge leftover
                // print files from it.
                AppState.PrinterDirectory = Path.GetDirectoryName(fileName);

                Doc doc = new Doc();
                // The document is loaded from the INI path with source DocumentSource.TwoPilots.
                doc.Load(fileName, DocumentSource.TwoPilots);

                // The user comparison ignores case. Documents printed by another user are skipped
                // with only a debug line, and the status text is left unchanged.
                if (doc.UserName.ToLower() != AppEnv.UserName.ToLower())
                {
                    AppState.Debug_WriteLine($"{MODNAME} ProcessMessage(): {fileName} is for a different user.  Ignoring.");

                    return;
                }

                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Processing a printed file.  Please wait...");
                // Every listed file must exist: the list count is compared with the count of
                // existing entries. With three files of which two exist, 3 ≠ 2 and the
                // FileNotFoundException is thrown.
                if (doc.Files.Count != doc.Files.Count(i => File.Exists(i)))
                {
                    throw new FileNotFoundException($"Some files in the file list were NOT FOUND.");
                }

                // Ready is set before ProcessDocFile, and this status is what Update_View_Priv
                // requires of every document before enabling Start Fax.
                doc.DocumentStatus = DocumentStatus.Ready;

                // The document is processed into AppState.TempDirectory before it is added, so if
                // processing throws, it never appears in the list.
                Doc.ProcessDocFile(doc, AppState.TempDirectory);
                AppState.AppDocs.Documents.Add(doc);

                // Refresh List of Docs
                Update_View();
                AppState.Debug_WriteLine($" {MODNAME} ProcessMessage(): Successfully processed {doc.DocName}");
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Successfully processed " + doc.DocName);
            }
            catch (Exception ex)
            {
                // Every failure along the path ends here: it is logged, the status shows a generic
                // error, and the document list is left untouched.
                AppState.Debug_WriteLine($"***Error in {MODNAME} ProcessMessage() : {ex.Message}");
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Error processing printed document.");
            }
            finally
            {
            }
        } // ProcessMessage_Priv()

        /// <summary>
        /// Pings the network for confirmatio of Web Application status.
        /// </summary>
        private void Ping_Threaded(GenericArg arg)
        {
            // Ping
            var result = ApiHelper.Ping(arg.argument.ToString());
            // The ping target is the GenericArg argument converted with ToString.
            if (result.Success == false)
            {
                // ApiFailed is the flag Update_StatusBar_Priv checks first, so it overrides every
                // other status.
                AppState.AppAuth.ApiFailed = true;
                AppState.FormInstance_Show_MessageBox(FormName.Main, new MessageBoxDesc("There was a problem communicating with the Fax API. \r\nPlease check your network connection, and the API endpoint in advanced settings.", "API Error", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly));
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: API call failed.");
                return;
            }
            
            // API Ready
            AppState.AppAuth.ApiFailed = false;
            // A successful ping clears the flag, which lets later status updates report
            // authentication state again.
            AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: API responded normally.");

            return;
        } // Ping_Threaded()

        /// <summary>
        /// A Startup Method that is processed bythe backgound thread.
        /// </summary>
        private void Startup_Threaded(GenericArg arg)
        {
            // Authenticaiton Processing
            bool success = AppState.AppAuth.StartupProcessing();
            // This method runs as a threaded task, so UI changes go through Invoke on the UI
            // thread. Settings and the cursor are restored whatever the authentication result, and
            // restoring the cursor is what later lets Update_View_Priv keep Settings enabled.
            this.cmdSettings.Invoke(new MethodInvoker( () =>
            {
                try
                {
                    this.cmdSettings.Enabled = true;
                    this.Cursor = Cursors.Default;

                }
                catch { }
            })); //allow user to interact now
            // On an API failure the method shows a message box and returns early, skipping the
            // view refresh, the status summary and the update check.
            if (AppState.AppAuth.ApiFailed == true)
            {
                AppState.AppAuth.ApiFailed = true;
                AppState.FormInstance_Show_MessageBox(FormName.Main, new MessageBoxDesc("There was a problem communicating with the Fax API. Please check your network connection, and the API endpoint in advanced settings.", "API Error", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly));
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: API call failed.");
                return;
            }

            // Refrsh UI
            Update_View();

            // Print Status
            Update_StatusBar();
            // Check for Updates
            CheckVersion();
        } // Startup_Threaded()

        /// <summary>
        /// A Method that handles extracting the local file data.
        /// </summary>
        /// <param name="arg">Thread Arguments</param>
        private void ProcessLocalFile_Threaded(GenericArg arg)
        {
            // Any argument that is not a Doc makes the task return without doing anything.
            Doc doc = null;
            if (arg.argument is Doc)
            {
                doc = (Doc)arg.argument;
            }
            else
            {
                return;
            }
            // The document is listed right away with its Processing status, which keeps Start Fax
            // disabled until conversion finishes.
            AppState.AppDocs.Documents.Add(doc);
            Update_View();
            try
            {
                // LoadLocalFile converts to TIFF and returns a Doc whose status is set by the
                // conversion. Only a Ready result is marked Selected.
                doc = ApiHelper.LoadLocalFile(doc, FileFormat.Tiff);
                if (doc.DocumentStatus == DocumentStatus.Ready)
                {
                    doc.Selected = true;
                }
                // If the returned object is not already in the shared list, it is added to it.
                if (AppState.AppDocs.Documents.Contains(doc) == false)
                {
                    AppState.AppDocs.Documents.Add(doc);
                }
                // Only a Failed status reports "UnSuccessfully."; every other status, including
                // Processing, reports "Successfully."
                Set_StatusBar("Status: " + doc.DocName + " processed " + (doc.DocumentStatus == DocumentStatus.Failed ? "UnSuccessfully." : "Successfully."));

            }
            catch (Exception e)
            {
                // If the conversion throws, the document is removed, so it does not stay listed as
                // Processing and block Start Fax.
                if (AppState.AppDocs.Documents.Contains(doc) == true)
                {
                    AppState.AppDocs.Documents.Remove(doc);
                }
                Set_StatusBar("Status: Error processing document.");
                AppState.Debug_WriteLine($"***Error in {MODNAME} bw_DoWork() TaskType.ProcessLocalFile: {e.Message}");
            }
            // The final refresh runs on both the success and the error path.
            Update_View();
        } // ProcessLocalFile_Threaded()

        #endregion

        // Events
        #region "** EVENTS **"

        /// <summary>
        /// Fires when the Settings button is clicked
        /// </summary>
        private void cmdSettings_Click(object sender, EventArgs evtArgs)
        {
            // Settings may change credentials or the endpoint, so both the buttons and the status
            // summary are recomputed after the modal dialog closes.
            frmSettings f = new frmSettings();
            f.ShowDialog(this);
            f.Dispose();
            Update_View();
            Update_StatusBar();
        }

        /// <summary>
        /// Fires when the Add Doc button is clicked
        /// </summary>
        private void cmdAddDoc_Click(object sender, EventArgs evtArgs)
        {
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                // Only one file can be picked, and it becomes one Doc.
                fileDialog.Multiselect = false;
                fileDialog.InitialDirectory = AppState.LastUserPath;
                fileDialog.Filter = "All Files (*.*)|*.*"
                    + "|Image Files|*.jpeg;*.jpg;*.png;*.gif;*.tiff;*.tif;*.bmp"
                    + "|PostScript (pdf, ps and eps)|*.pdf;*.ps;*.eps"
                    + "|Microsoft Office Files|*.doc;*.docx;*.xls;*.xlsx;*.ppt;*.pptx;*.pub"
                    + "|Text Files (txt, rtf, html)|*.txt;*.rtf;*.html";
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        string fileName = fileDialog.FileName;
                        AppState.LastUserPath = Path.GetDirectoryName(fileName);
                        // The "All Files" filter lets any file through, so this lowercase lookup
                        // in AppState.SupportedFileExtentions is the real gate. For example,
                        // ".PDF" becomes ".pdf" before the lookup.
                        if (AppState.SupportedFileExtentions.Contains(Path.GetExtension(fileName).ToLower()))
                        {
                            // Conversion is moved off the UI thread into
                            // ProcessLocalFile_Threaded. The Doc starts as Processing, so the
                            // dialog closes immediately.
                            Doc doc = new Doc() { DocName = Path.GetFileName(fileName), SourceDocPath = fileName, DocumentSource = DocumentSource.LocalFileSystem, DocumentStatus = DocumentStatus.Processing };
                            GenericArg arg = new GenericArg(ProcessLocalFile_Threaded, doc);
                            Run_ThreadedTask(arg);
                        }
                        else
                        {
                            MessageBox.Show(this, "The selected file is not one of the supported Fax Document types.", "Document Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                    }
                    catch (Exception x)
                    {
                        AppState.Debug_WriteLine($"Exception in {nameof(cmdAddDoc_Click)}(): {x.Message}");
                        MessageBox.Show(this, "Failed to convert document.", "Document Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                }
            }
        } // cmdAddDoc_Click()

        /// <summary>
        /// Fires when the Delete Doc button is clicked
        /// </summary>
        private void cmdDeleteDoc_Click(object sender, EventArgs evtArgs)
        {
            try
            {
                // SelectedObject is null when no row is selected. Whatever happens with the cast
                // or the removal, exceptions are only logged.
                Doc doc = (Doc)olv.SelectedObject;
                AppState.AppDocs.Documents.Remove(doc);
                Update_View();
            }
            catch (Exception e)
            {
                AppState.Debug_WriteLine($"Exception in {nameof(cmdDeleteDoc_Click)}(): {e.Message}");
            }
        } // cmdDeleteDoc_Click()

        /// <summary>
        /// Fires when the Start Fax button is clicked
        /// </summary>
        private void cmdStartFax_Click(object sender, EventArgs evtArgs)
        {
            frmFax f = null;
            try
            {
                // Show Form
                f = new frmFax();
                // The fax dialog is modal. Only an OK result clears the document list; the finally
                // block still disposes the dialog on that return path.
                DialogResult result = f.ShowDialog(this);

                if (result == DialogResult.OK)
                {
                    AppState.AppDocs.Clear();
                    Update_View();
                    return;
                }
            }
            catch (Exception e)
            {
                AppState.Debug_WriteLine($"Exception in {nameof(cmdStartFax_Click)}(): {e.Message}");
            }
            finally
            {
                f.Dispose();
                this.Visible = true;
            }
        } // cmdStartFax_Click()

        /// <summary>
        /// Fires when the formMain is closed.
        /// </summary>
        private void frmMain_FormClosed(object sender, FormClosedEventArgs evtArgs)
        {
            // Dispose of any items that must be closed
            if (AppState.AppSettings.VPDMessageType == VPDMessageType.NamedPipes)
            {
                // The pipe server is shut down only when it was the active transport.
                PipeServer.DestroyServer();
            }

            // Purge temporary printing files...
            if (AppState.DeleteFiles == true)
            {
                AppState.Debug_WriteLine("Starting : Deleting temporary print files...");
                this.Set_StatusBar("Status: Deleting Temporary Print Files.");
                // ".ini" is added to the shared extension list so the driver's INI files are
                // purged along with the document files.
                AppState.SupportedFileExtentions.Add(".ini");

                // Purge from the Printer Directory (some files may be left behind).
                if (System.IO.Directory.Exists(AppState.PrinterDirectory))
                {
                    try
                    {
                        // Both the printer directory and the purge directory are cleaned with the
                        // current time as the cut-off. A failure in one is logged and does not
                        // stop the other.
                        FileHelper.DeleteOldFiles_Fast(AppState.PrinterDirectory, AppState.SupportedFileExtentions, DateTime.Now);
                    }
                    catch (Exception e)
                    {
                        AppState.Debug_WriteLine($"Error: Deleting temporary print files: {e.Message}");
                    }
                }

                // Purge from the Purge Directory (some files may be left behind).
                if (System.IO.Directory.Exists(AppState.PurgeDirectory))
                {
                    try
                    {
                        FileHelper.DeleteOldFiles_Fast(AppState.PurgeDirectory, AppState.SupportedFileExtentions, DateTime.Now, true, true, 0);
                    }
                    catch (Exception e)
                    {
                        AppState.Debug_WriteLine($"Error: Deleting temporary print files: {e.Message}");
                    }
                }
                AppState.Debug_WriteLine("Finished : Deleting temporary print files.");
            }
        } // frmMain_FormClosed()

        /// <summary>
        /// Fires when a cell is right clicked in the Document List
        /// </summary>
        private void olv_CellRightClick(object sender, CellRightClickEventArgs e)
        {
            // The menu is rebuilt on every right click, so the "Save File(s) As..." entry follows
            // the current AppState.AllowSaveTiff value.
            if (olv.SelectedObject != null)
            {
                ctx.Items.Clear();
                ctx.Items.Add("Delete");
                if (AppState.AllowSaveTiff)
                {
                    ctx.Items.Add("Save File(s) As...");
                }
                ctx.Show((Control)sender, e.Location);
            }
        } // olv_CellRightClick()

        /// <summary>
        /// Fires when an item from the ctx menu is clicked.
        /// </summary>
        private void ctx_ItemClicked(object sender, ToolStripItemClickedEventArgs evtArgs)
        {
            Doc doc = null;
            if (olv.SelectedObject is Doc)
            {
                doc = (Doc)olv.SelectedObject;
            }
            if (doc == null)
            {
                return;
            }

            // The switch matches the lowercased item text, so these cases must stay in step with
            // the labels added in olv_CellRightClick.
            switch (evtArgs.ClickedItem.Text.ToLower())
            {
                case "delete":
                    try
                    {
                        AppState.AppDocs.Documents.Remove(doc);
                        Update_View();
                    }
                    catch (Exception x)
                    {
                        AppState.Debug_WriteLine($"Exception in {nameof(ctx_ItemClicked)}() delete document action: " + x.Message);
                    }
                    break;

                case "save file(s) as...":
                    try
                    {
                        SaveDoc(doc);
                    }
                    catch (Exception x)
                    {
                        AppState.Debug_WriteLine($"Exception in {nameof(ctx_ItemClicked)}() save as action: " + x.Message);
                    }
                    break;

                default:
                    return;
            }
        } // ctx_ItemClicked()

        /// <summary>
        /// Saves the selected document through Doc.CombineAndSaveAs to a chosen path, starting in
        /// AppState.LastUserPath. A failure only changes the status text. The dialog offers .tiff
        /// and .pdf extensions.
        /// </summary>
        private void SaveDoc(Doc doc)
        {
            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                fileDialog.InitialDirectory = AppState.LastUserPath;
                fileDialog.Filter = "Tiff files (*.tiff)|*.tiff"
                    + "|Tiff files (*.pdf)|*.pdf";
                fileDialog.FileName = doc.DocName;
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        string fileName = fileDialog.FileName;
                        Doc.CombineAndSaveAs(doc, fileName);
                        this.Set_StatusBar("Status: Document Saved.");
                    }
                    catch (Exception)
                    {
                        this.Set_StatusBar("Status: Failed to Save document.");
                    }
                }
            }
        } //SaveDoc()
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer-owned components such as ctx and tt are disposed through this container
            // before the base form is disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        // Designer generated code
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cmdStartFax = new System.Windows.Forms.Button();
            this.cmdAddDoc = new System.Windows.Forms.Button();
            this.cmdDeleteDoc = new System.Windows.Forms.Button();
            this.cmdSettings = new System.Windows.Forms.Button();
            this.ctx = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.olv = new BrightIdeasSoftware.ObjectListView();
            this.sb = new System.Windows.Forms.StatusStrip();
            this.sbStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.picLogo = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.olv)).BeginInit();
            this.sb.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdStartFax
            // 
            this.cmdStartFax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdStartFax.Location = new System.Drawing.Point(16, 411);
            this.cmdStartFax.Name = "cmdStartFax";
            this.cmdStartFax.Size = new System.Drawing.Size(80, 45);
            this.cmdStartFax.TabIndex = 0;
            this.cmdStartFax.Text = "Start Fax";
            this.cmdStartFax.UseVisualStyleBackColor = true;
            this.cmdStartFax.Click += new System.EventHandler(this.cmdStartFax_Click);
            // 
            // cmdAddDoc
            // 
            this.cmdAddDoc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdAddDoc.Location = new System.Drawing.Point(117, 411);
            this.cmdAddDoc.Name = "cmdAddDoc";
            this.cmdAddDoc.Size = new System.Drawing.Size(80, 45);
            this.cmdAddDoc.TabIndex = 1;
            this.cmdAddDoc.Text = "Add Doc";
            this.cmdAddDoc.UseVisualStyleBackColor = true;
            this.cmdAddDoc.Click += new System.EventHandler(this.cmdAddDoc_Click);
            // 
            // cmdDeleteDoc
            // 
            this.cmdDeleteDoc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdDeleteDoc.Location = new System.Drawing.Point(217, 411);
            this.cmdDeleteDoc.Name = "cmdDeleteDoc";
            this.cmdDeleteDoc.Size = new System.Drawing.Size(80, 45);
            this.cmdDeleteDoc.TabIndex = 2;
            this.cmdDeleteDoc.Text = "Delete Doc";
            this.cmdDeleteDoc.UseVisualStyleBackColor = true;
            this.cmdDeleteDoc.Click += new System.EventHandler(this.cmdDeleteDoc_Click);
            // 
            // cmdSettings
            // 
            this.cmdSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdSettings.Location = new System.Drawing.Point(318, 411);
            this.cmdSettings.Name = "cmdSettings";
            this.cmdSettings.Size = new System.Drawing.Size(80, 45);
            this.cmdSettings.TabIndex = 3;
            this.cmdSettings.Text = "Settings";
            this.cmdSettings.UseVisualStyleBackColor = true;
            this.cmdSettings.Click += new System.EventHandler(this.cmdSettings_Click);
            // 
            // ctx
            // 
            this.ctx.Name = "ctx";
            this.ctx.Size = new System.Drawing.Size(61, 4);
            this.ctx.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ctx_ItemClicked);
            // 
            // olv
            // 
            this.olv.AlternateRowBackColor = System.Drawing.Color.Maroon;
            this.olv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.olv.EmptyListMsg = "No Documents";
            this.olv.FullRowSelect = true;
            this.olv.HideSelection = false;
            this.olv.Location = new System.Drawing.Point(12, 123);
            this.olv.MultiSelect = false;
            this.olv.Name = "olv";
            this.olv.Size = new System.Drawing.Size(388, 272);
            this.olv.TabIndex = 5;
            this.olv.UseCompatibleStateImageBehavior = false;
            this.olv.View = System.Windows.Forms.View.Details;
            this.olv.CellRightClick += new System.EventHandler<BrightIdeasSoftware.CellRightClickEventArgs>(this.olv_CellRightClick);
            // 
            // sb
            // 
            this.sb.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sbStatus});
            this.sb.Location = new System.Drawing.Point(0, 476);
            this.sb.Name = "sb";
            this.sb.Size = new System.Drawing.Size(412, 22);
            this.sb.TabIndex = 8;
            this.sb.Text = "statusStrip1";
            // 
            // sbStatus
            // 
            this.sbStatus.Name = "sbStatus";
            this.sbStatus.Size = new System.Drawing.Size(60, 17);
            this.sbStatus.Text = "Status: Ok";
            // 
            // picLogo
            // 
            this.picLogo.BackColor = System.Drawing.Color.Transparent;
            this.picLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.picLogo.Location = new System.Drawing.Point(12, 12);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(388, 100);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picLogo.TabIndex = 6;
            this.picLogo.TabStop = false;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(412, 498);
            this.Controls.Add(this.sb);
            this.Controls.Add(this.picLogo);
            this.Controls.Add(this.olv);
            this.Controls.Add(this.cmdSettings);
            this.Controls.Add(this.cmdDeleteDoc);
            this.Controls.Add(this.cmdAddDoc);
            this.Controls.Add(this.cmdStartFax);
            this.MinimumSize = new System.Drawing.Size(420, 525);
            this.Name = "frmMain";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.olv)).EndInit();
            this.sb.ResumeLayout(false);
            this.sb.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    } // frmMain
    /// <summary>
    /// Event arguments that carry an optional message id; the parameterless constructor leaves
    /// MessageId as Guid.Empty. The handler in frmMain ignores them and drains the pipe queue
    /// instead.
    /// </summary>
    public class MessageReceivedArgs : EventArgs
    {
        public Guid MessageId { get; set; }
        public MessageReceivedArgs() { }
        public MessageReceivedArgs(Guid messageId) { this.MessageId = messageId; }
    }
}
