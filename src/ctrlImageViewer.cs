using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SELVILOR.Printer
{
    /// <summary>
    /// Shows one page image in a scrolling panel, at a zoom in percent and turned by a multiple of
    /// 90 degrees. frmFax uses it as its page viewer.
    /// </summary>
    public class ctrlImageViewer : UserControl
    {
        #region Private Members

        private string _imagePath = null;
        private Image _image = null;
        /// <summary>
        /// True when _image was loaded here from ImagePath, so it is disposed when replaced.
        /// </summary>
        private bool _ownsImage = false;
        /// <summary>
        /// The turned copy of _image that the picture box shows. Null when no turn is needed.
        /// </summary>
        private Image _shown = null;
        private double _zoom = 100D;
        private int _rotation = 0;

        #endregion

        #region Constructors

        public ctrlImageViewer()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Members

        public event EventHandler HideButtonClicked;

        /// <summary>
        /// Path of the shown image file. Setting it loads the file; a missing or unreadable file
        /// shows nothing. The file is read into a copy, so it is not kept locked.
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;

                Image loaded = null;
                try
                {
                    if (!string.IsNullOrEmpty(value) && File.Exists(value))
                    {
                        using (FileStream fs = new FileStream(value, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (Image img = Image.FromStream(fs))
                        {
                            Bitmap copy = new Bitmap(img);
                            // The copy takes the screen resolution. The file's is kept, since fax
                            // pages can have a vertical resolution different from the horizontal.
                            if (img.HorizontalResolution > 0 && img.VerticalResolution > 0)
                                copy.SetResolution(img.HorizontalResolution, img.VerticalResolution);
                            loaded = copy;
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppState.Debug_WriteLine("Exception in ctrlImageViewer.ImagePath: " + ex.Message);
                    loaded = null;
                }

                SetImage(loaded, true);
            }
        }

        /// <summary>
        /// The image as loaded, before any turn. An image set here stays owned by the caller.
        /// </summary>
        public Image Image
        {
            get { return _image; }
            set
            {
                _imagePath = null;
                SetImage(value, false);
            }
        }

        /// <summary>
        /// Zoom in percent. 100 shows the image at its pixel size.
        /// </summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                if (value <= 0)
                    return;

                _zoom = value;
                Update_Display();
            }
        }

        /// <summary>
        /// Turn in degrees, clockwise. Any value is brought to 0, 90, 180 or 270.
        /// </summary>
        public int Rotation
        {
            get { return _rotation; }
            set
            {
                int r = (((value / 90) * 90) % 360 + 360) % 360;
                if (r == _rotation)
                    return;

                _rotation = r;
                Update_Rotation();
            }
        }

        public bool Scrollbars
        {
            get { return pnlView.AutoScroll; }
            set { pnlView.AutoScroll = value; }
        }

        public Color BackgroundColor
        {
            get { return pnlView.BackColor; }
            set
            {
                pnlView.BackColor = value;
                picImage.BackColor = value;
            }
        }

        /// <summary>
        /// Kept for the designer. The viewer has no open button.
        /// </summary>
        public bool OpenButton { get; set; } = false;

        /// <summary>
        /// Kept for the designer. The viewer has no rotation buttons.
        /// </summary>
        public bool RotationButtons { get; set; } = false;

        /// <summary>
        /// Sets the zoom so the whole image fits in the visible area.
        /// </summary>
        public void ZoomToFit()
        {
            if (_image == null)
                return;

            SizeF size = GetBaseSize();
            if (size.Width <= 0 || size.Height <= 0)
                return;

            // The full panel size is used, since the scrollbars go away once the image fits.
            double fitW = (pnlView.Width - 4) / (double)size.Width;
            double fitH = (pnlView.Height - 4) / (double)size.Height;
            double fit = Math.Min(fitW, fitH) * 100D;

            if (fit > 0)
                Zoom = fit;
        }

        #endregion

        #region Private Methods

        private void SetImage(Image image, bool owned)
        {
            Image old = _image;
            bool oldOwned = _ownsImage;

            _image = image;
            _ownsImage = owned && image != null;

            // The turned copy is rebuilt from the new image before the old one is disposed.
            Update_Rotation();

            if (old != null && oldOwned && old != _image)
            {
                old.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds the turned copy of the image and shows it.
        /// </summary>
        private void Update_Rotation()
        {
            Image oldShown = _shown;
            _shown = null;

            if (_image != null && _rotation != 0)
            {
                Image copy = (Image)_image.Clone();
                switch (_rotation)
                {
                    case 90:
                        copy.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case 180:
                        copy.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    case 270:
                        copy.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                }
                _shown = copy;
            }

            picImage.Image = _shown ?? _image;

            if (oldShown != null)
            {
                oldShown.Dispose();
            }

            Update_Display();
        }

        /// <summary>
        /// Size of the image at 100%, after the turn. The height is scaled by the ratio of the
        /// resolutions, so a page with half the vertical resolution is not shown squashed.
        /// </summary>
        private SizeF GetBaseSize()
        {
            if (_image == null)
                return SizeF.Empty;

            float w = _image.Width;
            float h = _image.Height;

            if (_image.HorizontalResolution > 0 && _image.VerticalResolution > 0)
            {
                h = h * _image.HorizontalResolution / _image.VerticalResolution;
            }

            if (_rotation == 90 || _rotation == 270)
                return new SizeF(h, w);

            return new SizeF(w, h);
        }

        /// <summary>
        /// Sizes the picture box by the zoom and centres it when it is smaller than the panel.
        /// </summary>
        private void Update_Display()
        {
            if (_image == null)
            {
                picImage.Size = new Size(0, 0);
                picImage.Visible = false;
                return;
            }

            SizeF size = GetBaseSize();
            int w = Math.Max(1, (int)Math.Round(size.Width * _zoom / 100D));
            int h = Math.Max(1, (int)Math.Round(size.Height * _zoom / 100D));

            picImage.Size = new Size(w, h);
            picImage.Visible = true;

            Update_Location();
        }

        private void Update_Location()
        {
            int x = Math.Max(0, (pnlView.ClientSize.Width - picImage.Width) / 2);
            int y = Math.Max(0, (pnlView.ClientSize.Height - picImage.Height) / 2);

            // With scrolling, locations are relative to the scrolled view.
            picImage.Location = new Point(x + pnlView.AutoScrollPosition.X, y + pnlView.AutoScrollPosition.Y);
        }

        #endregion

        #region Event Handlers

        private void cmdHide_Click(object sender, EventArgs e)
        {
            if (HideButtonClicked != null)
            {
                HideButtonClicked(this, e);
            }
        }

        private void pnlView_Resize(object sender, EventArgs e)
        {
            Update_Location();
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private Panel pnlTools;
        private Button cmdHide;
        private Panel pnlView;
        private PictureBox picImage;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The picture box does not own its image, so the images are released here.
                picImage.Image = null;
                if (_shown != null)
                {
                    _shown.Dispose();
                    _shown = null;
                }
                if (_image != null && _ownsImage)
                {
                    _image.Dispose();
                }
                _image = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlTools = new Panel();
            this.cmdHide = new Button();
            this.pnlView = new Panel();
            this.picImage = new PictureBox();
            this.pnlTools.SuspendLayout();
            this.pnlView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlTools
            // 
            this.pnlTools.Controls.Add(this.cmdHide);
            this.pnlTools.Dock = DockStyle.Top;
            this.pnlTools.Location = new Point(0, 0);
            this.pnlTools.Name = "pnlTools";
            this.pnlTools.Size = new Size(400, 32);
            this.pnlTools.TabIndex = 0;
            // 
            // cmdHide
            // 
            this.cmdHide.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdHide.Location = new Point(322, 4);
            this.cmdHide.Name = "cmdHide";
            this.cmdHide.Size = new Size(75, 25);
            this.cmdHide.TabIndex = 0;
            this.cmdHide.Text = "Hide";
            this.cmdHide.UseVisualStyleBackColor = true;
            this.cmdHide.Click += new EventHandler(this.cmdHide_Click);
            // 
            // pnlView
            // 
            this.pnlView.AutoScroll = true;
            this.pnlView.Controls.Add(this.picImage);
            this.pnlView.Dock = DockStyle.Fill;
            this.pnlView.Location = new Point(0, 32);
            this.pnlView.Name = "pnlView";
            this.pnlView.Size = new Size(400, 368);
            this.pnlView.TabIndex = 1;
            this.pnlView.Resize += new EventHandler(this.pnlView_Resize);
            // 
            // picImage
            // 
            this.picImage.Location = new Point(0, 0);
            this.picImage.Name = "picImage";
            this.picImage.Size = new Size(0, 0);
            this.picImage.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picImage.TabIndex = 0;
            this.picImage.TabStop = false;
            this.picImage.Visible = false;
            // 
            // ctrlImageViewer
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlView);
            this.Controls.Add(this.pnlTools);
            this.Name = "ctrlImageViewer";
            this.Size = new Size(400, 400);
            this.pnlTools.ResumeLayout(false);
            this.pnlView.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
