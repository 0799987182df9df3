/*
 * Holds a scrolling flow of page thumbnails, one ctrlPreview per existing file, and tracks which
 * one is selected. Assigning Files tears down the old tiles, builds new ones through UpdateFiles,
 * then passes the first key to the click handler to select it. Clicks move the highlight and raise
 * SelectedFileChanged. Double-clicks raise SelectedFileDoubleClicked, selecting the tile first if
 * needed. _selected is either one of the dictionary's keys or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SELVILOR.Printer
{
    public partial class ctrlPreviewPanel : UserControl
    {
        public event EventHandler SelectedFileChanged;
        public event EventHandler SelectedFileDoubleClicked;

        private Dictionary<ctrlPreview, string> _files = new Dictionary<ctrlPreview, string>();
        private ctrlPreview _selected = null;
        
        public ctrlPreviewPanel()
        {
            InitializeComponent();
        }

        public List<string> Files
        {
            get { return _files.Values.ToList(); }
            set
            {
                UpdateFiles(value);
                // With no tiles, FirstOrDefault yields null, which the handler only uses to take
                // focus.
                ctrlPreview_Click(_files.Keys.FirstOrDefault(), null);
            }
        }

        public string SelectedFile { get { return _selected?.ImagePath; } }

        private void FocusOnMe()
        {
            flp.Focus();
        }

        private void UpdateFiles(List<string> files)
        {
            // The old tiles are disposed, releasing their loaded images, before the collections
            // are reset.
            _files.Keys.ToList().ForEach(i => i.Dispose());
            flp.Controls.Clear();
            _files = new Dictionary<ctrlPreview, string>();
            _selected = null;

            files.ForEach(i => 
            {
                if (System.IO.File.Exists(i))
                {
                    ctrlPreview ctrl = new ctrlPreview();
                    // Missing files are skipped, and numbering uses the count of tiles already
                    // added, so [a, missing, b] gives pages 1 and 2. Paths are stored lowercased,
                    // and that form is what Files and SelectedFile return.
                    ctrl.Init_Control(i.ToLower(), _files.Count + 1);
                    flp.Controls.Add(ctrl);
                    _files.Add(ctrl, i.ToLower());
                    ctrl.Click += ctrlPreview_Click;
                    ctrl.DoubleClick += ctrlPreview_DoubleClick;
                }
            });
        }

        private void ctrlPreview_Click(object sender, EventArgs e)
        {
            FocusOnMe();
            if (sender == null) { }
            else if (sender is ctrlPreview)
            {
                ctrlPreview myPic = (ctrlPreview)sender;
                // Clicking the current tile does nothing, so SelectedFileChanged fires only on a
                // real change.
                if (myPic == _selected) { }
                else
                {
                    if (_selected != null) _selected.Selected_Highlight = false;
                    _selected = myPic;
                    _selected.Selected_Highlight = true;
                    SelectedFileChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        private void ctrlPreview_DoubleClick(object sender, EventArgs e)
        {
            FocusOnMe();
            if (sender == null) { }
            else if (sender is ctrlPreview)
            {
                ctrlPreview myPic = (ctrlPreview)sender;
                if (myPic == _selected)
                {
                    SelectedFileDoubleClicked?.Invoke(this, new EventArgs());
                }
                else
                {
                    // Moves the highlight as a click would, but raises only
                    // SelectedFileDoubleClicked, not SelectedFileChanged.
                    if (_selected != null) _selected.Selected_Highlight = false;
                    _selected = myPic;
                    _selected.Selected_Highlight = true;
                    SelectedFileDoubleClicked?.Invoke(this, new EventArgs());
                }
            }
        }
    }
}
