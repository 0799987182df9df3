/*
 * Defines a general argument holder for work passed between methods, and the Doc model of a
 * printed or faxed document with its file lists. A Doc is filled by one of its Load overloads:
 * from an INI description that lists file paths per format section, or from fax file contents
 * written out to the temp directory. ProcessDocFile then takes the TIFF source list, or the PNG
 * one if no TIFF list exists, splits each source into pages and saves every page as a fax TIFF in
 * a destination folder, appending the paths to Files. CombineAndSaveAs merges all of Files into
 * one multi-page TIFF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WF.SDK.Common;
using WF.SDK.Common.Imaging;
using WF.SDK.Models;

namespace SELVILOR.Printer
{
    /// <summary>
    /// Carries an input, an output and two delegates between the code that hands out work and the
    /// code that runs it; the class itself never invokes either delegate.
    /// </summary>
    public class GenericArg : IDisposable
    {
        //this contains the actual object that we are passing around:
        public object argument { get; set; } = null;

        public object result { get; set; } = null;
        //this is the method that is doing the processing:
        public System.Action<GenericArg> actionMethod = null;
        //this is the method to call from the other thread/thread pool method type delegate once done:
        public System.Action<GenericArg> callbackMethod = null;

        //constructor:
        public GenericArg(System.Action<GenericArg> actionMethod, object arg = null)
        {
            //stash the action method:
            this.actionMethod = actionMethod;
            //stash the argument:
            this.argument = arg;
        }//end-ctor GenericArg

        //constructor:
        public GenericArg(System.Action<GenericArg> actionMethod, object arg, object result)
        {
            //stash the action method:
            this.actionMethod = actionMethod;
            //stash the argument:
            this.argument = arg;
            // Neither constructor sets callbackMethod, so it stays null until it is assigned
            // directly.
            this.result = result;
        }//end-ctor GenericArg

        /// <summary>
        /// Copies the action, argument and result references but not callbackMethod, so a copy
        /// starts with no callback.
        /// </summary>
        public GenericArg(GenericArg arg)
        {
            this.actionMethod = arg.actionMethod;
            this.argument = arg.argument;
            this.result = arg.result;
        }//end-copy-ctor

        /// <summary>
        /// Returns the argument only when it is a boxed bool, otherwise the given default; no
        /// conversion is tried, so a string "true" yields the default.
        /// </summary>
        public System.Nullable<bool> AsBool(System.Nullable<bool> defaultVal)
        {
            if (this.argument is bool) return (bool)this.argument;
            return defaultVal;
        }//end-method AsBool

        /// <summary>
        /// A null argument fails the type test and also yields the default.
        /// </summary>
        public string AsString(string defaultVal = null)
        {
            if (this.argument is string) return (string)this.argument;
            return defaultVal;
        }//end-method AsString

        /// <summary>
        /// Same exact-type rule as AsBool: a boxed long or a string "5" yields the default, not 5.
        /// </summary>
        public System.Nullable<int> AsInt(System.Nullable<int> defaultVal)
        {
            if (this.argument is int) return (int)this.argument;
            return defaultVal;
        }//end-method AsInt

        #region IDisposable Support
        /// <summary>
        /// Clears only the two delegate references; argument and result keep what they hold.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.actionMethod = null;
            }
            catch { }
            try
            {
                this.callbackMethod = null;
            }
            catch { }
        }//end-Dispose
        #endregion

    }//end-class GenericArg

    /// <summary>
    /// A document described by print-job settings plus three file lists: _allFiles collects every
    /// file path it loads or produces, _srcfiles holds the input files by format, and Files holds
    /// the one-page TIFFs made by ProcessDocFile.
    /// </summary>
    public class Doc
    {
        private List<string> _allFiles = new List<string>();
        private Dictionary<FileFormat, List<string>> _srcfiles = new Dictionary<FileFormat, List<string>>();
        public List<string> Files { get; set; } = new List<string>();

        /// <summary>
        /// Indexes the dictionary directly, so a format with no list throws KeyNotFoundException;
        /// ProcessDocFile relies on that throw to fall back from TIFF to PNG.
        /// </summary>
        public List<string> GetSourceFiles(WF.SDK.Models.FileFormat format)
        {
            return _srcfiles[format];
        }//end-method GetSourceFiles

        public bool Processed { get; set; } = false;
        public string DocName { get; set; } = "";
        public string OriginalDocumentName { get; set; } = "";
        public string SourceDocPath { get; set; } = "";
        public int HorizontalResolution { get; set; } = 0;
        public int VerticalResolution { get; set; } = 0;
        public PageOrientation PageOrientation { get; set; } = PageOrientation.Portrait;
        public bool Selected { get; set; } = false;
        public DocumentSource DocumentSource { get; set; } = DocumentSource.None;
        public DocumentStatus DocumentStatus { get; set; } = DocumentStatus.None;

        public string DeviceName { get; set; } = "";
        public string MachineName { get; set; } = "";
        public string UserName { get; set; } = "";
        public int SessionId { get; set; } = 0;
        public int PrintJobId { get; set; } = 0;
        public int PaperSize { get; set; } = 0;
        public string PaperSizeName { get; set; } = "";
        public int PaperWidth { get; set; } = 0;
        public int PaperLength { get; set; } = 0;

        public int CopyCount { get; set; } = 0;
        /// <summary>
        /// This is the paper tray.
        /// </summary>
        public int PaperBin { get; set; } = 0;
        public string PaperBinName { get; set; } = "";
        public int PageCount { get; set; } = 0;
        public bool Collate { get; set; } = false;

        public Doc()
        {
        }//end-ctor

        /// <summary>
        /// Returns false only when the INI file name is rejected; a missing key takes its default,
        /// but a numeric key holding text that is not an integer makes int.Parse throw out of this
        /// method.
        /// </summary>
        public bool Load(string iniFileName, DocumentSource source)
        {
            AppState.Debug_WriteLine("Doc.Load(" + iniFileName + ") : Printed file(s)");
            this.DocumentSource = source;

            Components.IniFile ini = new Components.IniFile(string.Empty);
            if (ini.SetFileName(iniFileName) == false) return false;

            //The global stuff:
            this.DeviceName = ini.IniReadValue("Device", "DeviceName", "Unknown");

            this.OriginalDocumentName = ini.IniReadValue("Document", "Name", "");
            this.DocName = this.OriginalDocumentName;
            // Removes every "Microsoft Word - " occurrence and then keeps only the last path
            // segment, e.g. "Microsoft Word - C:\docs\a.docx" becomes "a.docx".
            this.DocName = this.DocName.Replace("Microsoft Word - ", "");
            this.DocName = System.IO.Path.GetFileName(this.DocName);

            this.PrintJobId = int.Parse(ini.IniReadValue("Document", "JobID", "0"));
            this.MachineName = ini.IniReadValue("Document", "MachineName", "");
            this.UserName = ini.IniReadValue("Document", "UserName", "");
            this.SessionId = int.Parse(ini.IniReadValue("Document", "SessionID", "0"));

            this.HorizontalResolution = int.Parse(ini.IniReadValue("Document", "HorizontalResolution", "0"));
            this.VerticalResolution = int.Parse(ini.IniReadValue("Document", "VerticalResolution", "0"));

            // The raw integer is cast straight to the enum, defaulting to 1 when absent; any
            // integer is accepted, even one with no named PageOrientation member.
            this.PageOrientation = (PageOrientation)int.Parse(ini.IniReadValue("Document", "Orientation", "1"));

            this.PaperSize = int.Parse(ini.IniReadValue("Document", "PaperSize", "0"));
            this.PaperSizeName = ini.IniReadValue("Document", "PaperSizeName", "Unknown");

            this.PaperWidth = int.Parse(ini.IniReadValue("Document", "PaperWidth", "0"));
            this.PaperLength = int.Parse(ini.IniReadValue("Document", "PaperLength", "0"));
            this.PageCount = int.Parse(ini.IniReadValue("Document", "Pages", "0"));

            this.CopyCount = int.Parse(ini.IniReadValue("Document", "Copies", "0"));
            // Any nonzero value counts as collated, e.g. 2 gives true.
            this.Collate = int.Parse(ini.IniReadValue("Document", "Collate", "0")) == 0 ? false : true;

            this.PaperBin = int.Parse(ini.IniReadValue("Document", "Bin", "0"));
            this.PaperBinName = ini.IniReadValue("Document", "BinName", "Unknown");

            //Now the fun part, the different file formats if they exist:
            LoadFileSection(ini, "INI", null);
            // This and the INI section pass no format, so their files go only into _allFiles and
            // never become sources for ProcessDocFile.
            LoadFileSection(ini, "EMF", null);
            LoadFileSection(ini, "PNG", FileFormat.Png);
            LoadFileSection(ini, "PDF", FileFormat.Pdf);
            LoadFileSection(ini, "TIFF", FileFormat.Tiff);

            return true;
        }//end-method Load

        /// <summary>
        /// Reads Count and then File0 to File{Count-1} from one section, lower-casing each path
        /// before storing it.
        /// </summary>
        private void LoadFileSection(Components.IniFile ini, string section, FileFormat? format)
        {
            // The sentinel default tells a missing Count key apart from a present one; a section
            // with no Count key is ignored entirely.
            if (ini.IniReadValue(section, "Count", "barf") == "barf") return; //Leave if this file format doesn't exist
            bool isSource = false;
            if (this._allFiles == null) this._allFiles = new List<string>();
            if (this._srcfiles == null) this._srcfiles = new Dictionary<FileFormat, List<string>>();
            // Files count as sources only for the first section of a format that lists files. A
            // later section of the same format goes into _allFiles only.
            if (format != null && !this._srcfiles.ContainsKey(format.Value))
            {
                this._srcfiles.Add(format.Value, new List<string>());
                isSource = true;
            }//end-if (!_srcfiles.ContainsKey(format))

            int cnt = 0;
            try
            {
                // A Count that is not an integer is swallowed and treated as 0.
                cnt = int.Parse(ini.IniReadValue(section, "Count", "0"));
            }
            catch { }
            // With nothing to load, a list just added for this format is removed again so no empty
            // list stays registered as a source.
            if (cnt == 0) { if (isSource) this._srcfiles.Remove(format.Value); return; } //nothing to load

            for (int i = 0; i < cnt; i++)
            {
                // Keys are zero-based: Count=3 reads File0, File1 and File2; a missing key is
                // skipped, so fewer than Count files may be kept.
                string fn = string.Format("File{0}", i);
                string file = ini.IniReadValue(section, fn, "barf").ToLower();
                if (file == "barf") continue;
                if (isSource) this._srcfiles[format.Value].Add(file);
                this._allFiles.Add(file);
            }//end-for
            // An empty source list is dropped, so ProcessDocFile falls back to the next format.
            if (isSource && this._srcfiles[format.Value].Count == 0) this._srcfiles.Remove(format.Value);
        }//end-method LoadFileSection

        /// <summary>
        /// Writes each fax file's bytes to a new file in the temp directory and records it as a
        /// source of the given format, appending to any list that already exists; the format
        /// argument, not faxInfo.FileFormat, decides the list and extension, and unlike the INI
        /// overload this one marks the Doc Ready.
        /// </summary>
        public bool Load(WF.SDK.Models.FaxFileInfo faxInfo, FileFormat format, DocumentSource source)
        {
            AppState.Debug_WriteLine("Doc.Load(" + faxInfo.FileFormat.ToString() + ") : Loading file(s), saving to " + AppState.TempDirectory);
            if (this._allFiles == null) this._allFiles = new List<string>();
            if (this._srcfiles == null) this._srcfiles = new Dictionary<FileFormat, List<string>>();
            if (!this._srcfiles.ContainsKey(format)) this._srcfiles.Add(format, new List<string>());

            this.PageCount = faxInfo.PageCount;
            int p = 1;
            foreach (var fax in faxInfo.FaxFiles)
            {
                // The name is DocName, a one-based file number, five random letters and the
                // lower-cased format name as extension, e.g. "report_2_abcde.tiff" for the second
                // file of a Tiff document.
                string f = DocName + "_" + p.ToString() + "_" + StringHelper.GenerateRandomString(5, GenerationStyle.Alpha) + "." + format.ToString().ToLower();
                f = System.IO.Path.Combine(AppState.TempDirectory, f);

                // WriteAllBytes replaces any existing file with the same path.
                System.IO.File.WriteAllBytes(f, fax.FileContents);
                this._srcfiles[format].Add(f);
                this._allFiles.Add(f);
                p++;
            }//end-foreach

            this.DocumentStatus = DocumentStatus.Ready;
            this.DocumentSource = source;
            return true;
        }//end-method Load

        /// <summary>
        /// This takes a filled in document and writes the source files to the destination path and sets them in the document.Files list in the order of the source files.
        /// </summary>
        public static void ProcessDocFile(Doc doc, string destPath)
        {
            // TIFF sources win; when no TIFF list exists GetSourceFiles throws and PNG is tried,
            // and if PNG is missing too that exception leaves this method with Processed
            // unchanged.
            List<string> src = new List<string>();
            try
            {
                src = doc.GetSourceFiles(WF.SDK.Models.FileFormat.Tiff);
            }
            catch
            {
                src = doc.GetSourceFiles(WF.SDK.Models.FileFormat.Png);
            }//end-try

            // With no source files the Doc still counts as processed and Files stays as it was.
            if (src.Count < 1)
            {
                doc.Processed = true;
                return;
            }//end-if (src.Count < 1)

            for (int i = 0; i < src.Count; i++)
            {
                var srcfile = src[i];

                // The {0} is filled with a zero-based page index, e.g. "scan" becomes
                // "scanA1b2C3d4-Pg0.tif". The random part keeps pages from different sources
                // apart. Braces in the name are doubled so that they stay as they are.
                string baseFileName = Path.GetFileNameWithoutExtension(srcfile).Replace("{", "{{").Replace("}", "}}") + StringHelper.GenerateRandomString(8, GenerationStyle.AlphaNumeric) + "-Pg{0}.tif";
                // A source can hold several pages, and each page gets its own TIFF named with its
                // index within that source.
                List<PageImage> imgs = ImageUtility.LoadImage(srcfile);

                for (int j = 0; j < imgs.Count; j++)
                {
                    PageImage img = imgs[j];
                    string file = System.IO.Path.Combine(destPath, string.Format(baseFileName, j.ToString()));
                    ImageUtility.SaveAsFaxTiff(img, file, FaxQuality.Fine, WF.SDK.Common.Imaging.PaperSize.Auto);
                    // Files grows in source order and in page order within each source; calling
                    // this again appends a second set rather than replacing the first.
                    doc.Files.Add(file);
                    doc._allFiles.Add(file);
                }//end-for
            }//end-for

            doc.Processed = true;
        }//end-method ProcessDocFile

        /// <summary>
        /// Merges every path in Files, in list order, into one fax TIFF at destFilePath; any
        /// exception is only logged, so the caller gets no sign that the save failed.
        /// </summary>
        public static void CombineAndSaveAs(Doc doc, string destFilePath)
        {
            try
            {
                List<string> files = doc.Files;
                List<PageImage> imgs = ImageUtility.LoadImage(files.ToArray());

                AppState.Debug_WriteLine("Combining " + imgs.Count.ToString() + " pages to: " + destFilePath);
                ImageUtility.SaveAsFaxTiff(imgs, destFilePath, FaxQuality.Fine, WF.SDK.Common.Imaging.PaperSize.Auto);
            }
            catch (System.Exception ex)
            {
                AppState.Debug_WriteLine("Failed to save pages in Doc.CombineAndSaveAs(): " + ex.Message);
            }//end-try
        }//end-method CombineAndSaveAs
    }//End-class Doc
}//End-namespace WF.Printer
