// Stand-in for the fax web API service: turns an uploaded file into fax pages for
// ConvertToFaxDocument. Images (every page of a TIFF) and plain text are converted for real, with
// WF.SDK's ImageUtility and System.Drawing; other documents would need a document renderer, which
// the stand-in does not have.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Text;
using WF.SDK.Common.Imaging;
using WF.SDK.Models;

namespace FaxApi
{
    public static class DocumentConverter
    {
        private static readonly string[] ImageTypes = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff" };

        // Text pages: 11 in long, fax width (1728 px) at 204 dpi, 10 pt monospace, half-inch margins.
        private const float Dpi = ImageUtility.FaxXDpi;
        private const float PageHeightInches = 11f;
        private const float Margin = Dpi / 2;
        private const float FontPixels = 10f * Dpi / 72f;
        private const float LineHeight = FontPixels * 1.2f;
        private const int TabSize = 8;

        /// <summary>
        /// One FileDetail per page, in format (Tiff: single-page fax TIFFs; Png: the same fax
        /// pages as PNG). quality is a FaxQuality name (null: Fine).
        /// </summary>
        public static FaxFileInfo Convert(FileDetail file, string quality, FileFormat format)
        {
            if (file == null || file.FileContents == null || file.FileContents.Length == 0)
                throw new ApiError("The file to convert is empty.");
            FaxQuality faxQuality = FaxQuality.Fine;
            if (!string.IsNullOrEmpty(quality) && (!Enum.TryParse(quality, true, out faxQuality) || !Enum.IsDefined(typeof(FaxQuality), faxQuality)))
                throw new ApiError("Unknown fax quality '" + quality + "'; use Fine or Normal.");
            if (format != FileFormat.Tiff && format != FileFormat.Png)
                throw new ApiError("The stand-in gives fax pages as Tiff or Png, not " + format + ".");

            string name = Path.GetFileName((file.Filename ?? "").Replace('\\', '/'));
            string ext = Path.GetExtension(name).ToLowerInvariant();
            string baseName = Path.GetFileNameWithoutExtension(name);
            if (baseName.Length == 0)
                baseName = "document";

            string dir = Path.Combine(Path.GetTempPath(), "faxapi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            List<PageImage> pages = null;
            try
            {
                if (ImageTypes.Contains(ext))
                {
                    string source = Path.Combine(dir, "source" + ext);
                    File.WriteAllBytes(source, file.FileContents);
                    try
                    {
                        pages = ImageUtility.LoadImage(source);
                    }
                    catch (Exception ex)
                    {
                        throw new ApiError("'" + name + "' cannot be read as an image: " + ex.Message);
                    }
                }
                else if (ext == ".txt")
                {
                    pages = TextPages(Decode(file.FileContents));
                }
                else
                {
                    throw new ApiError("Cannot convert '" + name + "': the stand-in fax service converts images (png, jpg, gif, bmp, tif) and plain text (.txt) only; "
                        + (ext.Length == 0 ? "a file without extension" : ext + " files") + " would need a document renderer.");
                }

                var info = new FaxFileInfo { FileFormat = format, PageCount = pages.Count };
                for (int i = 0; i < pages.Count; i++)
                {
                    string tif = Path.Combine(dir, "page" + (i + 1) + ".tif");
                    ImageUtility.SaveAsFaxTiff(pages[i], tif, faxQuality, PaperSize.Auto);
                    byte[] bytes;
                    if (format == FileFormat.Tiff)
                    {
                        bytes = File.ReadAllBytes(tif);
                    }
                    else
                    {
                        var faxPage = ImageUtility.LoadImage(tif)[0].Image;
                        using (faxPage)
                        using (var ms = new MemoryStream())
                        {
                            faxPage.Save(ms, ImageFormat.Png);
                            bytes = ms.ToArray();
                        }
                    }
                    info.FaxFiles.Add(new FileDetail
                    {
                        Filename = baseName + "_" + (i + 1) + (format == FileFormat.Tiff ? ".tif" : ".png"),
                        FileContents = bytes,
                        ContentLength = bytes.Length
                    });
                }
                return info;
            }
            finally
            {
                if (pages != null)
                    foreach (var page in pages)
                        page.Image?.Dispose();
                try { Directory.Delete(dir, true); } catch { }
            }
        }

        /// <summary>UTF-8 (a byte-order mark is honoured); bytes that are not UTF-8 are read as Latin-1.</summary>
        private static string Decode(byte[] bytes)
        {
            try
            {
                using (var reader = new StreamReader(new MemoryStream(bytes), new UTF8Encoding(false, true), true))
                    return reader.ReadToEnd();
            }
            catch (DecoderFallbackException)
            {
                return Encoding.GetEncoding(28591).GetString(bytes);
            }
        }

        /// <summary>
        /// Draws the text on letter-size pages, fax width at 204 dpi (square pixels; saving them as
        /// fax TIFF brings them to the quality's rows), as many as its lines need; long lines
        /// wrap, a form feed starts a new page.
        /// </summary>
        public static List<PageImage> TextPages(string text)
        {
            int width = ImageUtility.FaxWidth;
            int height = (int)Math.Round(PageHeightInches * Dpi);

            var pages = new List<PageImage>();
            using (var font = new Font(FontFamily.GenericMonospace, FontPixels, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                float charWidth;
                using (var probe = new Bitmap(1, 1))
                using (var g = Graphics.FromImage(probe))
                    charWidth = g.MeasureString(new string('M', 100), font, PointF.Empty, StringFormat.GenericTypographic).Width / 100f;

                int columns = Math.Max(10, (int)((width - 2 * Margin) / charWidth));
                int rows = Math.Max(1, (int)((height - 2 * Margin) / LineHeight));

                foreach (var pageLines in Paginate(text ?? "", columns, rows))
                {
                    var bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                    bmp.SetResolution(Dpi, Dpi);
                    using (var g = Graphics.FromImage(bmp))
                    {
                        g.Clear(Color.White);
                        g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        for (int i = 0; i < pageLines.Count; i++)
                            g.DrawString(pageLines[i], font, Brushes.Black, Margin, Margin + i * LineHeight, StringFormat.GenericTypographic);
                    }
                    pages.Add(new PageImage { Image = bmp });
                }
            }
            return pages;
        }

        /// <summary>The text's lines, tabs expanded and wrapped at columns, in pages of rows lines.</summary>
        private static List<List<string>> Paginate(string text, int columns, int rows)
        {
            var pages = new List<List<string>> { new List<string>() };
            string[] sections = text.Replace("\r\n", "\n").Replace('\r', '\n').TrimEnd('\n').Split('\f');
            for (int s = 0; s < sections.Length; s++)
            {
                if (s > 0 && pages[pages.Count - 1].Count > 0)
                    pages.Add(new List<string>());
                foreach (var raw in sections[s].Split('\n'))
                {
                    foreach (var line in Wrap(ExpandTabs(raw), columns))
                    {
                        if (pages[pages.Count - 1].Count == rows)
                            pages.Add(new List<string>());
                        pages[pages.Count - 1].Add(line);
                    }
                }
            }
            return pages;
        }

        private static string ExpandTabs(string line)
        {
            var sb = new StringBuilder();
            foreach (char c in line)
            {
                if (c == '\t')
                    sb.Append(' ', TabSize - sb.Length % TabSize);
                else if (!char.IsControl(c))
                    sb.Append(c);
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>Breaks a line at the last space that fits, or at columns when there is none.</summary>
        private static IEnumerable<string> Wrap(string line, int columns)
        {
            while (line.Length > columns)
            {
                int cut = line.LastIndexOf(' ', columns);
                if (cut <= 0)
                    cut = columns;
                yield return line.Substring(0, cut).TrimEnd();
                line = line.Substring(cut).TrimStart();
            }
            yield return line;
        }
    }
}
