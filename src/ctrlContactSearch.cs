using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrightIdeasSoftware;
using WF.SDK.Models;
using WF.SDK.Common;


namespace SELVILOR.Printer
{
    public partial class ctrlContactSearch : UserControl
    {
        #region Properties

        #region Search Props

        private ContactSearchContext search = new ContactSearchContext();
        public List<Contact> SelectedContacts = new List<Contact>();

        public System.Guid? ProductId = null;
        #endregion

        public DialogResult DialogResult = DialogResult.None;

        NavPageHelper NavPageHelper = new NavPageHelper();

        public ViewMode ViewMode = ViewMode.Simple;

        bool _initRun = false;
        #endregion

        #region Events
        public ctrlContactSearch()
        {
            InitializeComponent();

            olv.Focus();
        }

        public event EventHandler OnViewModeChange;
        #endregion

        #region Methods
        public void Init(Guid productId)
        {
            try
            {
                ProductId = productId;

                SetupViewMode();

                // Columns are built only on the first Init. _initRun is set in finally, so they
                // are built at most once even when that Init throws. Errors in Init are swallowed,
                // and InitiateSearch reports its own errors on the status bar.
                if (!_initRun)
                {
                    InitOlvColumns();
                }

                // No page-length control is given, since the page length is fixed by the search
                // context.
                NavPageHelper.PageLengthControl = null;
                NavPageHelper.ShowingRangeControl = lblPageDisplaying;
                NavPageHelper.TotalPagesControl = lblTotalPages;
                NavPageHelper.CurrentPageControl = txtPageNavPage;
                NavPageHelper.ItemName = "Contact";
                NavPageHelper.ItemNamePlural = "Contacts";

                InitiateSearch();
            }
            catch { }
            finally
            {
                _initRun = true;
            }
        }

        #region Data methods
        public void InitiateSearch(bool forceNewSearch = false)
        {
            Set_StatusBar("Initiating search.");
            try
            {
                var searchString = "";
                // The Tag holds the placeholder text. While the box still shows it, the search
                // string stays empty and every contact is searched.
                if (txtSearch.Text != (string)txtSearch.Tag)
                {
                    searchString = "";
                    // A leading "*" removes every "*" in the text, so "*smi*th" searches for
                    // "smith". Text without a leading "*" is sent as typed.
                    if (txtSearch.Text.StartsWith("*"))
                    {
                        searchString = txtSearch.Text.Replace("*", "");
                    }
                    else
                    {
                        searchString = txtSearch.Text;
                    }
                }

                // Page length is fixed at 50, and all three visibilities are always requested.
                ContactSearchContext ctx = new ContactSearchContext
                {
                    PageLen = 50,
                    searchString = searchString,
                    filter = new List<ContactVisibility> { ContactVisibility.Global, ContactVisibility.Public, ContactVisibility.Private },
                    productId = AppState.AppAuth.CurrentProduct.Id,
                };

                // A search with the same fingerprint reuses the existing context. forceNewSearch
                // replaces it even when nothing changed.
                if (forceNewSearch || ctx.Fingerprint != search.Fingerprint)
                {
                    search = ctx;
                }

                // Page 1 is read before the totals are copied to the navigator below.
                search.GetPage(1);

                // Update Page UI
                NavPageHelper.CurrentPage = 1;
                NavPageHelper.TotalItems = search.TotalItems;
                NavPageHelper.TotalPages = search.TotalPages;
                NavPageHelper.PageLength = search.PageLen;
                NavPageHelper.ItemName = "Contact";
                NavPageHelper.ItemNamePlural = "Contacts";
                NavPageHelper.UpdateDisplay();

                UpdateOlvData(1);

                Set_StatusBar("New Search Found " + search.TotalItems.ToString() + " contacts.  Select one or more.");
            }
            catch (Exception ex)
            {
                Set_StatusBar("Search failed: " + ex.Message);
            }
            finally
            {
            }
        }

        public void UpdateOlvData(int page)
        {
            olv.ClearObjects();

            // The selected column is read before the data is replaced and applied again as the
            // primary sort. The sort is always ascending, and type-ahead search uses that column.
            var sortCol = olv.SelectedColumn;

            var data = search.GetPage(page);

            olv.SetObjects(data);

            olv.PrimarySortColumn = sortCol;
            olv.PrimarySortOrder = SortOrder.Ascending;
            olv.IsSearchOnSortColumn = true;
            olv.Sort();
        }
        #endregion

