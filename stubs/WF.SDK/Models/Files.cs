// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Collections.Generic;

namespace WF.SDK.Models
{
    /// <summary>
    /// A file carried in memory. In JSON, FileContents is base64.
    /// </summary>
    public class FileDetail
    {
        public string Filename { get; set; }
        public byte[] FileContents { get; set; }
        public int ContentLength { get; set; }
    }

    /// <summary>
    /// A document converted to fax pages: one file per page, in the given format.
    /// </summary>
    public class FaxFileInfo
    {
        public FileFormat FileFormat { get; set; }
        public int PageCount { get; set; }
        public List<FileDetail> FaxFiles { get; set; } = new List<FileDetail>();
    }

    /// <summary>
    /// A cover page template. FileContents is UTF-8 text in which each field to fill is written as
    /// a CoverPageMerges name in braces, for instance {RecipientName}.
    /// </summary>
    public class FaxCoverPage
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Filename { get; set; }
        public byte[] FileContents { get; set; }

        /// <summary>
        /// A copy with its own contents array, so filling one copy leaves the others alone.
        /// </summary>
        public FaxCoverPage Clone()
        {
            return new FaxCoverPage
            {
                Id = Id,
                Name = Name,
                Filename = Filename,
                FileContents = FileContents == null ? null : (byte[])FileContents.Clone()
            };
        }

        /// <summary>
        /// The template as it is, unfilled. The name falls back to Name plus ".txt".
        /// </summary>
        public FileDetail ToFileDetail()
        {
            var contents = FileContents ?? new byte[0];
            return new FileDetail
            {
                Filename = string.IsNullOrEmpty(Filename) ? Name + ".txt" : Filename,
                FileContents = contents,
                ContentLength = contents.Length
            };
        }
    }

    /// <summary>
    /// The fields of a cover page.
    /// </summary>
    public enum CoverPageMerges
    {
        SenderName,
        SenderCompany,
        SenderPhone,
        SenderFax,
        RecipientName,
        RecipientCompany,
        RecipientPhone,
        RecipientFax,
        Date,
        Subject,
        Reference,
        Message
    }

    /// <summary>
    /// The values for a cover page's fields, by field.
    /// </summary>
    public class CoverPageMergeData : Dictionary<CoverPageMerges, string>
    {
    }
}
