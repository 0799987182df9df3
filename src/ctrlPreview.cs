/*
 * Shows one page file as a fixed-size thumbnail tile with a "Page N" caption and a selectable
 * highlight. Init_Control loads the image from disk and sets the page number. The
 * Selected_Highlight setter recolours the panel, picture and caption together. Clicks on any inner
 * control are re-raised through this tile's own Click and DoubleClick events with the tile as
 * sender, so a parent can tell which tile was hit.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SELVILOR.Printer
{
    public partial class ctrlPreview : UserControl
    {
        /// <summary>
        /// Raised by anything_Click and anything_DoubleClick, which the designer wires to the
        /// panel, picture and label, so a click anywhere on the tile reaches subscribers.
        /// </summary>
        public event EventHandler Click;
        public event EventHandler DoubleClick;

        private bool selected_Highlight = false;
        private int page_Number = 1;

        public ctrlPreview()
        {
            InitializeComponent();
        }

        public bool Selected_Highlight
        {
            get { return selected_Highlight; }
            set
            {
                selected_Highlight = value;
                // Recolours right away; setting the field alone would change nothing visible.
                Update_Highlight();
            }
        }

        private void Update_Highlight()
        {
            if (Selected_Highlight)
            {
                pnlPreview.BackColor = SystemColors.ControlDark;
                pbPreview.BackColor = SystemColors.ControlDark;
                lblPreview.BackColor = SystemColors.ControlDark;
                lblPreview.ForeColor = Color.White;
            }
            else
            {
                pnlPreview.BackColor = SystemColors.Control;
                pbPreview.BackColor = SystemColors.Control;
                lblPreview.BackColor = SystemColors.Control;
                lblPreview.ForeColor = SystemColors.ControlText;
            }
        }

        public int Page_Number
        {
            get { return page_Number; }
            set
            {
                page_Number = value;
                // The caption follows the number; for example, 3 gives "Page 3".
                lblPreview.Text = "Page " + page_Number;
            }
        }

        public string ImagePath
        {
            get;
            private set;
        }

        public void Init_Control(string filePath, int pageNumber = 1)
        {
            ImagePath = filePath;
            pbPreview.Image = Image.FromFile(filePath);
            Page_Number = pageNumber;
        }

        private void anything_Click(object sender, EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        private void anything_DoubleClick(object sender, EventArgs e)
        {
            if (DoubleClick != null)
            {
                DoubleClick(this, e);
            }
        }
    }
}