        #region OLV
        private void InitOlvColumns()
        {
            olv.AllColumns.Clear();
            olv.Columns.Clear();
            olv.ClearObjects();
            olv.TintSortColumn = true;

            olv.UseCustomSelectionColors = true;
            olv.HighlightBackgroundColor = AppState.AccentPrimary;
            olv.HighlightForegroundColor = Color.White;

            #region Company Name 
            OLVColumn colCompanyname = new OLVColumn
            {
                Name = "colCompany",
                Text = "Company Name",
                Sortable = true,
                Width = 190,
                Tag = 190,
                Searchable = true,
                UseFiltering = true,
            };
            olv.AllColumns.Add(colCompanyname);
            olv.Columns.Add(colCompanyname);

            colCompanyname.AspectGetter = (obj => ((Contact)obj).FullName(true, true));
            #endregion

            #region Name (First, Middle, Last)
            OLVColumn colName = new OLVColumn
            {
                Name = "colName",
                Text = "Name",
                Sortable = true,
                Width = 120,
                Tag = 120,
                Searchable = true,
                UseFiltering = true,
            };
            olv.AllColumns.Add(colName);
            olv.Columns.Add(colName);

            colName.AspectGetter = (obj => ((Contact)obj).FullName(false, true));
            #endregion

            #region Fax
            // Only Company Name and Name are searchable and filterable. Fax and Email are not.
            OLVColumn colFax = new OLVColumn
            {
                Name = "colFax",
                Text = "Fax",
                Sortable = true,
                Width = 100,
                Tag = 100,
                Searchable = false,
                UseFiltering = false,
            };
            olv.AllColumns.Add(colFax);
            olv.Columns.Add(colFax);
            colFax.AspectGetter = obj => StringHelper.GetDisplayPhoneNumber(((Contact)obj).FaxNumber, true, false, "");

            #endregion

            #region Email
            // Email is the only column that cannot be sorted.
            OLVColumn colEmail = new OLVColumn
            {
                Name = "colEmail",
                Text = "Email",
                Sortable = false,
                Width = 150,
                Tag = 150,
                Searchable = false,
                UseFiltering = false,
            };
            olv.AllColumns.Add(colEmail);
            olv.Columns.Add(colEmail);

            colEmail.AspectGetter = (obj => ((Contact)obj).Email);
            #endregion

            // This is the column UpdateOlvData sorts by until the user picks another.
            olv.SelectedColumn = (OLVColumn)olv.Columns["colCompany"];
        }
        #endregion

        private void SetupViewMode()
        {

            // The reasons are checked in order, and the first that applies is shown.
            if (ViewMode == ViewMode.None)
            {
                pnlMgr.Visible = false;
                pnlNoMgr.Visible = true;

                if (AppState.AppAuth.ApiFailed)
                {
                    lblReason.Text = "The API is not available at this time.";
                }
                else if (!AppState.AppAuth.IsAuthenticated)
                {
                    lblReason.Text = "User is not Autheniticated.";
                }
                else if (!AppState.AppAuth.CurrentUser.CanCreateContact())
                {
                    lblReason.Text = "User does not have permission to edit contacts.";
                }
                else
                {
                    lblReason.Text = "Contact Manager is not available.";
                }

            }
            else
            {
                pnlMgr.Visible = true;
                pnlNoMgr.Visible = false;
            }

            // Both panels fill the control, and only one is visible at a time.
            pnlNoMgr.Dock = DockStyle.Fill;
            pnlMgr.Dock = DockStyle.Fill;
        }
        public void Set_StatusBar(string status)
        {
            // Status goes through AppState to the window registered as FormName.ContactSearch.
            AppState.FormInstance_Set_StatusBar(FormName.ContactSearch, status);
        }
        #endregion

        #region Event Handlers

        private void cmdSetRecipients_Click(object sender, EventArgs e)
        {
            // The default button is No, so pressing Enter does not confirm.
            DialogResult response = MessageBox.Show(this, $"Ok to Add ({olv.CheckedObjects.Count}) Contact(s) to the recipient list?", "Confirm Recipients", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (response == System.Windows.Forms.DialogResult.Yes)
            {
                // SelectedContacts changes only on Yes. After No the window stays open.
                SelectedContacts = olv.CheckedObjects.OfType<Contact>().ToList();

                ((WFForm)this.ParentForm).Form_Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Cancel empties the selection so the caller gets no contacts.
            SelectedContacts = new List<Contact>();
            ((WFForm)this.ParentForm).Form_Close(System.Windows.Forms.DialogResult.Cancel);
        }

        private void olv_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            Set_StatusBar($"Viewing {olv.GetItemCount()} contacts. {olv.CheckedItems.Count} selected.");
        }
        #endregion


        private void txtSearch_Enter(object sender, EventArgs e)
        {
            TextBox tbox = null;
            if (sender is TextBox)
            {
                tbox = (TextBox)sender;
            }
            else
            {
                return;
            }

            // The placeholder is cleared only while it is still shown, so typed text is kept.
            if (tbox.Text == (string)tbox.Tag)
            {
                tbox.Text = "";
            }

            tbox.ForeColor = SystemColors.WindowText;
        }

        private void imgTool_Click(object sender, EventArgs e)
        {
            PictureBox imgbox = null;
            if (sender is PictureBox)
            {
                imgbox = (PictureBox)sender;
            }
            else
            {
                return;
            }

            // The Tag switches between "Search" and "Cancel" through FixSearchboxView. Cancel
            // restores the placeholder, so the search that follows is empty.
            if ((string)imgbox.Tag == "Search")
            {
                FixSearchboxView("search");
                InitiateSearch();
                olv.Focus();
            }

            if ((string)imgbox.Tag == "Cancel")
            {
                FixSearchboxView("cancel");
                InitiateSearch();
                olv.Focus();
            }
        }

        private void txtSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox tbox = null;
            if (sender is TextBox)
            {
                tbox = (TextBox)sender;
            }
            else
            {
                return;
            }

            if (e.KeyChar == (char)13 || e.KeyChar == (char)10)
            {
                FixSearchboxView("search");
                InitiateSearch();
                olv.Focus();
            }
        }


