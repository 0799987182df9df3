// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;

namespace WF.SDK.Common.Imaging
{
    /// <summary>
    /// Fax resolution: Fine is 204 x 196 dpi, Normal 204 x 98 dpi.
    /// </summary>
    public enum FaxQuality
    {
        Normal,
        Fine
    }

    /// <summary>
    /// The page size of a fax page. Auto: the page is as long as the image scaled to fax width.
    /// </summary>
    public enum PaperSize
    {
        Auto
    }

    /// <summary>
    /// One page of a document as a bitmap. The bitmap's resolution is the page's.
    /// </summary>
    public class PageImage
    {
        public Bitmap Image { get; set; }
    }

    /// <summary>
    /// Reads document pages and writes them as fax TIFF: 1728 pixels wide, 1 bit per pixel, CCITT
    /// Group 4, at fax resolution. TIFF is read and written with LibTiff.NET (every page of a
    /// multi-page file); other image formats are read with System.Drawing, one page each.
    /// </summary>
    public static class ImageUtility
    {
        public const int FaxWidth = 1728;
        public const float FaxXDpi = 204f;

        public static List<PageImage> LoadImage(string path)
        {
            return IsTiff(path) ? LoadTiff(path) : LoadOther(path);
        }

        /// <summary>
        /// The pages of all the files, in file order.
        /// </summary>
        public static List<PageImage> LoadImage(string[] paths)
        {
            var pages = new List<PageImage>();
            foreach (var path in paths)
                pages.AddRange(LoadImage(path));
            return pages;
        }

        public static void SaveAsFaxTiff(PageImage page, string path, FaxQuality quality, PaperSize paperSize)
        {
            SaveAsFaxTiff(new List<PageImage> { page }, path, quality, paperSize);
        }

