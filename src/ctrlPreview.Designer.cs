namespace SELVILOR.Printer
{
    partial class ctrlPreview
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
            // The thumbnail loaded from the page file is released with the tile.
            if (disposing && pbPreview.Image != null)
            {
                pbPreview.Image.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPreview = new System.Windows.Forms.Label();
            this.pnlPreview = new System.Windows.Forms.Panel();
            this.pbPreview = new System.Windows.Forms.PictureBox();
            this.pnlPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPreview
            // 
            this.lblPreview.BackColor = System.Drawing.SystemColors.Control;
            this.lblPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPreview.Location = new System.Drawing.Point(48, 142);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(63, 13);
            this.lblPreview.TabIndex = 1;
            this.lblPreview.Text = "Page 1";
            this.lblPreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblPreview.Click += new System.EventHandler(this.anything_Click);
            this.lblPreview.DoubleClick += new System.EventHandler(this.anything_DoubleClick);
            // 
            // pnlPreview
            // 
            this.pnlPreview.Controls.Add(this.lblPreview);
            this.pnlPreview.Controls.Add(this.pbPreview);
            this.pnlPreview.Location = new System.Drawing.Point(2, 2);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(158, 158);
            this.pnlPreview.TabIndex = 2;
            this.pnlPreview.Click += new System.EventHandler(this.anything_Click);
            this.pnlPreview.DoubleClick += new System.EventHandler(this.anything_DoubleClick);
            // 
            // pbPreview
            // 
            this.pbPreview.BackColor = System.Drawing.SystemColors.Control;
            this.pbPreview.Location = new System.Drawing.Point(10, 3);
            this.pbPreview.Name = "pbPreview";
            this.pbPreview.Size = new System.Drawing.Size(138, 138);
            this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbPreview.TabIndex = 0;
            this.pbPreview.TabStop = false;
            this.pbPreview.Click += new System.EventHandler(this.anything_Click);
            this.pbPreview.DoubleClick += new System.EventHandler(this.anything_DoubleClick);
            // 
            // ctrlPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlPreview);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.MaximumSize = new System.Drawing.Size(162, 162);
            this.MinimumSize = new System.Drawing.Size(162, 162);
            this.Name = "ctrlPreview";
            this.Size = new System.Drawing.Size(162, 162);
            this.pnlPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pbPreview;
        private System.Windows.Forms.Label lblPreview;
        private System.Windows.Forms.Panel pnlPreview;
    
    }
}
