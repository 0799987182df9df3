using System;
using System.Windows.Forms;
using System.Drawing;

namespace SELVILOR.Printer
{
    /// <summary>
    /// Shows the debug log. AppState.Debug_StartForm opens it when the Debug setting is on, and
    /// AppState.Debug_WriteLine writes to it.
    /// </summary>
    public class frmDebug : WFForm
    {
        public const string MODNAME = "frmDebug";

        /// <summary>
        /// Set while WriteLine runs on a thread. Run_TaskOnSTAThread logs its own failures through
        /// AppState.Debug_WriteLine, which would call WriteLine again on the same thread.
        /// </summary>
        [ThreadStatic]
        private static bool _writing;

        #region Constructors

        public frmDebug()
        {
            InitializeComponent();
            WhitelabelSetup();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends one line to the log. Safe to call from any thread.
        /// </summary>
        public void WriteLine(string message)
        {
            if (_writing || IsDisposed || !IsHandleCreated)
                return;

            _writing = true;
            try
            {
                GenericArg arg = new GenericArg(WriteLine_Priv, message);
                Run_TaskOnSTAThread(arg);
            }
            finally
            {
                _writing = false;
            }
        }

        private void WriteLine_Priv(GenericArg arg)
        {
            txtLog.AppendText(DateTime.Now.ToString("HH:mm:ss.fff") + "  " + arg.AsString("") + Environment.NewLine);
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        private TextBox txtLog;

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
            this.txtLog = new TextBox();
            this.SuspendLayout();
            // 
            // txtLog
            // 
            this.txtLog.BackColor = SystemColors.Window;
            this.txtLog.Dock = DockStyle.Fill;
            this.txtLog.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtLog.Location = new Point(0, 0);
            // 0 lifts the 32767 character limit, which would otherwise stop AppendText.
            this.txtLog.MaxLength = 0;
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = ScrollBars.Both;
            this.txtLog.Size = new Size(584, 361);
            this.txtLog.TabIndex = 0;
            this.txtLog.WordWrap = false;
            // 
            // frmDebug
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(584, 361);
            this.Controls.Add(this.txtLog);
            this.Name = MODNAME;
            this.Text = "Debug Log";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
