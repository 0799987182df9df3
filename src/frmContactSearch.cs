using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using WF.SDK.Models;

namespace SELVILOR.Printer
{
    /// <summary>
    /// Hosts a ctrlContactSearch so the user can pick recipients from the contact list. The
    /// control's OK and Cancel buttons close this window through Form_Close.
    /// </summary>
    public class frmContactSearch : WFForm
    {
        public const string MODNAME = "frmContactSearch";

        private Guid _productId = Guid.Empty;

        #region Constructors

        public frmContactSearch(ViewMode viewMode, Guid productId)
        {
            InitializeComponent();
            WhitelabelSetup();

            // Closing the window in any way other than the control's OK reports Cancel.
            DialogResult = DialogResult.Cancel;

            _productId = productId;
            ctrlContactSearch.ViewMode = viewMode;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// The contacts checked when the user pressed OK. Empty after Cancel.
        /// </summary>
        public List<Contact> SelectedContacts
        {
            get { return ctrlContactSearch.SelectedContacts; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Implements the Set Status Bar Method. ctrlContactSearch reports here through
        /// AppState.FormInstance_Set_StatusBar(FormName.ContactSearch, ...).
        /// </summary>
        protected override void Set_StatusBar_Priv(GenericArg status)
        {
            sbStatus.Text = status.AsString("Status: OK");
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The first search runs once the window is shown, so the window is open (and found by
        /// AppState) when the control reports its status.
        /// </summary>
        private void frmContactSearch_Shown(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                ctrlContactSearch.Init(_productId);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        private ctrlContactSearch ctrlContactSearch;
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
            this.ctrlContactSearch = new ctrlContactSearch();
            this.sb = new StatusStrip();
            this.sbStatus = new ToolStripStatusLabel();
            this.sb.SuspendLayout();
            this.SuspendLayout();
            // 
            // ctrlContactSearch
            // 
            this.ctrlContactSearch.Dock = DockStyle.Fill;
            this.ctrlContactSearch.Location = new Point(0, 0);
            this.ctrlContactSearch.Name = "ctrlContactSearch";
            this.ctrlContactSearch.Size = new Size(784, 398);
            this.ctrlContactSearch.TabIndex = 0;
            // 
            // sb
            // 
            this.sb.Items.AddRange(new ToolStripItem[] {
            this.sbStatus});
            this.sb.Location = new Point(0, 398);
            this.sb.Name = "sb";
            this.sb.Size = new Size(784, 22);
            this.sb.TabIndex = 1;
            this.sb.Text = "statusStrip1";
            // 
            // sbStatus
            // 
            this.sbStatus.Name = "sbStatus";
            this.sbStatus.Size = new Size(64, 17);
            this.sbStatus.Text = "Status : OK";
            // 
            // frmContactSearch
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(784, 420);
            this.Controls.Add(this.ctrlContactSearch);
            this.Controls.Add(this.sb);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(640, 320);
            this.Name = MODNAME;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Contacts";
            this.Shown += new EventHandler(this.frmContactSearch_Shown);
            this.sb.ResumeLayout(false);
            this.sb.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