        /// <summary>
        /// Unknown actions change nothing. "search" keeps the typed text and turns the button into
        /// Cancel.
        /// </summary>
        public void FixSearchboxView(string action)
        {
            switch (action)
            {
                case "cancel":
                    txtSearch.Text = (string)txtSearch.Tag;
                    txtSearch.ForeColor = SystemColors.GrayText;
                    imgTool.Image = Properties.Resources.ion_Search_12;
                    imgTool.Tag = "Search";
                    break;
                case "search":
                    txtSearch.ForeColor = SystemColors.WindowText;
                    imgTool.Image = Properties.Resources.ion_Close_08;
                    imgTool.Tag = "Cancel";
                    break;
            }
        }

        /// <summary>
        /// Each navigation button does nothing when the target page is the current one, so the list
        /// is not fetched again.
        /// </summary>
        private void cmdPageNavFirst_Click(object sender, EventArgs e)
        {
            // Pressed "First" Button
            if (this.NavPageHelper.CurrentPage == 1)
            { /* No Action */ }
            else
            {
                this.NavPageHelper.CurrentPage = 1;
                this.NavPageHelper.UpdateDisplay();

                UpdateOlvData(this.NavPageHelper.CurrentPage);
            }
        }

        private void cmdPageNavPrev_Click(object sender, EventArgs e)
        {
            // Pressed "Prev" Button
            if (this.NavPageHelper.CurrentPage - 1 < 1)
            { /* No Action */ }
            else
            {
                this.NavPageHelper.CurrentPage--;
                this.NavPageHelper.UpdateDisplay();

                UpdateOlvData(this.NavPageHelper.CurrentPage);
            }
        }

        private void cmdPageNavNext_Click(object sender, EventArgs e)
        {
            // Pressed "Next" Button
            if (this.NavPageHelper.CurrentPage + 1 > this.NavPageHelper.TotalPages)
            { /* No Action */ }
            else
            {
                this.NavPageHelper.CurrentPage++;
                this.NavPageHelper.UpdateDisplay();

                UpdateOlvData(this.NavPageHelper.CurrentPage);
            }
        }

        private void cmdPageNavLast_Click(object sender, EventArgs e)
        {
            // Pressed "Last" Button
            if (this.NavPageHelper.CurrentPage == this.NavPageHelper.TotalPages)
            { /* No Action */ }
            else
            {
                this.NavPageHelper.CurrentPage = this.NavPageHelper.TotalPages;
                this.NavPageHelper.UpdateDisplay();

                UpdateOlvData(this.NavPageHelper.CurrentPage);
            }
        }

        private void cmdPageNavRefresh_Click(object sender, EventArgs e)
        {
            // Pressed "Refresh" Button
            int newPage = 1;
            try
            {
                // Empty or overflowing text makes Parse throw, and newPage stays 1. The result is
                // then clamped to the page range: "p7" with 5 pages gives 5.
                newPage = int.Parse(StringHelper.StripNonNumeric(txtPageNavPage.Text));
            }
            catch { }

            if (newPage < 1) { newPage = 1; }
            if (newPage > this.NavPageHelper.TotalPages) { newPage = this.NavPageHelper.TotalPages; }

            txtPageNavPage.Text = newPage.ToString();
            this.NavPageHelper.CurrentPage = newPage;
            this.NavPageHelper.UpdateDisplay();

            UpdateOlvData(this.NavPageHelper.CurrentPage);
        }

        private void txtPageNavPage_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)13 || e.KeyChar == (char)10)
            {
                // User Hit [ENTER] - go to the entered page
                int newPage;
                // A failed TryParse leaves 0, which the clamp below turns into 1.
                int.TryParse(StringHelper.StripNonNumeric(txtPageNavPage.Text), out newPage);

                if (newPage < 1) { newPage = 1; }
                if (newPage > this.NavPageHelper.TotalPages) { newPage = this.NavPageHelper.TotalPages; }

                txtPageNavPage.Text = newPage.ToString();
                this.NavPageHelper.CurrentPage = newPage;
                this.NavPageHelper.UpdateDisplay();

                UpdateOlvData(this.NavPageHelper.CurrentPage);
            }
            else
            {
                // KeyPress runs before the typed character is added, so this strips only what was
                // already entered.
                txtPageNavPage.Text = StringHelper.StripNonNumeric(txtPageNavPage.Text);
            }
        }
    }

}
