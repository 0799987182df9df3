/*
 * Pages through contact search results from ApiHelper. Each fetched page is cached by its number,
 * and the total item count is taken from the first response. The indexer maps a flat index to a
 * page and an offset within it, fetching that page on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVILOR.Printer
{
    public class ContactSearchContext : BaseSearchContext
    {
        public string searchString { get; set; } = "";

        public List<WF.SDK.Models.ContactVisibility> filter = new List<WF.SDK.Models.ContactVisibility>();

        public Guid productId = Guid.Empty;

        public Dictionary<int, List<WF.SDK.Models.Contact>> Pages = new Dictionary<int, List<WF.SDK.Models.Contact>>();

        public override string Fingerprint
        {
            get
            {
                // The filter contributes only the sum of its enum values, not the list itself.
                return searchString + "|" + filter.Sum(i => (int)i) + "|" + PageLen;
            }
        }

        public override string DefaultSearchString { get { return searchString; } set { searchString = value; } }

        public override void LoadPage(int page = 1)
        {
            GetPage(page);
        }

        public List<WF.SDK.Models.Contact> GetPage(int page)
        {
            if (Pages.ContainsKey(page))
            {
                return Pages[page];
            }

            WF.SDK.Models.Page<WF.SDK.Models.Contact> pageResult = ApiHelper.SearchContactList_ForSend(productId, page, PageLen, searchString, filter);

            // Stored under the page number the server reports. If that differs from the requested
            // page, the lookup on return throws KeyNotFoundException.
            Pages.Add(pageResult.PageNumber, pageResult.Items);

            // Set only once, from the first page fetched. .Value throws if the response has no
            // total.
            if (TotalItems < 0)
                TotalItems = pageResult.TotalItems.Value;

            return Pages[page];
        }

        public override bool HasPage(int page)
        {
            return Pages.ContainsKey(page);
        }

        public WF.SDK.Models.Contact this[int idx]
        {
            get
            {
                // With PageLen 50, idx 120 gives page 3 and offset 20. An out-of-range offset or a
                // failing fetch returns null.
                int page = (idx / PageLen) + 1;
                int r_idx = idx % PageLen;
                try
                {
                    return GetPage(page)[r_idx];
                }
                catch
                {
                    return null;
                }
            }
        }

    }
}
