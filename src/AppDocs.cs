/*
 * Keeps the list of loaded documents; Pages rebuilds the flat page list from Documents on every
 * read, and Clear swaps in a new empty list.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;
using WF.SDK.Common;
using WF.SDK.Models;

namespace SELVILOR.Printer
{
    public class AppDocs
    {
        public List<Doc> Documents { get; set; } = new List<Doc>();
        public List<DocPage> Pages { get { return Documents.ToDocPageList(); } }
        public void Clear()
        {
            Documents = new List<Doc>();
        }
    }
}
