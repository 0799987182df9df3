/*
 * Shows the installed and latest versions of the program and lets the user either start the
 * updater or dismiss the dialog. The constructor builds the controls first and only then fills the
 * two version labels from VersionHelper, replacing the designer's placeholder texts. Update Now
 * calls UpdateHelper.InstallUpdate and ends the whole application once the updater has started. If
 * the updater does not start, the dialog stays open and shows a message in its status bar. Later
 * closes the dialog with Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SELVILOR.Printer
{
    /// <summary>
    /// Offers a newer version of the program. Shown by frmMain when VersionHelper.NeedsUpdate is
    /// set and the HideUpdate setting is off.
    /// </summary>
    public class frmUpdate : WFForm
    {
        public const string MODNAME = "frmUpdate";

        #region Constructors

        public frmUpdate()
        {
            InitializeComponent();
            WhitelabelSetup();

            if (DesignMode)
                return;

            // A null version is shown as "unknown" instead of being formatted.
            lblInstalled.Text = "Installed version: " + (VersionHelper.InstalledVersion == null ? "unknown" : VersionHelper.InstalledVersion.ToString());
            lblLatest.Text = "Latest version: " + (VersionHelper.LatestVersion == null ? "unknown" : VersionHelper.LatestVersion.ToString());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Implements the Set Status Bar Method
        /// </summary>
        protected override void Set_StatusBar_Priv(GenericArg status)
        {
            sbStatus.Text = status.AsString("Status: OK");
        }

        #endregion

        #region Event Handlers

        private void cmdUpdateNow_Click(object sender, EventArgs e)
        {
            // The wait cursor covers the InstallUpdate call, which runs synchronously on the UI
            // thread. The cursor is reset before either outcome is reported.
            Cursor = Cursors.WaitCursor;
            Set_StatusBar("Status: Starting the updater...");

            bool started = UpdateHelper.InstallUpdate();

            Cursor = Cursors.Default;

            if (started)
            {
                // The updater replaces the program's files, so the program has to exit.
                AppState.Debug_WriteLine($"{MODNAME} Updater started. Exiting.");
                Application.Exit();
            }
            else
            {
                // This runs when InstallUpdate returns false. The dialog stays open, so the user
                // can try again or choose Later.
                Set_StatusBar("Status: The update failed to start.");
            }
        }

        private void cmdLater_Click(object sender, EventArgs e)
        {
            Form_Close(DialogResult.Cancel);
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        private Label lblMessage;
        private Label lblInstalled;
        private Label lblLatest;
        private Button cmdUpdateNow;
        private Button cmdLater;
        private StatusStrip sb;
        private ToolStripStatusLabel sbStatus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.lblInstalled = new Label();
            this.lblLatest = new Label();
            this.cmdUpdateNow = new Button();
            this.cmdLater = new Button();
            this.sb = new StatusStrip();
            this.sbStatus = new ToolStripStatusLabel();
            this.sb.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new Point(12, 15);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(203, 13);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "A new version is available.";
            // 
            // lblInstalled
            // 
            this.lblInstalled.AutoSize = true;
            this.lblInstalled.Location = new Point(12, 42);
            this.lblInstalled.Name = "lblInstalled";
            this.lblInstalled.Size = new Size(94, 13);
            this.lblInstalled.TabIndex = 1;
            this.lblInstalled.Text = "Installed version:";
            // 
            // lblLatest
            // 
            this.lblLatest.AutoSize = true;
            this.lblLatest.Location = new Point(12, 62);
            this.lblLatest.Name = "lblLatest";
            this.lblLatest.Size = new Size(82, 13);
            this.lblLatest.TabIndex = 2;
            this.lblLatest.Text = "Latest version:";
            // 
            // cmdUpdateNow
            // 
            this.cmdUpdateNow.Location = new Point(126, 92);
            this.cmdUpdateNow.Name = "cmdUpdateNow";
            this.cmdUpdateNow.Size = new Size(90, 30);
            this.cmdUpdateNow.TabIndex = 3;
            this.cmdUpdateNow.Text = "Update Now";
            this.cmdUpdateNow.UseVisualStyleBackColor = true;
            this.cmdUpdateNow.Click += new EventHandler(this.cmdUpdateNow_Click);
            // 
            // cmdLater
            // 
            this.cmdLater.Location = new Point(222, 92);
            this.cmdLater.Name = "cmdLater";
            this.cmdLater.Size = new Size(90, 30);
            this.cmdLater.TabIndex = 4;
            this.cmdLater.Text = "Later";
            this.cmdLater.UseVisualStyleBackColor = true;
            this.cmdLater.Click += new EventHandler(this.cmdLater_Click);
            // 
            // sb
            // 
            this.sb.Items.AddRange(new ToolStripItem[] {
            this.sbStatus});
            this.sb.Location = new Point(0, 134);
            this.sb.Name = "sb";
            this.sb.Size = new Size(324, 22);
            this.sb.SizingGrip = false;
            this.sb.TabIndex = 5;
            this.sb.Text = "statusStrip1";
            // 
            // sbStatus
            // 
            this.sbStatus.Name = "sbStatus";
            this.sbStatus.Size = new Size(64, 17);
            this.sbStatus.Text = "Status : OK";
            // 
            // frmUpdate
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(324, 156);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblInstalled);
            this.Controls.Add(this.lblLatest);
            this.Controls.Add(this.cmdUpdateNow);
            this.Controls.Add(this.cmdLater);
            this.Controls.Add(this.sb);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = MODNAME;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Update Available";
            this.sb.ResumeLayout(false);
            this.sb.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
