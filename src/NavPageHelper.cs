/*
 * Holds paging numbers for a list and writes them into whichever Windows Forms controls are
 * attached. Callers set CurrentPage, PageLength, TotalPages and TotalItems themselves: nothing
 * here computes TotalPages or keeps CurrentPage in range. The controls change only when
 * UpdateDisplay is called after the numbers are set.
 */
using System;
using System.Windows.Forms;

namespace SELVILOR.Printer
{
    public class NavPageHelper
    {
        public int CurrentPage { get; set; }
        public int PageLength { get; set; }
        public int TotalPages { get; set; }
        public int TotalItems { get; set; }

        /// <summary>
        /// One-based index of the page's first item, e.g. page 3 with PageLength 20 gives
        /// (3-1)*20+1 = 41; an empty list shows 0.
        /// </summary>
        private int CurrentPageStartIndex
        {
            get
            {
                if (TotalItems == 0)
                {
                    return 0;
                }//end-if (TotalItems == 0)
                else return (CurrentPage - 1) * PageLength + 1;
            }//end-get
        }//end-property CurrentPageStartIndex

        /// <summary>
        /// One-based index of the page's last item, capped at TotalItems: page 3 of 45 items at 20
        /// per page gives min(60, 45) = 45.
        /// </summary>
        private int CurrentPageEndIndex
        {
            get
            {
                if (TotalItems == 0)
                {
                    return 0;
                }//end-if (TotalItems == 0)
                else return Math.Min((CurrentPage) * PageLength, TotalItems);
            }//end-get
        }//end-property CurrentPageEndIndex

        public string ItemName = "";
        /// <summary>
        /// Appended as the last word of the range text, e.g. "Showing 41 - 45 of 45 pages" when it
        /// is "pages".
        /// </summary>
        public string ItemNamePlural = "";

        /// <summary>
        /// Each control is optional and a null one is skipped, so the helper works with any subset
        /// of them attached.
        /// </summary>
        public void UpdateDisplay()
        {
            if (CurrentPageControl != null)
            {
                CurrentPageControl.Text = CurrentPage.ToString();
            }//end-if (CurrentPageControl != null)

            if (ShowingRangeControl != null)
            {
                ShowingRangeControl.Text = "Showing " + CurrentPageStartIndex.ToString() + " - " + CurrentPageEndIndex.ToString() + " of " + TotalItems.ToString() + " " + ItemNamePlural;
            }//end-if (ShowingRangeControl != null)

            if (TotalPagesControl != null)
            {
                TotalPagesControl.Text = "of " + TotalPages.ToString();
            }//end-if (TotalPagesControl != null)

            if (PageLengthControl != null)
            {
                PageLengthControl.Text = PageLength.ToString();
            }//end-if (PageLengthControl != null)
        }//end-method

        public TextBox CurrentPageControl { get; set; }
        public Label ShowingRangeControl { get; set; }
        public Label TotalPagesControl { get; set; }
        public ComboBox PageLengthControl { get; set; }

    }//end-class NavPageHelper
}//end-namespace WF.Printer
