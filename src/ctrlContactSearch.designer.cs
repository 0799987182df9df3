namespace SELVILOR.Printer
{
    partial class ctrlContactSearch
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.olv = new BrightIdeasSoftware.ObjectListView();
            this.olvColumn1 = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdSetRecipients = new System.Windows.Forms.Button();
            this.ctx = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pnlMgr = new System.Windows.Forms.Panel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cmdPageNavFirst = new System.Windows.Forms.Button();
            this.cmdPageNavPrev = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtPageNavPage = new System.Windows.Forms.TextBox();
            this.lblTotalPages = new System.Windows.Forms.Label();
            this.cmdPageNavNext = new System.Windows.Forms.Button();
            this.cmdPageNavLast = new System.Windows.Forms.Button();
            this.cmdPageNavRefresh = new System.Windows.Forms.Button();
            this.lblPageDisplaying = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.cboNavPageCount = new System.Windows.Forms.ComboBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.imgTool = new System.Windows.Forms.PictureBox();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.pnlNoMgr = new System.Windows.Forms.Panel();
            this.lblReason = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.olv)).BeginInit();
            this.pnlMgr.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgTool)).BeginInit();
            this.pnlNoMgr.SuspendLayout();
            this.SuspendLayout();
            // 
            // olv
            // 
            this.olv.AllColumns.Add(this.olvColumn1);
            this.olv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.olv.CheckBoxes = true;
            this.olv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumn1});
            this.olv.EmptyListMsg = "No Contacts Found";
            this.olv.FullRowSelect = true;
            this.olv.HighlightBackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(35)))), ((int)(((byte)(45)))));
            this.olv.HighlightForegroundColor = System.Drawing.Color.White;
            this.olv.Location = new System.Drawing.Point(5, 48);
            this.olv.MultiSelect = false;
            this.olv.Name = "olv";
            this.olv.Size = new System.Drawing.Size(770, 107);
            this.olv.TabIndex = 1;
            this.olv.UseCompatibleStateImageBehavior = false;
            this.olv.UseFiltering = true;
            this.olv.View = System.Windows.Forms.View.Details;
            this.olv.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.olv_ItemChecked);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Location = new System.Drawing.Point(580, 196);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(86, 33);
            this.cmdCancel.TabIndex = 10;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdSetRecipients
            // 
            this.cmdSetRecipients.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSetRecipients.Location = new System.Drawing.Point(689, 196);
            this.cmdSetRecipients.Name = "cmdSetRecipients";
            this.cmdSetRecipients.Size = new System.Drawing.Size(86, 33);
            this.cmdSetRecipients.TabIndex = 11;
            this.cmdSetRecipients.Text = "OK";
            this.cmdSetRecipients.UseVisualStyleBackColor = true;
            this.cmdSetRecipients.Click += new System.EventHandler(this.cmdSetRecipients_Click);
            // 
            // ctx
            // 
            this.ctx.Name = "ctx";
            this.ctx.Size = new System.Drawing.Size(61, 4);
            // 
            // pnlMgr
            // 
            this.pnlMgr.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMgr.Controls.Add(this.flowLayoutPanel2);
            this.pnlMgr.Controls.Add(this.olv);
            this.pnlMgr.Controls.Add(this.cmdSetRecipients);
            this.pnlMgr.Controls.Add(this.cmdCancel);
            this.pnlMgr.Controls.Add(this.flowLayoutPanel1);
            this.pnlMgr.Location = new System.Drawing.Point(1, 1);
            this.pnlMgr.Name = "pnlMgr";
            this.pnlMgr.Size = new System.Drawing.Size(778, 232);
            this.pnlMgr.TabIndex = 48;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel2.BackColor = System.Drawing.SystemColors.Window;
            this.flowLayoutPanel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.flowLayoutPanel2.Controls.Add(this.panel2);
            this.flowLayoutPanel2.Controls.Add(this.cmdPageNavFirst);
            this.flowLayoutPanel2.Controls.Add(this.cmdPageNavPrev);
            this.flowLayoutPanel2.Controls.Add(this.label1);
            this.flowLayoutPanel2.Controls.Add(this.txtPageNavPage);
            this.flowLayoutPanel2.Controls.Add(this.lblTotalPages);
            this.flowLayoutPanel2.Controls.Add(this.cmdPageNavNext);
            this.flowLayoutPanel2.Controls.Add(this.cmdPageNavLast);
            this.flowLayoutPanel2.Controls.Add(this.cmdPageNavRefresh);
            this.flowLayoutPanel2.Controls.Add(this.lblPageDisplaying);
            this.flowLayoutPanel2.Controls.Add(this.panel3);
            this.flowLayoutPanel2.Controls.Add(this.label2);
            this.flowLayoutPanel2.Controls.Add(this.cboNavPageCount);
            this.flowLayoutPanel2.Location = new System.Drawing.Point(5, 154);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(770, 36);
            this.flowLayoutPanel2.TabIndex = 49;
            this.flowLayoutPanel2.WrapContents = false;
            // 
            // panel2
            // 
            this.panel2.Location = new System.Drawing.Point(3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(39, 27);
            this.panel2.TabIndex = 9;
            // 
            // cmdPageNavFirst
            // 
            this.cmdPageNavFirst.Location = new System.Drawing.Point(49, 4);
            this.cmdPageNavFirst.Margin = new System.Windows.Forms.Padding(4);
            this.cmdPageNavFirst.Name = "cmdPageNavFirst";
            this.cmdPageNavFirst.Size = new System.Drawing.Size(35, 26);
            this.cmdPageNavFirst.TabIndex = 0;
            this.cmdPageNavFirst.Text = "<<";
            this.cmdPageNavFirst.UseVisualStyleBackColor = true;
            this.cmdPageNavFirst.Click += new System.EventHandler(this.cmdPageNavFirst_Click);
            // 
            // cmdPageNavPrev
            // 
            this.cmdPageNavPrev.Location = new System.Drawing.Point(92, 4);
            this.cmdPageNavPrev.Margin = new System.Windows.Forms.Padding(4);
            this.cmdPageNavPrev.Name = "cmdPageNavPrev";
            this.cmdPageNavPrev.Size = new System.Drawing.Size(37, 26);
            this.cmdPageNavPrev.TabIndex = 1;
            this.cmdPageNavPrev.Text = "<";
            this.cmdPageNavPrev.UseVisualStyleBackColor = true;
            this.cmdPageNavPrev.Click += new System.EventHandler(this.cmdPageNavPrev_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(143, 10);
            this.label1.Margin = new System.Windows.Forms.Padding(10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Page";
            // 
            // txtPageNavPage
            // 
            this.txtPageNavPage.Location = new System.Drawing.Point(185, 7);
            this.txtPageNavPage.Margin = new System.Windows.Forms.Padding(0, 7, 0, 7);
            this.txtPageNavPage.Name = "txtPageNavPage";
            this.txtPageNavPage.Size = new System.Drawing.Size(29, 20);
            this.txtPageNavPage.TabIndex = 3;
            // 
            // lblTotalPages
            // 
            this.lblTotalPages.AutoSize = true;
            this.lblTotalPages.Location = new System.Drawing.Point(224, 10);
            this.lblTotalPages.Margin = new System.Windows.Forms.Padding(10);
            this.lblTotalPages.Name = "lblTotalPages";
            this.lblTotalPages.Size = new System.Drawing.Size(31, 13);
            this.lblTotalPages.TabIndex = 4;
            this.lblTotalPages.Text = "of 10";
            // 
            // cmdPageNavNext
            // 
            this.cmdPageNavNext.Location = new System.Drawing.Point(269, 4);
            this.cmdPageNavNext.Margin = new System.Windows.Forms.Padding(4);
            this.cmdPageNavNext.Name = "cmdPageNavNext";
            this.cmdPageNavNext.Size = new System.Drawing.Size(37, 26);
            this.cmdPageNavNext.TabIndex = 5;
            this.cmdPageNavNext.Text = ">";
            this.cmdPageNavNext.UseVisualStyleBackColor = true;
            this.cmdPageNavNext.Click += new System.EventHandler(this.cmdPageNavNext_Click);
            // 
            // cmdPageNavLast
            // 
            this.cmdPageNavLast.Location = new System.Drawing.Point(314, 4);
            this.cmdPageNavLast.Margin = new System.Windows.Forms.Padding(4);
            this.cmdPageNavLast.Name = "cmdPageNavLast";
            this.cmdPageNavLast.Size = new System.Drawing.Size(35, 26);
            this.cmdPageNavLast.TabIndex = 6;
            this.cmdPageNavLast.Text = ">>";
            this.cmdPageNavLast.UseVisualStyleBackColor = true;
            this.cmdPageNavLast.Click += new System.EventHandler(this.cmdPageNavLast_Click);
            // 
            // cmdPageNavRefresh
            // 
            this.cmdPageNavRefresh.Image = global::SELVILOR.Printer.Properties.Resources.btnRotate90;
            this.cmdPageNavRefresh.Location = new System.Drawing.Point(357, 4);
            this.cmdPageNavRefresh.Margin = new System.Windows.Forms.Padding(4);
            this.cmdPageNavRefresh.Name = "cmdPageNavRefresh";
            this.cmdPageNavRefresh.Size = new System.Drawing.Size(35, 26);
            this.cmdPageNavRefresh.TabIndex = 7;
            this.cmdPageNavRefresh.UseVisualStyleBackColor = true;
            this.cmdPageNavRefresh.Click += new System.EventHandler(this.cmdPageNavRefresh_Click);
            // 
            // lblPageDisplaying
            // 
            this.lblPageDisplaying.AutoSize = true;
            this.lblPageDisplaying.Location = new System.Drawing.Point(406, 10);
            this.lblPageDisplaying.Margin = new System.Windows.Forms.Padding(10);
            this.lblPageDisplaying.Name = "lblPageDisplaying";
            this.lblPageDisplaying.Size = new System.Drawing.Size(118, 13);
            this.lblPageDisplaying.TabIndex = 8;
            this.lblPageDisplaying.Text = "Displaying page 1 of 10";
            // 
            // panel3
            // 
            this.panel3.Location = new System.Drawing.Point(537, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(41, 27);
            this.panel3.TabIndex = 10;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(591, 10);
            this.label2.Margin = new System.Windows.Forms.Padding(10, 10, 5, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(82, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Items Per Page:";
            // 
            // cboNavPageCount
            // 
            this.cboNavPageCount.FormattingEnabled = true;
            this.cboNavPageCount.Location = new System.Drawing.Point(685, 7);
            this.cboNavPageCount.Margin = new System.Windows.Forms.Padding(7);
            this.cboNavPageCount.Name = "cboNavPageCount";
            this.cboNavPageCount.Size = new System.Drawing.Size(58, 21);
            this.cboNavPageCount.TabIndex = 12;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(5, 6);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(675, 34);
            this.flowLayoutPanel1.TabIndex = 48;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.imgTool);
            this.panel1.Controls.Add(this.txtSearch);
            this.panel1.Location = new System.Drawing.Point(2, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(286, 34);
            this.panel1.TabIndex = 50;
            // 
            // imgTool
            // 
            this.imgTool.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgTool.BackColor = System.Drawing.SystemColors.Window;
            this.imgTool.Image = global::SELVILOR.Printer.Properties.Resources.ion_Search_12;
            this.imgTool.Location = new System.Drawing.Point(254, 9);
            this.imgTool.Name = "imgTool";
            this.imgTool.Size = new System.Drawing.Size(16, 16);
            this.imgTool.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgTool.TabIndex = 4;
            this.imgTool.TabStop = false;
            this.imgTool.Click += new System.EventHandler(this.imgTool_Click);
            // 
            // txtSearch
            // 
            this.txtSearch.ForeColor = System.Drawing.SystemColors.GrayText;
            this.txtSearch.Location = new System.Drawing.Point(8, 7);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(265, 20);
            this.txtSearch.TabIndex = 0;
            this.txtSearch.Tag = "Search";
            this.txtSearch.Text = "Search";
            this.txtSearch.Enter += new System.EventHandler(this.txtSearch_Enter);
            this.txtSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSearch_KeyPress);
            // 
            // pnlNoMgr
            // 
            this.pnlNoMgr.Controls.Add(this.lblReason);
            this.pnlNoMgr.Location = new System.Drawing.Point(51, 94);
            this.pnlNoMgr.Name = "pnlNoMgr";
            this.pnlNoMgr.Size = new System.Drawing.Size(458, 44);
            this.pnlNoMgr.TabIndex = 49;
            // 
            // lblReason
            // 
            this.lblReason.AutoSize = true;
            this.lblReason.Location = new System.Drawing.Point(15, 14);
            this.lblReason.Name = "lblReason";
            this.lblReason.Size = new System.Drawing.Size(297, 13);
            this.lblReason.TabIndex = 0;
            this.lblReason.Text = "You are not authenticated.  Please login to manage Contacts.";
            // 
            // ctrlContactSearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlNoMgr);
            this.Controls.Add(this.pnlMgr);
            this.Name = "ctrlContactSearch";
            this.Size = new System.Drawing.Size(782, 237);
            ((System.ComponentModel.ISupportInitialize)(this.olv)).EndInit();
            this.pnlMgr.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgTool)).EndInit();
            this.pnlNoMgr.ResumeLayout(false);
            this.pnlNoMgr.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private BrightIdeasSoftware.ObjectListView olv;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdSetRecipients;
        private BrightIdeasSoftware.OLVColumn olvColumn1;
        private System.Windows.Forms.ContextMenuStrip ctx;
        private System.Windows.Forms.Panel pnlMgr;
        private System.Windows.Forms.Panel pnlNoMgr;
        private System.Windows.Forms.Label lblReason;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox imgTool;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.Button cmdPageNavFirst;
        private System.Windows.Forms.Button cmdPageNavPrev;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtPageNavPage;
        private System.Windows.Forms.Label lblTotalPages;
        private System.Windows.Forms.Button cmdPageNavNext;
        private System.Windows.Forms.Button cmdPageNavLast;
        private System.Windows.Forms.Button cmdPageNavRefresh;
        private System.Windows.Forms.Label lblPageDisplaying;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cboNavPageCount;
    }
}
