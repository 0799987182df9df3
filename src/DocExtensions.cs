/*
 * Expands Docs into one DocPage per file, and turns DocPages into existing file paths or
 * FileDetail payloads holding the file bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WF.SDK.Models;

namespace SELVILOR.Printer
{
    public static class DocExtensions
    {
        public static List<DocPage> ToDocPageList(this List<Doc> obj)
        {
            List<DocPage> ret = new List<DocPage>();
            // Keeps order: every page of the first doc comes first, then every page of the next.
            obj.ForEach(i => ret.AddRange(ToDocPageList(i)));
            return ret;
        }

        public static List<DocPage> ToDocPageList(this Doc obj)
        {
            List<DocPage> ret = new List<DocPage>();
            for (int i = 0; i < obj.Files.Count; i++)
            {
                // Page numbers are 1-based, matching the -1 in DocPage.PagePath.
                ret.Add(new DocPage(obj, i + 1));
            }

            return ret;
        }

        public static List<string> ToFilePaths(this List<DocPage> obj)
        {
            List<string> ret = new List<string>();
            foreach (var i in obj)
            {
                string s = ToFilePath(i);
                // A page with no path, or whose file no longer exists, is dropped, so the result
                // can be shorter than the input.
                if (!String.IsNullOrEmpty(s) && File.Exists(s))
                {
                    ret.Add(s);
                }
            }

            return ret;
        }

        public static string ToFilePath(this DocPage obj)
        {
            if (obj != null)
            {
                return obj.PagePath;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null for a null page or a missing file. Otherwise the whole file is read into
        /// memory, and ContentLength is set from the byte count.
        /// </summary>
        public static FileDetail ToFileDetail(this DocPage obj)
        {
            FileDetail fd = new FileDetail();
            string path = ToFilePath(obj);

            if (obj != null)
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                fd.FileContents = File.ReadAllBytes(path);
                fd.Filename = Path.GetFileName(path);
                fd.ContentLength = fd.FileContents.Length;
                return fd;
            }
            else
            {
                return null;
            }
        }
    }
}
