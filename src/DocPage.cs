/*
 * Represents one page of a Doc, identified by a 1-based index into the doc's Files list.
 */
namespace SELVILOR.Printer
{
    public class DocPage
    {
        public string PagePath
        {
            get
            {
                // Reads ParentDoc.Files every time it is accessed; page 1 maps to Files[0].
                return ParentDoc.Files[ParentDocPage - 1];
            }
        }

        public Doc ParentDoc { get; private set; } = null;
        public int ParentDocPage { get; private set; } = 1;
        public string PageDisplayName { get; set; } = "";


        public DocPage(Doc parent, int page)
        {
            ParentDoc = parent;
            ParentDocPage = page;
            PageDisplayName = ParentDoc.DocName;

            // The suffix is added only for multi-page documents, giving for example "Report (Page
            // 2)".
            if(ParentDoc.PageCount > 1)
            {
                PageDisplayName += " (Page " + ParentDocPage.ToString() + ")";
            }
        }
    }
}
