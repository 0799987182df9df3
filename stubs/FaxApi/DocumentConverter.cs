// Stand-in for the fax web API service: turns an uploaded file into fax pages for
// ConvertToFaxDocument. Images (every page of a TIFF) and plain text are converted with WF.SDK's
// ImageUtility and System.Drawing; PDF, PostScript and EPS with Ghostscript (gs), which renders
// one fax TIFF a page; Office, RTF and HTML files with LibreOffice (soffice, headless) to PDF and
// then with Ghostscript. Other types are refused.
using System;
using System.Collections.Generic;
using System.Diagnostics;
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
        private static readonly string[] PdfTypes = { ".pdf", ".ps", ".eps" };
        private static readonly string[] OfficeTypes = { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pub", ".rtf", ".html" };
        private const int ToolSeconds = 120;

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
                else if (PdfTypes.Contains(ext) || OfficeTypes.Contains(ext))
                {
                    string source = Path.Combine(dir, "source" + ext);
                    File.WriteAllBytes(source, file.FileContents);
                    if (OfficeTypes.Contains(ext))
                    {
                        string home = Path.Combine(dir, "home");
                        Directory.CreateDirectory(home);
                        // HTML opens in Writer, not Writer/Web, whose PDF loses the first heading to a blank page.
                        string filter = ext == ".html" ? "--infilter=\"HTML (StarWriter)\" " : "";
                        RunTool("soffice", "--headless " + filter + "--convert-to pdf --outdir \"" + dir + "\" \"" + source + "\"", home, name);
                        source = Path.Combine(dir, "source.pdf");
                        if (!File.Exists(source))
                            throw new ApiError("Cannot convert '" + name + "': LibreOffice made no PDF of it.");
                    }
                    RunTool("gs", "-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=tiffg4 -r204x196 -sOutputFile=\"" + Path.Combine(dir, "gs-%04d.tif") + "\" \"" + source + "\"", null, name);
                    string[] rendered = Directory.GetFiles(dir, "gs-*.tif");
                    if (rendered.Length == 0)
                        throw new ApiError("Cannot convert '" + name + "': Ghostscript made no pages of it.");
                    Array.Sort(rendered, StringComparer.Ordinal);
                    pages = ImageUtility.LoadImage(rendered);
                }
                else
                {
                    throw new ApiError("Cannot convert '" + name + "': the stand-in fax service converts images (png, jpg, gif, bmp, tif), plain text (.txt), PDF, PostScript, Office, RTF and HTML files only, not "
                        + (ext.Length == 0 ? "a file without extension" : ext + " files") + ".");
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

        /// <summary>
        /// Runs a converter program (HOME set to home where given) and waits at most ToolSeconds;
        /// a failure becomes an ApiError with the first line of what the program wrote to each stream.
        /// </summary>
        private static void RunTool(string program, string arguments, string home, string name)
        {
            var start = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            if (home != null)
                start.EnvironmentVariables["HOME"] = home;
            Process process;
            try
            {
                process = Process.Start(start);
            }
            catch (Exception ex)
            {
                throw new ApiError("Cannot convert '" + name + "': " + program + " did not start: " + ex.Message);
            }
            using (process)
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(ToolSeconds * 1000))
                {
                    try { process.Kill(); } catch { }
                    throw new ApiError("Cannot convert '" + name + "': " + program + " took longer than " + ToolSeconds + " s.");
                }
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new ApiError("Cannot convert '" + name + "': " + program + " failed: " + (FirstLine(output.Result) + " " + FirstLine(error.Result)).Trim());
            }
        }

        private static string FirstLine(string text)
        {
            return text.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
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
