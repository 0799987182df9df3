/*
 * Drives a send-fax window: it shows the pages to be faxed, collects recipients and fax options,
 * and submits the job through ApiHelper. Picking a product reloads the available cover pages.
 * Picking a cover page inserts its first page at the front of FaxPages so the preview shows it. On
 * send, the combo selection chooses the path. With a cover page, each recipient gets a separately
 * merged cover, sent one request per recipient in parallel. Without one, a single request carries
 * every number. FaxPages and Recipients are the shared state that previews, labels, the list view
 * and both send paths read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Net.Mail;
using BrightIdeasSoftware;
using WF.SDK.Common;
using WF.SDK.Models;
using WF.SDK.Mgt;

namespace SELVILOR.Printer
{
    public class frmFax : WFForm
    {
        /// <summary>
        /// Also assigned to the form's Name in InitializeComponent.
        /// </summary>
        public const string MODNAME = "frmFax";

        #region Private and Public Members

        /// <summary>
        /// Pages in send order. When a cover page is active its page sits at index 0 and is marked
        /// by its parent document's DocumentSource being CoverPage.
        /// </summary>
        public List<DocPage> FaxPages = new List<DocPage>();
        /// <summary>
        /// Recipients shown in the list view. Both send paths, the page and recipient label and the
        /// Send button's enabled state are all derived from this list.
        /// </summary>
        public List<Recipient> Recipients = new List<Recipient>();
        /// <summary>
        /// Cover pages returned by the API for the current product. An empty list hides the cover
        /// page tab.
        /// </summary>
        public List<FaxCoverPage> CoverPages = new List<FaxCoverPage>();

        /// <summary>
        /// Cover page whose page is currently inserted in FaxPages; null means no cover page. It is
        /// compared by Id, not by reference.
        /// </summary>
        FaxCoverPage _currentCoverPage = null;
        /// <summary>
        /// Product last applied through UpdateCurrentProduct, compared by reference to skip repeat
        /// work.
        /// </summary>
        Product _currentProduct = null;

        /// <summary>
        /// True when the large image viewer panel is shown; UpdateImageViewDisplay resizes the form
        /// from this flag.
        /// </summary>
        public bool ImageViewVisible = false;
        #endregion

        #region Constructors and Event Handlers

        public frmFax()
        {
            InitializeComponent();
            WhitelabelSetup();

            // In the designer the application state is not read, so the form stops after building
            // its controls.
            if (DesignMode)
                return;

            // Whatever list AppDocs.Pages returns becomes the list that the cover page code
            // inserts into and removes from.
            FaxPages = AppState.AppDocs.Pages;
            ctrlPreview.Files = FaxPages.Select(i => i.PagePath).ToList();
            // Preset to Cancel, so closing the window by any route other than a successful send
            // reports Cancel to the caller.
            DialogResult = DialogResult.Cancel;

            ImageViewVisible = false;
            UpdateImageViewDisplay();
            // InitView loads the product combo and, through InitView_Product, the cover pages.
            // Create_Olv_Columns then fills the recipient list.
            InitView();
            Create_Olv_Columns();
        }

        #endregion

        #region Event Handlers

        #region Cover Page Update Methods

        private void UpdateCurrentCoverPage(FaxCoverPage newSelectedCoverPage, bool force = false)
        {
            // A null cover page counts as Guid.Empty. Moving from none to none, or between two
            // pages with the same Id, is therefore not a change.
            var changed = (newSelectedCoverPage?.Id ?? Guid.Empty) != (_currentCoverPage?.Id ?? Guid.Empty);

            // With force set but no change, only the tab text and combo are refreshed. The fax
            // list and page count are left as they are.
            if (!changed && !force)
                return;

            _currentCoverPage = newSelectedCoverPage;

            tabCoverPage.Text = $"Cover Page ({(_currentCoverPage == null ? "Off" : "On")})";
            RefreshCoverPageComboItems(_currentCoverPage);

            if (changed)
            {
                UpdateFaxListWithCurrentCoverPage();
                UpdateSendFaxLabel();
            }
        }

        /// <summary>
        /// Reloads cover pages from the API and keeps the previous selection if a page with the
        /// same Id still exists. Otherwise it falls back to the current product's
        /// DefaultCoverPageId, and failing that, to no cover page.
        /// </summary>
        private void UpdateAllCoverPages()
        {
            Cursor prev = Cursor;

            try
            {
                Cursor = Cursors.WaitCursor;

                // The wait cursor is shown during this network call, and the finally block
                // restores the previous cursor even if it throws.
                CoverPages = ApiHelper.GetCoverPages();

                //default coverpage logic
                var selected = _currentCoverPage == null ? null :
                    CoverPages.FirstOrDefault(x => x != null && x.Id == _currentCoverPage.Id);

                if (selected == null &&
                    AppState.AppAuth.CurrentProduct != null &&
                    AppState.AppAuth.CurrentProduct.DefaultCoverPageId != Guid.Empty)
                {
                    var defaultId = AppState.AppAuth.CurrentProduct.DefaultCoverPageId;

                    selected = CoverPages.FirstOrDefault(x => x != null && x.Id == defaultId);
                }

                // Forced so the combo is rebuilt from the new CoverPages list even when the
                // selected Id is unchanged.
                UpdateCurrentCoverPage(selected, true);

                // The tab is only offered when the product has cover pages; Contains stops it
                // being added twice.
                if (CoverPages.Count > 0)
                {
                    if (!tabControl1.TabPages.Contains(tabCoverPage))
                        tabControl1.TabPages.Add(tabCoverPage);
                }
                else
                {
                    tabControl1.TabPages.Remove(tabCoverPage);
                }
            }
            finally
            {
                Cursor = prev;
            }
        }

        /// <summary>
        /// Takes the first page whose document came from a cover page out of FaxPages and refreshes
        /// the preview. When there is none, nothing changes.
        /// </summary>
        private void RemoveCoverFromFaxList()
        {
            var cover = FaxPages.FirstOrDefault(i => i.ParentDoc.DocumentSource == DocumentSource.CoverPage);

            if (cover != null)
            {
                FaxPages.Remove(cover);

                ctrlPreview.Files = FaxPages.Select(i => i.PagePath).ToList();
            }
        }

        private void UpdateFaxListWithCurrentCoverPage()
        {
            // Any earlier cover page is removed first, so switching cover pages replaces the page
            // rather than adding a second one.
            RemoveCoverFromFaxList();

            if (_currentCoverPage == null)
                return;

            Cursor prev = Cursor;

            try
            {
                Cursor = Cursors.WaitCursor;

                Doc doc = new Doc();

                doc.DocName = _currentCoverPage.Name;
                doc.SourceDocPath = _currentCoverPage.Name;
                doc.DocumentSource = DocumentSource.CoverPage;
                doc.DocumentStatus = DocumentStatus.Processing;

                // The cover page is rendered as TIFF, and only the first page of the resulting
                // document goes into the list.
                doc = ApiHelper.LoadCoverPage(doc, _currentCoverPage, FileFormat.Tiff);

                // The status wording follows the returned DocumentStatus. The page is inserted at
                // the front whatever that status is, unless a call throws.
                Set_StatusBar("Status: " + doc.DocName + " processed " + (doc.DocumentStatus == DocumentStatus.Failed ? "UnSuccessfully." : "Successfully."));
                FaxPages.Insert(0, doc.ToDocPageList()[0]);
            }
            catch (Exception ex)
            {
                Set_StatusBar("Status: Error processing document.");
                AppState.Debug_WriteLine("***Error in frmFax AddCoverToFaxList(): " + ex.Message);
            }
            finally
            {
                Cursor = prev;
            }

            // Runs after the try block, so the preview reflects the removal even when loading the
            // new cover page failed.
            ctrlPreview.Files = FaxPages.Select(i => i.PagePath).ToList();
        }

        /// <summary>
        /// Rebuilds the combo with a leading "&lt;None&gt;" item that holds null, followed by one
        /// item per cover page. The item holding selectedCoverPage, compared by reference, becomes
        /// the selection.
        /// </summary>
        private void RefreshCoverPageComboItems(FaxCoverPage selectedCoverPage = null)
        {
            cboCoverPage.Items.Clear();
            cboCoverPage.DisplayMember = "DisplayText";

            var noneItem = new ListItem<FaxCoverPage>(null, "<None>");
            
            cboCoverPage.Items.Add(noneItem);

            foreach (var cp in CoverPages)
            {
                var item = new ListItem<FaxCoverPage>(cp, cp.Name);

                cboCoverPage.Items.Add(item);

                if (selectedCoverPage == cp)
                {
                    cboCoverPage.SelectedItem = item;
                }
            }

            if (selectedCoverPage == null)
            {
                cboCoverPage.SelectedItem = noneItem;
            }
        }

        /// <summary>
        /// The merge runs against page.Clone() rather than the CoverPages entry, with field values
        /// built for one recipient.
        /// </summary>
        private FileDetail PopulateCoverPage(FaxCoverPage page, Recipient recipient)
        {
            return FaxCoverPageHelper.GetMergedCoverPage(page.Clone(), GetCoverPageData(recipient));
        }

        private CoverPageMergeData GetCoverPageData(Recipient recipient)
        {
            var merges = new CoverPageMergeData();

            // A blank Sender box falls back to the logged-in user's full name.
            if (string.IsNullOrWhiteSpace(txtSender.Text))
            {
                merges[CoverPageMerges.SenderName] = AppState.AppAuth.CurrentUser.FullName(true);
            }
            else
            {
                merges[CoverPageMerges.SenderName] = txtSender.Text;
            }

            merges[CoverPageMerges.SenderCompany] = AppState.ProfileManager.Account.AccountName;
            merges[CoverPageMerges.SenderPhone] = AppState.AppAuth.CurrentUser.Contact.Phone;
            merges[CoverPageMerges.SenderFax] = AppState.AppAuth.CurrentUser.Contact.Fax;
            merges[CoverPageMerges.Date] = DateTime.Now.DisplayDateString();
            merges[CoverPageMerges.Message] = txtMessage.Text;
            merges[CoverPageMerges.Subject] = txtJobName.Text;
            merges[CoverPageMerges.Reference] = txtReference.Text;

            // A recipient picked from contacts supplies company, fax, name and phone from the
            // contact. A typed recipient has only name and fax, so company and phone are merged as
            // empty strings.
            if (recipient.Contact != null)
            {
                merges[CoverPageMerges.RecipientCompany] = recipient.Contact.CompanyName;
                merges[CoverPageMerges.RecipientFax] = recipient.Contact.FaxNumber;
                merges[CoverPageMerges.RecipientName] = recipient.Contact.ToFullName();
                merges[CoverPageMerges.RecipientPhone] = recipient.Contact.PhoneNumber;
            }
            else
            {
                merges[CoverPageMerges.RecipientCompany] = "";
                merges[CoverPageMerges.RecipientFax] = recipient.Fax;
                merges[CoverPageMerges.RecipientName] = recipient.Name;
                merges[CoverPageMerges.RecipientPhone] = "";
            }

            return merges;
        }

        #endregion

        #region Fax List Update Methods

        /// <summary>
        /// Recipients added by hand. The caller passes the fax already formatted for display.
        /// Duplicates are not checked.
        /// </summary>
        private Recipient AddRecipientToList(string name, string fax)
        {
            //init and add to list
            Recipient recip = new Recipient(name, fax);
            Recipients.Add(recip);

            return recip;
        }

        /// <summary>
        /// Recipients added from the contact search; each selected contact becomes its own entry.
        /// </summary>
        private Recipient AddRecipientToList(Contact c)
        {
            var recip = new Recipient(c);
            Recipients.Add(recip);

            return recip;
        }

        /// <summary>
        /// Refreshes the recipient list view from any thread. From a worker thread, such as the
        /// cover page send, the call is marshalled to the UI thread with Invoke.
        /// </summary>
        private void Update_Olv()
        {
            GenericArg arg = new GenericArg(Update_Olv_Priv, null);

            if (this.InvokeRequired)
            {
                this.Invoke(arg.actionMethod, new object[] { arg });
                return;
            }

            Update_Olv_Priv(arg);
        }

        /// <summary>
        /// Replaces the list view's contents with Recipients. It enables Send only when there is at
        /// least one recipient and the user is authenticated, then runs the callback if the
        /// argument carries one.
        /// </summary>
        private void Update_Olv_Priv(GenericArg arg)
        {
            olv.ClearObjects();
            olv.SetObjects(Recipients);

            if (Recipients.Count == 0 || !AppState.AppAuth.IsAuthenticated)
                cmdSendFax.Enabled = false;
            else
                cmdSendFax.Enabled = true;

            if (arg.callbackMethod != null)
                arg.callbackMethod(arg);
        }

        #endregion

        #region General Fax and Recip Update Methods

        private void UpdateSendFaxLabel()
        {
            // FaxPages.Count includes an inserted cover page, so the count changes when a cover
            // page is selected or cleared.
            lblSendFaxInfo.Text = "Total Pages: " + FaxPages.Count + "  Recipients: " + Recipients.Count;
            tabRecipients.Text = "Recipients (" + Recipients.Count.ToString() + ")";
        }

        /// <summary>
        /// Hiding the viewer locks the form to the width of the fixed panels. With the designer
        /// sizes that is 300 + 1 + 190 + 7 = 498 pixels, with height limited to 600–3000. Showing
        /// it restores a 900-pixel form with no maximum size.
        /// </summary>
        private void UpdateImageViewDisplay()
        {
            if (!ImageViewVisible)
            {
                //shrink form
                pnlImageView.Visible = false;
                pnlSplit2.Visible = false;

                int newWidth = (pnlSend.Width + pnlSplit2.Width + pnlPreview.Width) + 7;

                MinimumSize = new Size(newWidth, 600);
                MaximumSize = new Size(newWidth, 3000);

                Size = new Size(newWidth, this.Size.Height);
            }
            else
            {
                //expand form
                MaximumSize = new Size(0, 0);
                MinimumSize = new Size(900, 600);

                Size = new Size(900, this.Size.Height);

                pnlImageView.Visible = true;
                pnlSplit2.Visible = true;

                // Fits the current page into the newly shown viewer.
                ctrlImageViewer.ZoomToFit();
            }
        }

        #endregion

        #region Send Fax

        /// <summary>
        /// The cover page is read from the combo, not from _currentCoverPage. The "&lt;None&gt;"
        /// item yields null, which chooses the single-request path. The chosen method runs through
        /// Run_ThreadedTask with the cover page as its argument.
        /// </summary>
        private void cmdSendFax_Click(object sender, EventArgs e)
        {
            //build the result
            FaxCoverPage cp = GetComboSelectedItem<FaxCoverPage>(cboCoverPage);

            Action<GenericArg> action = cp == null ?
                (Action<GenericArg>) SendFax_Async_NoCover :
                (Action<GenericArg>) SendFax_Async_Cover;

            GenericArg arg = new GenericArg(action, cp);

            Run_ThreadedTask(arg);
        }

        /// <summary>
        /// Builds one recipient's file list: a newly merged cover page first, then the shared
        /// document files. It sends them to that single number.
        /// </summary>
        private ApiResult<string> SendFaxIndividualCover(
            FaxCoverPage page, Recipient recipient,
            List<FileDetail> files, string confirmationEmail = null,
            Dictionary<string, string> extraParams = null)
        {
            var filesWithCover = new List<FileDetail>();

            filesWithCover.Add(PopulateCoverPage(page, recipient));

            filesWithCover.AddRange(files);

            return SendFax(
                new List<string> { recipient.Fax },
                new List<string> { recipient.Name },
                filesWithCover,
                confirmationEmail,
                extraParams
            );
        }

        /// <summary>
        /// Any exception from the API call becomes a failed ApiResult carrying the exception
        /// message. A failure for one recipient is reported alongside the others instead of
        /// stopping the whole parallel send.
        /// </summary>
        private ApiResult<string> SendFax(
            List<string> numbers, List<string> names,
            List<FileDetail> files, string confirmationEmail = null,
            Dictionary<string, string> extraParams = null)
        {
            try
            {
                return ApiHelper.SendFax(
                    files, numbers, names,
                    txtJobName.Text, txtHeader.Text, txtReference.Text,
                    confirmationEmail, extraParams
                );
            }
            catch (Exception ex)
            {
                return new ApiResult<string>(false, ex.Message, "");
            }
        }

        /// <summary>
        /// Runs off the UI thread, so cursor, status and message box updates go through the base
        /// form's Set_ helpers.
        /// </summary>
        private void SendFax_Async_Cover(GenericArg arg)
        {
            FaxCoverPage cp = (FaxCoverPage)arg.argument;

            bool successful = false;

            try
            {
                Set_Cursor(Cursors.WaitCursor);
                Set_StatusBar("Status: Sending " +
                    AppState.AppDocs.Pages.Count +
                    " pages to " + Recipients.Count + " recipients.");

                string confirmationEmail = "";
                // An empty or malformed receipt address makes MailAddress throw. The send then
                // goes ahead with an empty confirmation email.
                try
                {
                    MailAddress ma = new MailAddress(txtReceiptTo.Text);
                    confirmationEmail = ma.Address;
                }
                catch
                {

                }

                // Cover pages are excluded here because SendFaxIndividualCover prepends a freshly
                // merged cover for each recipient.
                var files = FaxPages.
                    Where(i => i.ParentDoc.DocumentSource != DocumentSource.CoverPage
                    ).Select(i => i.ToFileDetail()).ToList();

                // One API call per recipient, run in parallel. Each result is paired with its
                // recipient so failures can be reported by number and name.
                var total = Recipients.AsParallel().Select(x =>
                    new Tuple<Recipient, ApiResult<string>>
                        (x, SendFaxIndividualCover(cp, x, files, confirmationEmail))
                ).ToList();

                var failed = total.Where(tuple => !tuple.Item2.Success);

                if (failed.Any())
                {
                    //some or all failed
                    Set_StatusBar("Status: Send Fax Failed");

                    int numFailed = failed.Count();
                    // For example, 5 recipients with 5 failures give the short "Failed to send
                    // fax." message. With 2 failures of 5, the message lists the two numbers, and
                    // the list shrinks to those two so the user can retry them.
                    if (numFailed == Recipients.Count)
                    {
                        //all failed
                        Show_MessageBox(new MessageBoxDesc("Failed to send fax. ",
                            "Fax Failed", MessageBoxButtons.OK,
                            MessageBoxIcon.Error));
                    }
                    else
                    {
                        // numFailed of 1 gives "recipient: ", any other count gives "recipients:
                        // ". Each failed entry then adds a line with its fax and, if present, its
                        // name.
                        string message = $"Failed to send fax to {numFailed} recipient";
                        message += (numFailed == 1 ? "" : "s") + ": ";

                        foreach (var tuple in failed)
                        {
                            bool hasName = !string.IsNullOrWhiteSpace(tuple.Item1.Name);
                            message += "\n - " + tuple.Item1.Fax + (hasName ? $"  {tuple.Item1.Name}" : "");
                        }

                        Show_MessageBox(new MessageBoxDesc(message,
                            "Fax Failed", MessageBoxButtons.OK,
                            MessageBoxIcon.Error));

                        //keep only the numbers that failed in the list
                        Recipients = Recipients.Where(x => failed.Any(fail => fail.Item1 == x)).ToList();
                        Update_Olv();
                    }
                }
                else
                {
                    //success
                    successful = true;
                }
            }
            catch (Exception ex)
            {
                Set_StatusBar("Status: Send Fax Failed");
                Show_MessageBox(new MessageBoxDesc("Failed to send fax. " + ex.GetBaseException().Message,
                    "Fax Failed", MessageBoxButtons.OK,
                    MessageBoxIcon.Error));
            }
            finally
            {
                Set_Cursor(Cursors.Default);
            }

            //close the form
            if (successful)
            {
                Show_MessageBox(new MessageBoxDesc("Fax Sent Successfully",
                    "Fax Sent", MessageBoxButtons.OK,
                    MessageBoxIcon.Information));
                Set_StatusBar("Status: Fax Sent");
                Form_Close(DialogResult.OK);
            }
        }

        /// <summary>
        /// Sends the pages in one API call to every recipient's number and name. It reads pages
        /// from AppState.AppDocs.Pages rather than FaxPages.
        /// </summary>
        private void SendFax_Async_NoCover(GenericArg arg)
        {
            ApiResult<string> result = null;
            try
            {
                Set_Cursor(Cursors.WaitCursor);
                Set_StatusBar("Status: Sending " +
                    AppState.AppDocs.Pages.Count +
                    " pages to " + Recipients.Count + " recipients.");

                string confirmationEmail = "";
                try
                {
                    MailAddress ma = new MailAddress(txtReceiptTo.Text);
                    confirmationEmail = ma.Address;
                }
                catch
                {

                }

                //send to ws
                result = ApiHelper.SendFax(AppState.AppDocs.Pages.ToFilePaths(), Recipients.ToFaxNumberList(),
                    Recipients.ToNameList(), txtJobName.Text, txtHeader.Text, txtReference.Text,
                    confirmationEmail);
            }
            catch (Exception ex)
            {
                result = new ApiResult<string>(false, ex.Message, "");
            }
            finally
            {
                Set_Cursor(Cursors.Default);
            }

            // A send that threw is reported as a failed one, and the form stays open.
            if (result != null)
            {
                //close the form
                if (result.Success)
                {
                    Show_MessageBox(new MessageBoxDesc("Fax Sent Successfully",
                        "Fax Sent", MessageBoxButtons.OK,
                        MessageBoxIcon.Information));
                    Set_StatusBar("Status: Fax Sent");
                    Form_Close(DialogResult.OK);
                }
                else
                {
                    //error
                    Show_MessageBox(new MessageBoxDesc("Fax Sent Failed: " + result.ErrorString,
                        "Fax Failed", MessageBoxButtons.OK,
                        MessageBoxIcon.Error));
                    Set_StatusBar("Status: Fax Failed");
                }
            }
        }

        #endregion

        #region Recipient List Buttons

        private void cmdAddRecipient_Click(object sender, EventArgs e)
        {
            // The typed number must pass the strict NPA-NXX check. The failure message from the
            // check is shown in the status bar instead.
            FCResult<bool> checkResult = StringHelper.CheckNpaNxxNumberStrict(txtFax.Text);

            //add to list
            if (checkResult.Result)
            {
                //good number
                Recipient recip = AddRecipientToList(txtName.Text, StringHelper.GetDisplayPhoneNumber(txtFax.Text, true, false, ""));
                Update_Olv();

                txtFax.Text = "";
                txtName.Text = "";
                Set_StatusBar("Status: Recipient Added.");

                AppState.Debug_WriteLine("Recipient added: " + recip.ToString());
            }
            else
            {
                Set_StatusBar(checkResult.Exception.Message);

                AppState.Debug_WriteLine("Recipient not added: " + checkResult.Exception.Message);
            }

            // Runs on both outcomes, so the label and the tab count always match Recipients.
            UpdateSendFaxLabel();
        }

        private void cmdContacts_Click(object sender, EventArgs e)
        {
            //show contacts
            frmContactSearch dlg = null;

            try
            {
                // The wait cursor covers the dialog's construction, and the normal cursor is
                // restored before the modal dialog opens.
                AppState.FormInstance_Set_Cursor(FormName.Fax, Cursors.WaitCursor);

                dlg = new frmContactSearch(ViewMode.Simple,
                    AppState.AppAuth.CurrentProduct.Id);

                AppState.FormInstance_Set_Cursor(FormName.Fax, Cursors.Default);

                // Only an OK result adds contacts. Each selected contact is appended without
                // checking for duplicates.
                DialogResult result = dlg.ShowDialog(this);

                if (result == DialogResult.OK)
                {
                    //add selected contacts to list
                    var selectedContacts = dlg.SelectedContacts;

                    selectedContacts.ForEach(i =>
                    {
                        AddRecipientToList(i);
                    });

                    Update_Olv();
                }

                UpdateSendFaxLabel();
            }
            catch (Exception ex)
            {
                // The cursor is reset here too, because an exception in the constructor skips the
                // earlier reset.
                AppState.FormInstance_Set_Cursor(FormName.Fax, Cursors.Default);
                AppState.Debug_WriteLine("Exception in cmdContacts_Click(): " + ex.Message);
            }
            finally
            {
                // The dialog is disposed on every path, including after an exception.
                if (dlg != null)
                    dlg.Dispose();
            }
        }

        #endregion

        #region Recipient List Context Menu Events

        /// <summary>
        /// The menu is rebuilt with a single "Delete" item on each right-click, and only when a row
        /// is selected.
        /// </summary>
        private void olv_CellRightClick(object sender, CellRightClickEventArgs e)
        {
            if (olv.SelectedObject != null)
            {
                ctx.Items.Clear();

                ctx.Items.Add("Delete");

                ctx.Show((Control)sender, e.Location);
            }
        }

        private void ctx_ItemClicked(object sender, ToolStripItemClickedEventArgs evtArgs)
        {
            //get recipient
            Recipient recip = null;
            if (olv.SelectedObject is Recipient)
            {
                recip = (Recipient)olv.SelectedObject;
            }

            if (recip == null)
                return;

            //get menu selection
            string action = evtArgs.ClickedItem.Text.ToLower();

            //perform action
            switch (action)
            {
                case "delete":
                    #region Remove
                    Recipients.Remove(recip);

                    Update_Olv();
                    UpdateSendFaxLabel();

                    //show details
                    Set_StatusBar("Status: Recipient Deleted.");

                    AppState.Debug_WriteLine("Recipient deleted: " + recip.ToString());

                    break;
                    #endregion                
            }
        }

        #endregion

        #region Cover Page Control Events (Combo and CheckBox)

        /// <summary>
        /// Reads the combo through GetComboSelectedItem, so "&lt;None&gt;" arrives here as null.
        /// UpdateCurrentCoverPage then ignores a selection with the same Id.
        /// </summary>
        private void cboCoverPage_SelectedValueChanged(object sender, EventArgs e)
        {
            var newCoverPage = GetComboSelectedItem<FaxCoverPage>(cboCoverPage);

            UpdateCurrentCoverPage(newCoverPage);
        }

        #endregion

        #region General Form Events

        /// <summary>
        /// After the settings dialog closes, the status bar and the whole view are refreshed, so a
        /// changed login reloads products and cover pages.
        /// </summary>
        private void cmdChangeLogin_Click(object sender, EventArgs e)
        {
            frmSettings dlg = new frmSettings();
            dlg.ShowDialog(this);
            dlg.Dispose();
            Update_StatusBar();
            InitView();
        }

        private void cboProduct_SelectedValueChanged(object sender, EventArgs e)
        {
            var newProduct = GetComboSelectedItem<Product>(cboProduct);

            UpdateCurrentProduct(newProduct);
        }

        /// <summary>
        /// Products are compared by reference, so a different instance with the same Id still
        /// counts as a change. A non-null product becomes AppAuth.ProdId before its cover pages are
        /// fetched.
        /// </summary>
        private void UpdateCurrentProduct(Product newProduct, bool force = false)
        {
            try
            {
                if (newProduct == _currentProduct && !force)
                {
                    return;
                }

                _currentProduct = newProduct;

                if (_currentProduct != null)
                {
                    AppState.AppAuth.ProdId = _currentProduct.Id;
                }

                UpdateAllCoverPages();
            }
            catch (Exception ex)
            {
                Set_StatusBar("Status: Cover pages could not be loaded. " + ex.Message);
            }
        }

        private void ctrlImageViewer_HideButtonClicked(object sender, EventArgs e)
        {
            ImageViewVisible = false;
            UpdateImageViewDisplay();
        }

        private void ctrlPreview_SelectedFileDoubleClicked(object sender, EventArgs e)
        {
            ImageViewVisible = true;
            UpdateImageViewDisplay();
        }

        /// <summary>
        /// The viewer follows the preview selection. The page name is found by a case-insensitive
        /// path match, and if no page matches the catch leaves the name empty.
        /// </summary>
        private void ctrlPreview_SelectedFileChanged(object sender, EventArgs e)
        {
            ctrlImageViewer.ImagePath = ctrlPreview.SelectedFile;

            string pgName = "";
            try
            {
                pgName = FaxPages.FirstOrDefault(i => i.PagePath.ToLower() == ctrlPreview.SelectedFile.ToLower()).PageDisplayName;
            }
            catch { }

            Set_StatusBar("Selected: " + pgName);
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            //cancel clicked, close the form with a cancel result
            Form_Close(DialogResult.Cancel);
        }

        /// <summary>
        /// When logged in, the link opens the home URL with a NavCredential for the cover designer
        /// appended as "nc". When logged out, it opens the bare home URL.
        /// </summary>
        private void lnkManageCoverpages_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //open the online app
            if (AppState.AppAuth.IsAuthenticated)
            {
                NavCredential nc = new NavCredential(
                    AppState.AppAuth.User,
                    AppState.AppAuth.Pass,
                    MainControl.CoverDesigner.ToString(),
                    60,
                    null
                );

                System.Diagnostics.Process.Start(
                    AppState.PrinterInfo.HomeUrl +
                    "?nc=" + nc.Hidden);
            }
            else
            {
                System.Diagnostics.Process.Start(AppState.PrinterInfo.HomeUrl);
            }
        }

        private void lnkShowFaxes_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //open the online app
            if (AppState.AppAuth.IsAuthenticated)
            {
                // Same as the cover page link, but it targets the fax console and also passes the
                // current product's Id, or null when no product is set.
                NavCredential nc = new NavCredential(
                    AppState.AppAuth.User,
                    AppState.AppAuth.Pass,
                    MainControl.FaxConsole.ToString(),
                    60,
                    AppState.AppAuth.CurrentProduct?.Id);

                System.Diagnostics.Process.Start(
                    AppState.PrinterInfo.HomeUrl +
                    "?nc=" + nc.Hidden);
            }
            else
            {
                System.Diagnostics.Process.Start(AppState.PrinterInfo.HomeUrl);
            }
        }

        private void lnkManageContacts_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //open the online app
            if (AppState.AppAuth.IsAuthenticated)
            {
                // Targets the contact console, with no product Id.
                NavCredential nc = new NavCredential(
                    AppState.AppAuth.User,
                    AppState.AppAuth.Pass,
                    MainControl.ContactConsole.ToString(),
                    60,
                    null
                );

                System.Diagnostics.Process.Start(
                    AppState.PrinterInfo.HomeUrl +
                    "?nc=" + nc.Hidden);
            }
            else
            {
                System.Diagnostics.Process.Start(AppState.PrinterInfo.HomeUrl);
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Refreshes everything that depends on the login: user label, product combo, page and
        /// recipient label, receipt email, sender name and the Send button. It finishes with
        /// product-dependent fields.
        /// </summary>
        private void InitView()
        {
            if (!AppState.AppAuth.IsAuthenticated)
            {
                lblCurrentUser.Text = "(Not Logged In)";
            }
            else
            {
                lblCurrentUser.Text = AppState.AppAuth.CurrentUser.UserName;
            }

            LoadProductCombo();
            UpdateSendFaxLabel();

            //attempt to pull the email address from the user mail field
            MailAddress ma = null;
            string emailAddress = "";
            // Missing user info or a malformed contact email both land in the empty catch, leaving
            // the receipt box empty.
            try
            {
                ma = new MailAddress(AppState.AppAuth.CurrentUser.Contact.Email);
                emailAddress = ma.Address;
            }
            catch
            {

            }

            txtReceiptTo.Text = emailAddress;
            txtSender.Text = AppState.AppAuth.CurrentUser?.FullName(true);

            // Same enabling rule as Update_Olv_Priv: at least one recipient and an authenticated
            // user.
            if (Recipients.Count == 0 || !AppState.AppAuth.IsAuthenticated)
                cmdSendFax.Enabled = false;
            else
                cmdSendFax.Enabled = true;

            InitView_Product();
        }

        private void InitView_Product()
        {
            txtHeader.Text = AppState.AppAuth.CurrentProduct?.FaxHeader;

            // Calls the combo handler directly so that the product selected by LoadProductCombo is
            // applied and its cover pages loaded.
            cboProduct_SelectedValueChanged(null, null);
        }

        /// <summary>
        /// Fills the product combo with "&lt;None&gt;" first, then the products sorted by name, and
        /// selects the one that is AppAuth.CurrentProduct by reference. When logged out, or when
        /// products still can't be loaded, the combo is left empty and disabled.
        /// </summary>
        private void LoadProductCombo()
        {
            cboProduct.Items.Clear();

            if (!AppState.AppAuth.IsAuthenticated)
            {
                cboProduct.Enabled = false;
                return;
            }

            // Products are loaded on demand. The second null check catches a load that produced
            // nothing.
            if (AppState.AppAuth.AllProducts == null)
            {
                AppState.AppAuth.LoadAndSelectProduct();
            }

            if (AppState.AppAuth.AllProducts == null)
            {
                cboProduct.Enabled = false;
            }
            else
            {
                cboProduct.Enabled = true;

                cboProduct.DisplayMember = "DisplayText";

                cboProduct.Items.Add(new ListItem<Product>(null, "<None>"));
                cboProduct.SelectedItem = cboProduct.Items[0];

                var products = AppState.AppAuth.AllProducts.OrderBy(x => x.Name).ToList();

                foreach (Product p in products)
                {
                    var item = new ListItem<Product>(p, p.Name);

                    // The product whose Id matches the saved settings is labelled "(Default)" in
                    // the list.
                    if (p.Id == AppState.AppSettings.ProdId)
                    {
                        item.DisplayText += " (Default)";
                    }

                    cboProduct.Items.Add(item);

                    if (item.Item == AppState.AppAuth.CurrentProduct)
                    {
                        cboProduct.SelectedItem = item;
                    }
                }
            }
        }

        /// <summary>
        /// Styles the recipient list and creates its two columns on first use, then fills it. Later
        /// calls skip column creation because Columns is no longer empty.
        /// </summary>
        private void Create_Olv_Columns()
        {
            olv.ClearObjects();

            olv.TintSortColumn = true;
            olv.UseCustomSelectionColors = true;
            olv.HighlightBackgroundColor = AppState.AccentPrimary;
            olv.HighlightForegroundColor = Color.White;

            //init columns
            if (olv.Columns.Count == 0)
            {
                olv.Columns.Clear();

                OLVColumn col = new OLVColumn("Fax", "Fax");
                col.Width = olv.Width / 2;
                olv.Columns.Add(col);

                // The fax column formats each Recipient's Fax for display. The name column reads
                // the "Name" aspect directly.
                col.AspectGetter = delegate(object obj)
                {
                    return StringHelper.GetDisplayPhoneNumber(((Recipient)obj).Fax, true, false, "");
                };

                //names col
                OLVColumn col2 = new OLVColumn("Name", "Name");
                col2.Width = (olv.Width / 2) - 10;
                olv.Columns.Add(col2);
            }

            Update_Olv();
        }

        /// <summary>
        /// set the internal method responsible for updating form status bar when calls to Update_StatusBar() method come in from other forms
        /// </summary>
        protected override void Set_StatusBar_Priv(GenericArg status)
        {
            sbStatus.Text = status.AsString("Status: OK");
        }

        /// <summary>
        /// responsible for updating the status bar with data from other forms (such as user and product info)
        /// </summary>
        public void Update_StatusBar()
        {
            if (AppState.AppAuth.ApiFailed)
            {
                //api call failed, un auth'd or something...
                Set_StatusBar("Status: API call failed.");
            }
            else if (!AppState.AppAuth.IsAuthenticated)
            {
                //user is not authenticated
                Set_StatusBar("Status: User Authentication failed. Check your settings.");
            }
            else if (AppState.AppAuth.CurrentUser == null)
            {
                //could not find user info
                Set_StatusBar("Status: Could not find user info. Check your settings.");
            }
            else if (AppState.AppAuth.CurrentProduct == null)
            {
                //no product selected
                Set_StatusBar("Status: No product found for user. Check your settings.");
            }
            else
            {
                //good query
                Set_StatusBar("Status: OK.  User and Product selected.");
            }
        }

        #region api call methods

        /// <summary>
        /// Pings the API. The result sets AppAuth.ApiFailed, which Update_StatusBar checks first,
        /// and the outcome is reported on the main form rather than this one.
        /// </summary>
        private void Ping(GenericArg arg)
        {
            var result = ApiHelper.Ping(arg.AsString("Ping"));
            if (!result.Success)
            {
                //auth test failed
                AppState.AppAuth.ApiFailed = true;
                AppState.FormInstance_Show_MessageBox(FormName.Main, new MessageBoxDesc("There was a problem communicating with the Fax API.  Please check your network connection, and the API endpoint advanced settings.",
                    "API Error", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly));
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: API call failed.");
            }
            else
            {
                //auth test passed
                AppState.AppAuth.ApiFailed = false;
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: API responded normally.");
            }
        }

        #endregion

        #endregion

        #region Developer Addition

        /// <summary>
        /// reads the item held by the selected list item of a combo, from any thread.
        /// </summary>
        /// <param name="combo">combo to read</param>
        private T GetComboSelectedItem<T>(ComboBox combo)
        {
            try
            {
                Func<object> func = () => combo.SelectedItem;

                object obj;

                if (combo.InvokeRequired)
                {
                    obj = combo.Invoke(func);
                }
                else
                {
                    obj = func();
                }

                // A selection of another item type, such as a product item read as FaxCoverPage,
                // gives default(T) just like an empty selection.
                if (obj == null || !(obj is ListItem<T>))
                {
                    return default(T);
                }

                return ((ListItem<T>) obj).Item;
            }
            catch
            {
                return default(T);
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Container that owns the context menu and tooltip, which are created with it in
        /// InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label lblCurrentUser;
        private Label label1;
        private PictureBox pictureBox1;
        private Panel pnlLoginArea;
        private Button cmdChangeLogin;
        private Label label3;
        private ComboBox cboProduct;
        private Panel pnlSend;
        private Panel pnlPreview;
        private Panel pnlImageView;
        private StatusStrip sb;
        private ToolStripStatusLabel sbStatus;
        private Panel pnlSendFaxButtonArea;
        private Button cmdSendFax;
        private Button cmdCancel;
        private ctrlPreviewPanel ctrlPreview;
        private ctrlImageViewer ctrlImageViewer;
        private Panel pnlSplit1;
        private Panel pnlSplit2;
        private Label lblSendFaxInfo;
        private ContextMenuStrip ctx;
        private Panel pnlSplit3;
        private Panel pnlRecipientsArea;
        private TextBox txtReceiptTo;
        private Label label9;
        private TextBox txtReference;
        private Label label8;
        private TextBox txtJobName;
        private Label label7;
        private TextBox txtHeader;
        private Label label6;
        private TabControl tabControl1;
        private TabPage tabRecipients;
        private Button cmdContacts;
        private Label label5;
        private Button cmdAddRecipient;
        private TextBox txtName;
        private TextBox txtFax;
        private Label label4;
        private Label label2;
        private ObjectListView olv;
        private TabPage tabOptions;
        private TabPage tabCoverPage;
        private ToolTip tt;
        private TextBox txtMessage;
        private Label label11;
        private TextBox txtSender;
        private Label label12;
        private Label label10;
        private ComboBox cboCoverPage;
        private LinkLabel lnkManageContacts;
        private LinkLabel lnkManageCoverpages;
        private LinkLabel lnkShowFaxes;

        protected override void Dispose(bool disposing)
        {
            // Disposing the container releases ctx and tt before the base form disposes its
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls. The designer widths of pnlSend (300), pnlSplit2 (1)
        /// and pnlPreview (190) are what UpdateImageViewDisplay adds up when it shrinks the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFax));
            this.lblCurrentUser = new Label();
            this.label1 = new Label();
            this.pictureBox1 = new PictureBox();
            this.pnlLoginArea = new Panel();
            this.pnlSplit3 = new Panel();
            this.label3 = new Label();
            this.cboProduct = new ComboBox();
            this.cmdChangeLogin = new Button();
            this.pnlSend = new Panel();
            this.pnlRecipientsArea = new Panel();
            this.tabControl1 = new TabControl();
            this.tabRecipients = new TabPage();
            this.lnkShowFaxes = new LinkLabel();
            this.lnkManageContacts = new LinkLabel();
            this.cmdContacts = new Button();
            this.label5 = new Label();
            this.cmdAddRecipient = new Button();
            this.txtName = new TextBox();
            this.txtFax = new TextBox();
            this.label4 = new Label();
            this.label2 = new Label();
            this.olv = new ObjectListView();
            this.tabOptions = new TabPage();
            this.txtHeader = new TextBox();
            this.txtReceiptTo = new TextBox();
            this.label6 = new Label();
            this.label9 = new Label();
            this.label7 = new Label();
            this.txtReference = new TextBox();
            this.txtJobName = new TextBox();
            this.label8 = new Label();
            this.tabCoverPage = new TabPage();
            this.lnkManageCoverpages = new LinkLabel();
            this.txtMessage = new TextBox();
            this.label11 = new Label();
            this.txtSender = new TextBox();
            this.label12 = new Label();
            this.label10 = new Label();
            this.cboCoverPage = new ComboBox();
            this.pnlSendFaxButtonArea = new Panel();
            this.lblSendFaxInfo = new Label();
            this.cmdSendFax = new Button();
            this.cmdCancel = new Button();
            this.pnlPreview = new Panel();
            this.ctrlPreview = new ctrlPreviewPanel();
            this.pnlImageView = new Panel();
            this.ctrlImageViewer = new ctrlImageViewer();
            this.sb = new StatusStrip();
            this.sbStatus = new ToolStripStatusLabel();
            this.pnlSplit1 = new Panel();
            this.pnlSplit2 = new Panel();
            this.ctx = new ContextMenuStrip(this.components);
            this.tt = new ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlLoginArea.SuspendLayout();
            this.pnlSend.SuspendLayout();
            this.pnlRecipientsArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabRecipients.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.olv)).BeginInit();
            this.tabOptions.SuspendLayout();
            this.tabCoverPage.SuspendLayout();
            this.pnlSendFaxButtonArea.SuspendLayout();
            this.pnlPreview.SuspendLayout();
            this.pnlImageView.SuspendLayout();
            this.sb.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblCurrentUser
            // 
            this.lblCurrentUser.AutoSize = true;
            this.lblCurrentUser.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentUser.Location = new Point(52, 33);
            this.lblCurrentUser.Name = "lblCurrentUser";
            this.lblCurrentUser.Size = new Size(91, 13);
            this.lblCurrentUser.TabIndex = 5;
            this.lblCurrentUser.Text = "(Not logged in)";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(52, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(115, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Currently Logged in as:";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = SELVILOR.Printer.Properties.Resources.user;
            this.pictureBox1.Location = new Point(13, 14);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(32, 32);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // pnlLoginArea
            // 
            this.pnlLoginArea.Controls.Add(this.pnlSplit3);
            this.pnlLoginArea.Controls.Add(this.label3);
            this.pnlLoginArea.Controls.Add(this.cboProduct);
            this.pnlLoginArea.Controls.Add(this.cmdChangeLogin);
            this.pnlLoginArea.Controls.Add(this.label1);
            this.pnlLoginArea.Controls.Add(this.lblCurrentUser);
            this.pnlLoginArea.Controls.Add(this.pictureBox1);
            this.pnlLoginArea.Dock = DockStyle.Top;
            this.pnlLoginArea.Location = new Point(0, 0);
            this.pnlLoginArea.Name = "pnlLoginArea";
            this.pnlLoginArea.Size = new Size(300, 114);
            this.pnlLoginArea.TabIndex = 6;
            // 
            // pnlSplit3
            // 
            this.pnlSplit3.BackColor = SystemColors.ControlDark;
            this.pnlSplit3.Dock = DockStyle.Bottom;
            this.pnlSplit3.Location = new Point(0, 113);
            this.pnlSplit3.Name = "pnlSplit3";
            this.pnlSplit3.Size = new Size(300, 1);
            this.pnlSplit3.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 63);
            this.label3.Name = "label3";
            this.label3.Size = new Size(202, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Currently Selected Product (Fax Number):";
            // 
            // cboProduct
            // 
            this.cboProduct.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboProduct.FormattingEnabled = true;
            this.cboProduct.Location = new Point(13, 79);
            this.cboProduct.Name = "cboProduct";
            this.cboProduct.Size = new Size(273, 21);
            this.cboProduct.TabIndex = 7;
            this.cboProduct.SelectedValueChanged += new EventHandler(this.cboProduct_SelectedValueChanged);
            // 
            // cmdChangeLogin
            // 
            this.cmdChangeLogin.Location = new Point(214, 15);
            this.cmdChangeLogin.Name = "cmdChangeLogin";
            this.cmdChangeLogin.Size = new Size(72, 33);
            this.cmdChangeLogin.TabIndex = 6;
            this.cmdChangeLogin.Text = "Switch";
            this.cmdChangeLogin.UseVisualStyleBackColor = true;
            this.cmdChangeLogin.Click += new EventHandler(this.cmdChangeLogin_Click);
            // 
            // pnlSend
            // 
            this.pnlSend.Controls.Add(this.pnlRecipientsArea);
            this.pnlSend.Controls.Add(this.pnlLoginArea);
            this.pnlSend.Controls.Add(this.pnlSendFaxButtonArea);
            this.pnlSend.Dock = DockStyle.Left;
            this.pnlSend.Location = new Point(0, 0);
            this.pnlSend.MinimumSize = new Size(300, 350);
            this.pnlSend.Name = "pnlSend";
            this.pnlSend.Size = new Size(300, 551);
            this.pnlSend.TabIndex = 8;
            // 
            // pnlRecipientsArea
            // 
            this.pnlRecipientsArea.Controls.Add(this.tabControl1);
            this.pnlRecipientsArea.Dock = DockStyle.Fill;
            this.pnlRecipientsArea.Location = new Point(0, 114);
            this.pnlRecipientsArea.Name = "pnlRecipientsArea";
            this.pnlRecipientsArea.Size = new Size(300, 366);
            this.pnlRecipientsArea.TabIndex = 7;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabRecipients);
            this.tabControl1.Controls.Add(this.tabOptions);
            this.tabControl1.Controls.Add(this.tabCoverPage);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(300, 366);
            this.tabControl1.TabIndex = 24;
            // 
            // tabRecipients
            // 
            this.tabRecipients.Controls.Add(this.lnkShowFaxes);
            this.tabRecipients.Controls.Add(this.lnkManageContacts);
            this.tabRecipients.Controls.Add(this.cmdContacts);
            this.tabRecipients.Controls.Add(this.label5);
            this.tabRecipients.Controls.Add(this.cmdAddRecipient);
            this.tabRecipients.Controls.Add(this.txtName);
            this.tabRecipients.Controls.Add(this.txtFax);
            this.tabRecipients.Controls.Add(this.label4);
            this.tabRecipients.Controls.Add(this.label2);
            this.tabRecipients.Controls.Add(this.olv);
            this.tabRecipients.Location = new Point(4, 22);
            this.tabRecipients.Name = "tabRecipients";
            this.tabRecipients.Padding = new Padding(3);
            this.tabRecipients.Size = new Size(292, 340);
            this.tabRecipients.TabIndex = 0;
            this.tabRecipients.Text = "Fax Recipients";
            this.tabRecipients.UseVisualStyleBackColor = true;
            // 
            // lnkShowFaxes
            // 
            this.lnkShowFaxes.ActiveLinkColor = Color.FromArgb(180, 35, 45);
            this.lnkShowFaxes.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lnkShowFaxes.AutoSize = true;
            this.lnkShowFaxes.Location = new Point(24, 307);
            this.lnkShowFaxes.Name = "lnkShowFaxes";
            this.lnkShowFaxes.Size = new Size(115, 13);
            this.lnkShowFaxes.TabIndex = 36;
            this.lnkShowFaxes.TabStop = true;
            this.lnkShowFaxes.Text = "Show My Faxes Online";
            this.lnkShowFaxes.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkShowFaxes_LinkClicked);
            // 
            // lnkManageContacts
            // 
            this.lnkManageContacts.ActiveLinkColor = Color.FromArgb(180, 35, 45);
            this.lnkManageContacts.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lnkManageContacts.AutoSize = true;
            this.lnkManageContacts.Location = new Point(24, 282);
            this.lnkManageContacts.Name = "lnkManageContacts";
            this.lnkManageContacts.Size = new Size(124, 13);
            this.lnkManageContacts.TabIndex = 30;
            this.lnkManageContacts.TabStop = true;
            this.lnkManageContacts.Text = "Manage Contacts Online";
            this.lnkManageContacts.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkManageContacts_LinkClicked);
            // 
            // cmdContacts
            // 
            this.cmdContacts.Location = new Point(210, 15);
            this.cmdContacts.Name = "cmdContacts";
            this.cmdContacts.Size = new Size(72, 33);
            this.cmdContacts.TabIndex = 25;
            this.cmdContacts.Text = "Contacts";
            this.cmdContacts.UseVisualStyleBackColor = true;
            this.cmdContacts.Click += new EventHandler(this.cmdContacts_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(8, 104);
            this.label5.Name = "label5";
            this.label5.Size = new Size(155, 13);
            this.label5.TabIndex = 24;
            this.label5.Text = "Recipients (Right Click to alter):";
            // 
            // cmdAddRecipient
            // 
            this.cmdAddRecipient.Location = new Point(210, 64);
            this.cmdAddRecipient.Name = "cmdAddRecipient";
            this.cmdAddRecipient.Size = new Size(72, 33);
            this.cmdAddRecipient.TabIndex = 23;
            this.cmdAddRecipient.Text = "Add";
            this.cmdAddRecipient.UseVisualStyleBackColor = true;
            this.cmdAddRecipient.Click += new EventHandler(this.cmdAddRecipient_Click);
            // 
            // txtName
            // 
            this.txtName.Location = new Point(11, 67);
            this.txtName.Name = "txtName";
            this.txtName.Size = new Size(180, 20);
            this.txtName.TabIndex = 22;
            // 
            // txtFax
            // 
            this.txtFax.Location = new Point(11, 22);
            this.txtFax.Name = "txtFax";
            this.txtFax.Size = new Size(180, 20);
            this.txtFax.TabIndex = 21;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(8, 51);
            this.label4.Name = "label4";
            this.label4.Size = new Size(86, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Name (Optional):";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(8, 6);
            this.label2.Name = "label2";
            this.label2.Size = new Size(67, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "Fax Number:";
            // 
            // olv
            // 
            this.olv.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.olv.EmptyListMsg = "No Recipients";
            this.olv.FullRowSelect = true;
            this.olv.HideSelection = false;
            this.olv.HighlightBackgroundColor = Color.FromArgb(180, 35, 45);
            this.olv.HighlightForegroundColor = Color.White;
            this.olv.Location = new Point(11, 120);
            this.olv.MultiSelect = false;
            this.olv.Name = "olv";
            this.olv.Size = new Size(265, 115);
            this.olv.TabIndex = 18;
            this.olv.UseCompatibleStateImageBehavior = false;
            this.olv.View = View.Details;
            this.olv.CellRightClick += new EventHandler<CellRightClickEventArgs>(this.olv_CellRightClick);
            // 
            // tabOptions
            // 
            this.tabOptions.Controls.Add(this.txtHeader);
            this.tabOptions.Controls.Add(this.txtReceiptTo);
            this.tabOptions.Controls.Add(this.label6);
            this.tabOptions.Controls.Add(this.label9);
            this.tabOptions.Controls.Add(this.label7);
            this.tabOptions.Controls.Add(this.txtReference);
            this.tabOptions.Controls.Add(this.txtJobName);
            this.tabOptions.Controls.Add(this.label8);
            this.tabOptions.Location = new Point(4, 22);
            this.tabOptions.Name = "tabOptions";
            this.tabOptions.Padding = new Padding(3);
            this.tabOptions.Size = new Size(292, 340);
            this.tabOptions.TabIndex = 1;
            this.tabOptions.Text = "Fax Options";
            this.tabOptions.UseVisualStyleBackColor = true;
            // 
            // txtHeader
            // 
            this.txtHeader.Location = new Point(11, 29);
            this.txtHeader.Name = "txtHeader";
            this.txtHeader.Size = new Size(271, 20);
            this.txtHeader.TabIndex = 14;
            this.tt.SetToolTip(this.txtHeader, "This will appear at the some of each fax page in the header.");
            // 
            // txtReceiptTo
            // 
            this.txtReceiptTo.Location = new Point(11, 175);
            this.txtReceiptTo.Name = "txtReceiptTo";
            this.txtReceiptTo.Size = new Size(271, 20);
            this.txtReceiptTo.TabIndex = 23;
            this.tt.SetToolTip(this.txtReceiptTo, "Enter an email address to get a completion report.");
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(8, 13);
            this.label6.Name = "label6";
            this.label6.Size = new Size(113, 13);
            this.label6.TabIndex = 13;
            this.label6.Text = "Fax Header (Optional):";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(8, 159);
            this.label9.Name = "label9";
            this.label9.Size = new Size(111, 13);
            this.label9.TabIndex = 22;
            this.label9.Text = "Receipt To (Optional):";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(8, 60);
            this.label7.Name = "label7";
            this.label7.Size = new Size(94, 13);
            this.label7.TabIndex = 15;
            this.label7.Text = "Subject (Optional):";
            // 
            // txtReference
            // 
            this.txtReference.Location = new Point(11, 125);
            this.txtReference.Name = "txtReference";
            this.txtReference.Size = new Size(271, 20);
            this.txtReference.TabIndex = 21;
            this.tt.SetToolTip(this.txtReference, "This field will be reported back in the fax report.");
            // 
            // txtJobName
            // 
            this.txtJobName.Location = new Point(11, 76);
            this.txtJobName.Name = "txtJobName";
            this.txtJobName.Size = new Size(271, 20);
            this.txtJobName.TabIndex = 16;
            this.tt.SetToolTip(this.txtJobName, "This is the job name.  It will display in a\r\njob report and in the Fax Console.");
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(8, 109);
            this.label8.Name = "label8";
            this.label8.Size = new Size(108, 13);
            this.label8.TabIndex = 20;
            this.label8.Text = "Reference (Optional):";
            // 
            // tabCoverPage
            // 
            this.tabCoverPage.Controls.Add(this.lnkManageCoverpages);
            this.tabCoverPage.Controls.Add(this.txtMessage);
            this.tabCoverPage.Controls.Add(this.label11);
            this.tabCoverPage.Controls.Add(this.txtSender);
            this.tabCoverPage.Controls.Add(this.label12);
            this.tabCoverPage.Controls.Add(this.label10);
            this.tabCoverPage.Controls.Add(this.cboCoverPage);
            this.tabCoverPage.Location = new Point(4, 22);
            this.tabCoverPage.Name = "tabCoverPage";
            this.tabCoverPage.Size = new Size(292, 340);
            this.tabCoverPage.TabIndex = 2;
            this.tabCoverPage.Text = "Fax Cover Page (Off)";
            this.tabCoverPage.UseVisualStyleBackColor = true;
            // 
            // lnkManageCoverpages
            // 
            this.lnkManageCoverpages.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lnkManageCoverpages.AutoSize = true;
            this.lnkManageCoverpages.Location = new Point(24, 298);
            this.lnkManageCoverpages.Name = "lnkManageCoverpages";
            this.lnkManageCoverpages.Size = new Size(139, 13);
            this.lnkManageCoverpages.TabIndex = 29;
            this.lnkManageCoverpages.TabStop = true;
            this.lnkManageCoverpages.Text = "Manage Coverpages Online";
            this.lnkManageCoverpages.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkManageCoverpages_LinkClicked);
            // 
            // txtMessage
            // 
            this.txtMessage.Location = new Point(11, 130);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.Size = new Size(271, 124);
            this.txtMessage.TabIndex = 27;
            this.tt.SetToolTip(this.txtMessage, "Enter a message to display on the cover page.");
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(8, 114);
            this.label11.Name = "label11";
            this.label11.Size = new Size(101, 13);
            this.label11.TabIndex = 26;
            this.label11.Text = "Message (Optional):";
            // 
            // txtSender
            // 
            this.txtSender.Location = new Point(11, 80);
            this.txtSender.Name = "txtSender";
            this.txtSender.Size = new Size(271, 20);
            this.txtSender.TabIndex = 25;
            this.tt.SetToolTip(this.txtSender, "Enter the sender's name.");
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(8, 64);
            this.label12.Name = "label12";
            this.label12.Size = new Size(92, 13);
            this.label12.TabIndex = 24;
            this.label12.Text = "Sender (Optional):";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(8, 11);
            this.label10.Name = "label10";
            this.label10.Size = new Size(134, 13);
            this.label10.TabIndex = 14;
            this.label10.Text = "Fax Cover Page (Optional):";
            // 
            // cboCoverPage
            // 
            this.cboCoverPage.FormattingEnabled = true;
            this.cboCoverPage.Location = new Point(11, 27);
            this.cboCoverPage.Name = "cboCoverPage";
            this.cboCoverPage.Size = new Size(271, 21);
            this.cboCoverPage.TabIndex = 0;
            this.tt.SetToolTip(this.cboCoverPage, "To use a cover page, select one below.");
            this.cboCoverPage.SelectedValueChanged += new EventHandler(this.cboCoverPage_SelectedValueChanged);
            // 
            // pnlSendFaxButtonArea
            // 
            this.pnlSendFaxButtonArea.Controls.Add(this.lblSendFaxInfo);
            this.pnlSendFaxButtonArea.Controls.Add(this.cmdSendFax);
            this.pnlSendFaxButtonArea.Controls.Add(this.cmdCancel);
            this.pnlSendFaxButtonArea.Dock = DockStyle.Bottom;
            this.pnlSendFaxButtonArea.Location = new Point(0, 480);
            this.pnlSendFaxButtonArea.Name = "pnlSendFaxButtonArea";
            this.pnlSendFaxButtonArea.Size = new Size(300, 71);
            this.pnlSendFaxButtonArea.TabIndex = 8;
            // 
            // lblSendFaxInfo
            // 
            this.lblSendFaxInfo.AutoSize = true;
            this.lblSendFaxInfo.Location = new Point(12, 8);
            this.lblSendFaxInfo.Name = "lblSendFaxInfo";
            this.lblSendFaxInfo.Size = new Size(144, 13);
            this.lblSendFaxInfo.TabIndex = 2;
            this.lblSendFaxInfo.Text = "Total Pages: 1  Recipients: 4";
            // 
            // cmdSendFax
            // 
            this.cmdSendFax.BackColor = SystemColors.ButtonFace;
            this.cmdSendFax.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.cmdSendFax.ForeColor = SystemColors.ControlText;
            this.cmdSendFax.Location = new Point(10, 27);
            this.cmdSendFax.Name = "cmdSendFax";
            this.cmdSendFax.Size = new Size(75, 38);
            this.cmdSendFax.TabIndex = 1;
            this.cmdSendFax.Text = "Send Fax";
            this.cmdSendFax.UseVisualStyleBackColor = false;
            this.cmdSendFax.Click += new EventHandler(this.cmdSendFax_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new Point(214, 27);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 38);
            this.cmdCancel.TabIndex = 0;
            this.cmdCancel.Text = "Cancel Fax";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
            // 
            // pnlPreview
            // 
            this.pnlPreview.Controls.Add(this.ctrlPreview);
            this.pnlPreview.Dock = DockStyle.Right;
            this.pnlPreview.Location = new Point(702, 0);
            this.pnlPreview.MaximumSize = new Size(190, 0);
            this.pnlPreview.MinimumSize = new Size(190, 350);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new Size(190, 551);
            this.pnlPreview.TabIndex = 9;
            // 
            // ctrlPreview
            // 
            this.ctrlPreview.Dock = DockStyle.Fill;
            this.ctrlPreview.Files = ((List<string>)(resources.GetObject("ctrlPreview.Files")));
            this.ctrlPreview.Location = new Point(0, 0);
            this.ctrlPreview.MinimumSize = new Size(190, 180);
            this.ctrlPreview.Name = "ctrlPreview";
            this.ctrlPreview.Size = new Size(190, 551);
            this.ctrlPreview.TabIndex = 0;
            this.ctrlPreview.SelectedFileChanged += new EventHandler(this.ctrlPreview_SelectedFileChanged);
            this.ctrlPreview.SelectedFileDoubleClicked += new EventHandler(this.ctrlPreview_SelectedFileDoubleClicked);
            // 
            // pnlImageView
            // 
            this.pnlImageView.Controls.Add(this.ctrlImageViewer);
            this.pnlImageView.Dock = DockStyle.Fill;
            this.pnlImageView.Location = new Point(301, 0);
            this.pnlImageView.MinimumSize = new Size(350, 350);
            this.pnlImageView.Name = "pnlImageView";
            this.pnlImageView.Size = new Size(400, 551);
            this.pnlImageView.TabIndex = 10;
            // 
            // ctrlImageViewer
            // 
            this.ctrlImageViewer.BackgroundColor = SystemColors.Control;
            this.ctrlImageViewer.Dock = DockStyle.Fill;
            this.ctrlImageViewer.ForeColor = SystemColors.ControlText;
            this.ctrlImageViewer.Image = null;
            this.ctrlImageViewer.Location = new Point(0, 0);
            this.ctrlImageViewer.MinimumSize = new Size(350, 350);
            this.ctrlImageViewer.Name = "ctrlImageViewer";
            this.ctrlImageViewer.OpenButton = false;
            this.ctrlImageViewer.Rotation = 0;
            this.ctrlImageViewer.RotationButtons = false;
            this.ctrlImageViewer.Scrollbars = true;
            this.ctrlImageViewer.Size = new Size(400, 551);
            this.ctrlImageViewer.TabIndex = 0;
            this.ctrlImageViewer.Zoom = 100D;
            this.ctrlImageViewer.HideButtonClicked += new EventHandler(this.ctrlImageViewer_HideButtonClicked);
            // 
            // sb
            // 
            this.sb.Items.AddRange(new ToolStripItem[] {
            this.sbStatus});
            this.sb.Location = new Point(0, 551);
            this.sb.Name = "sb";
            this.sb.Size = new Size(892, 22);
            this.sb.TabIndex = 11;
            this.sb.Text = "statusStrip1";
            // 
            // sbStatus
            // 
            this.sbStatus.Name = "sbStatus";
            this.sbStatus.Size = new Size(64, 17);
            this.sbStatus.Text = "Status : OK";
            // 
            // pnlSplit1
            // 
            this.pnlSplit1.BackColor = SystemColors.ControlDark;
            this.pnlSplit1.Dock = DockStyle.Left;
            this.pnlSplit1.Enabled = false;
            this.pnlSplit1.Location = new Point(300, 0);
            this.pnlSplit1.Name = "pnlSplit1";
            this.pnlSplit1.Size = new Size(1, 551);
            this.pnlSplit1.TabIndex = 12;
            // 
            // pnlSplit2
            // 
            this.pnlSplit2.BackColor = SystemColors.ControlDark;
            this.pnlSplit2.Dock = DockStyle.Right;
            this.pnlSplit2.Enabled = false;
            this.pnlSplit2.Location = new Point(701, 0);
            this.pnlSplit2.Name = "pnlSplit2";
            this.pnlSplit2.Size = new Size(1, 551);
            this.pnlSplit2.TabIndex = 13;
            // 
            // ctx
            // 
            this.ctx.Name = "ctx";
            this.ctx.Size = new Size(61, 4);
            this.ctx.ItemClicked += new ToolStripItemClickedEventHandler(this.ctx_ItemClicked);
            // 
            // frmFax
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(892, 573);
            this.Controls.Add(this.pnlImageView);
            this.Controls.Add(this.pnlSplit2);
            this.Controls.Add(this.pnlSplit1);
            this.Controls.Add(this.pnlSend);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.sb);
            this.MinimumSize = new Size(900, 600);
            this.Name = MODNAME;
            this.Text = "Send Fax";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlLoginArea.ResumeLayout(false);
            this.pnlLoginArea.PerformLayout();
            this.pnlSend.ResumeLayout(false);
            this.pnlRecipientsArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabRecipients.ResumeLayout(false);
            this.tabRecipients.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.olv)).EndInit();
            this.tabOptions.ResumeLayout(false);
            this.tabOptions.PerformLayout();
            this.tabCoverPage.ResumeLayout(false);
            this.tabCoverPage.PerformLayout();
            this.pnlSendFaxButtonArea.ResumeLayout(false);
            this.pnlSendFaxButtonArea.PerformLayout();
            this.pnlPreview.ResumeLayout(false);
            this.pnlImageView.ResumeLayout(false);
            this.sb.ResumeLayout(false);
            this.sb.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