        /// <summary>
        /// Writes the pages, in order, into one multi-page fax TIFF at path (replacing it). Each
        /// page is scaled to 1728 pixels wide keeping its proportions, then made black and white.
        /// </summary>
        public static void SaveAsFaxTiff(List<PageImage> pages, string path, FaxQuality quality, PaperSize paperSize)
        {
            if (pages == null || pages.Count == 0)
                throw new ArgumentException("There are no pages to save.", nameof(pages));

            float yDpi = quality == FaxQuality.Fine ? 196f : 98f;
            using (Tiff tif = Tiff.Open(path, "w"))
            {
                if (tif == null)
                    throw new IOException("Cannot create the TIFF file " + path);

                for (int p = 0; p < pages.Count; p++)
                {
                    int height;
                    byte[][] rows = ToFaxRows(pages[p].Image, yDpi, out height);

                    tif.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                    tif.SetField(TiffTag.PAGENUMBER, p, pages.Count);
                    tif.SetField(TiffTag.IMAGEWIDTH, FaxWidth);
                    tif.SetField(TiffTag.IMAGELENGTH, height);
                    tif.SetField(TiffTag.BITSPERSAMPLE, 1);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                    tif.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
                    tif.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);
                    tif.SetField(TiffTag.ORIENTATION, BitMiracle.LibTiff.Classic.Orientation.TOPLEFT);
                    tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tif.SetField(TiffTag.ROWSPERSTRIP, height);
                    tif.SetField(TiffTag.XRESOLUTION, FaxXDpi);
                    tif.SetField(TiffTag.YRESOLUTION, yDpi);
                    tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);

                    for (int y = 0; y < height; y++)
                    {
                        if (!tif.WriteScanline(rows[y], y))
                            throw new IOException("Cannot write page " + (p + 1) + " to " + path);
                    }
                    tif.WriteDirectory();
                }
            }
        }

        /// <summary>
        /// Scales the bitmap to fax width and thresholds it: rows of packed bits, 1 for black.
        /// </summary>
        private static byte[][] ToFaxRows(Bitmap source, float yDpi, out int height)
        {
            // Keep the physical proportions: pixels of the source may be non-square (fax Normal).
            float srcX = source.HorizontalResolution > 0 ? source.HorizontalResolution : 1f;
            float srcY = source.VerticalResolution > 0 ? source.VerticalResolution : srcX;
            double pageInches = (double)source.Height / srcY * FaxWidth / ((double)source.Width / srcX * FaxXDpi);
            height = Math.Max(1, (int)Math.Round(pageInches * yDpi));

            int[] pixels = new int[FaxWidth * height];
            using (var scaled = new Bitmap(FaxWidth, height, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(scaled))
                {
                    g.Clear(Color.White);
                    g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.DrawImage(source, new Rectangle(0, 0, FaxWidth, height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);
                }
                ReadPixels(scaled, pixels);
            }

            int rowBytes = (FaxWidth + 7) / 8;
            var rows = new byte[height][];
            for (int y = 0; y < height; y++)
            {
                var row = new byte[rowBytes];
                for (int x = 0; x < FaxWidth; x++)
                {
                    int argb = pixels[y * FaxWidth + x];
                    int r = (argb >> 16) & 0xFF, gr = (argb >> 8) & 0xFF, b = argb & 0xFF;
                    if (r * 299 + gr * 587 + b * 114 < 128000)
                        row[x >> 3] |= (byte)(0x80 >> (x & 7));
                }
                rows[y] = row;
            }
            return rows;
        }

        private static bool IsTiff(string path)
        {
            var head = new byte[4];
            using (var fs = File.OpenRead(path))
            {
                if (fs.Read(head, 0, 4) < 4)
                    return false;
            }
            return (head[0] == 'I' && head[1] == 'I' && head[2] == 42 && head[3] == 0)
                || (head[0] == 'M' && head[1] == 'M' && head[2] == 0 && head[3] == 42);
        }

        private static List<PageImage> LoadTiff(string path)
        {
            var pages = new List<PageImage>();
            using (Tiff tif = Tiff.Open(path, "r"))
            {
                if (tif == null)
                    throw new IOException("Cannot read the TIFF file " + path);

                int count = tif.NumberOfDirectories();
                for (short d = 0; d < count; d++)
                {
                    tif.SetDirectory(d);
                    int width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                    int height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                    var raster = new int[width * height];
                    if (!tif.ReadRGBAImageOriented(width, height, raster, BitMiracle.LibTiff.Classic.Orientation.TOPLEFT))
                        throw new IOException("Cannot read page " + (d + 1) + " of " + path);

                    // LibTiff gives A,B,G,R from the high byte down; the bitmap wants A,R,G,B.
                    for (int i = 0; i < raster.Length; i++)
                    {
                        int v = raster[i];
                        raster[i] = (v & unchecked((int)0xFF00FF00)) | ((v & 0xFF) << 16) | ((v >> 16) & 0xFF);
                    }

                    var bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                    WritePixels(bmp, raster);
                    float xDpi, yDpi;
                    ReadResolution(tif, out xDpi, out yDpi);
                    bmp.SetResolution(xDpi, yDpi);
                    pages.Add(new PageImage { Image = bmp });
                }
            }
            return pages;
        }

        /// <summary>
        /// The resolution in dpi; 96 x 96 when the file does not give it.
        /// </summary>
        private static void ReadResolution(Tiff tif, out float xDpi, out float yDpi)
        {
            var x = tif.GetField(TiffTag.XRESOLUTION);
            var y = tif.GetField(TiffTag.YRESOLUTION);
            xDpi = x == null ? 0 : x[0].ToFloat();
            yDpi = y == null ? xDpi : y[0].ToFloat();
            if (xDpi <= 0 || yDpi <= 0)
            {
                xDpi = yDpi = 96f;
                return;
            }
            var unit = tif.GetField(TiffTag.RESOLUTIONUNIT);
            if (unit != null && (ResUnit)unit[0].ToInt() == ResUnit.CENTIMETER)
            {
                xDpi *= 2.54f;
                yDpi *= 2.54f;
            }
        }

        private static List<PageImage> LoadOther(string path)
        {
            // Read through memory, so the file is not held open.
            using (var ms = new MemoryStream(File.ReadAllBytes(path)))
            using (var img = System.Drawing.Image.FromStream(ms))
            {
                var bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format32bppArgb);
                // A picture that stores no resolution reports 0 dpi; take 96 dpi as for TIFF.
                bmp.SetResolution(img.HorizontalResolution > 0 ? img.HorizontalResolution : 96f,
                    img.VerticalResolution > 0 ? img.VerticalResolution : 96f);
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
                }
                return new List<PageImage> { new PageImage { Image = bmp } };
            }
        }

        private static void ReadPixels(Bitmap bmp, int[] pixels)
        {
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < bmp.Height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * bmp.Width, bmp.Width);
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }

        private static void WritePixels(Bitmap bmp, int[] pixels)
        {
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < bmp.Height; y++)
                    Marshal.Copy(pixels, y * bmp.Width, data.Scan0 + y * data.Stride, bmp.Width);
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }
    }
}
