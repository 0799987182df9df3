// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using WF.SDK.Models;

namespace WF.SDK.Common
{
    public static class FaxCoverPageHelper
    {
        private static readonly Regex Field = new Regex(@"\{([A-Za-z]\w*)\}");

        /// <summary>
        /// Fills the cover page template: each {Field} whose name is a CoverPageMerges member (any
        /// case) becomes that field's value in data, or "" when data has none; other braces stay
        /// as they are. The result is UTF-8 text named after the cover page with a .txt extension,
        /// ready for FaxInterface.ConvertToFaxDocument.
        /// </summary>
        public static FileDetail GetMergedCoverPage(FaxCoverPage page, CoverPageMergeData data)
        {
            string template = "";
            if (page.FileContents != null)
            {
                using (var reader = new StreamReader(new MemoryStream(page.FileContents), Encoding.UTF8, true))
                {
                    template = reader.ReadToEnd();
                }
            }

            string merged = Field.Replace(template, m =>
            {
                CoverPageMerges field;
                if (!Enum.TryParse(m.Groups[1].Value, true, out field))
                    return m.Value;
                string value;
                return data != null && data.TryGetValue(field, out value) && value != null ? value : "";
            });

            string name = Path.GetFileNameWithoutExtension(string.IsNullOrEmpty(page.Filename) ? page.Name ?? "" : page.Filename);
            byte[] contents = new UTF8Encoding(false).GetBytes(merged);
            return new FileDetail
            {
                Filename = (string.IsNullOrEmpty(name) ? "CoverPage" : name) + ".txt",
                FileContents = contents,
                ContentLength = contents.Length
            };
        }
    }
}
