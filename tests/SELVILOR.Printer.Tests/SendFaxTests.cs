/*
 * Drives the Send Fax window through the Ui helpers and checks the jobs it leaves as folders with
 * a manifest.json under Harness.Api.OutboxDir, then checks the contact paging, page-range display
 * and page-list rules directly. The UI tests start with Harness.Reset, build images in fresh temp
 * folders, and load them the way frmMain's Add Document does. Private controls are reached by
 * field name through Harness.Field, and private methods and handlers are reached through
 * Harness.Call. Clicks that open another window or a modal message box go through Ui.Post, and the
 * test then waits with Ui.WaitOpen, Ui.TakeMessageBox or AnswerMessageBox. Other clicks go through
 * Ui.Run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Newtonsoft.Json.Linq;
using WF.SDK.Common;
using WF.SDK.Common.Imaging;
using WF.SDK.Models;
using Xunit;

namespace SELVILOR.Printer.Tests
{
    /// <summary>
    /// The Send Fax window (frmFax) and what it opens: recipients, options, cover pages, sending to
    /// the stand-in's outbox, the contact search, the product switch and the page preview; then the
    /// paging and page-list rules these rest on.
    /// </summary>
    public class SendFaxTests
    {
        /// <summary>
        /// The id AppAuth.ProdId holds once "Main Office Fax" is selected; NewContext also searches
        /// contacts under it.
        /// </summary>
        static readonly Guid MainOffice = new Guid("22222222-0000-0000-0000-000000000001");
        /// <summary>
        /// The id AppAuth.ProdId holds once "Fax to Email" is selected.
        /// </summary>
        static readonly Guid FaxToEmail = new Guid("22222222-0000-0000-0000-000000000003");

        #region Jobs

        [Fact]
        public void SendFax_NoCover_FromStartFax_SendsRecipientsAndOptionsAndClearsDocuments()
        {
            // The no-cover case sends every recipient in one job, so exactly one manifest is
            // expected in the outbox.
            Harness.Reset();
            var doc = LoadDoc(MakePng(NewDir(), "letter.png"));
            var main = Harness.ShowMain();
            var startFax = Harness.Field<Button>(main, "cmdStartFax");
            // PerformClick does nothing on a disabled button, so the test polls until the main
            // window has enabled Start Fax.
            Assert.True(Harness.WaitFor(() => Ui.Get(() => startFax.Enabled)), "Start Fax stays disabled");
            // Posted rather than run because the click opens frmFax, which the test thread then
            // waits for.
            Ui.Post(() => startFax.PerformClick());
            var fax = Ui.WaitOpen<frmFax>();

            Ui.Run(() => AddTyped(fax, "", "555-0100"));
            // A seven-digit number fails the strict NPA-NXX check, and Add shows that check's own
            // exception message in the status bar instead of adding a row.
            Assert.Equal(StringHelper.CheckNpaNxxNumberStrict("555-0100").Exception.Message, Ui.Get(() => Status(fax)));
            Assert.Empty(fax.Recipients);

            Ui.Run(() =>
            {
                AddTyped(fax, "Ann Archer", "212-555-0111");
                // Punctuation, spaces and a leading 1 are stripped, so "1 (646) 555 0122" goes out
                // as "6465550122".
                AddTyped(fax, "Bob Brown", "1 (646) 555 0122");
                Harness.Field<TextBox>(fax, "txtJobName").Text = "Quarterly report";
                Harness.Field<TextBox>(fax, "txtHeader").Text = "ACME HQ";
                Harness.Field<TextBox>(fax, "txtReference").Text = "REF-42";
                // A display name with the address in angle brackets is reduced to the bare address
                // in FeedbackEmail.
                Harness.Field<TextBox>(fax, "txtReceiptTo").Text = "Pat <pat@example.com>";
                // With "<None>" no cover page is merged, so the job's Files hold only the
                // document's converted pages.
                SelectItem(Harness.Field<ComboBox>(fax, "cboCoverPage"), "<None>");
                Harness.Field<Button>(fax, "cmdSendFax").PerformClick();
            });

            // TakeMessageBox returns the caption and the text joined by "|".
            Assert.Equal("Fax Sent|Fax Sent Successfully", Ui.TakeMessageBox());
            Assert.True(Harness.WaitFor(() => Ui.Open<frmFax>() == null), "the Send Fax window stays open");
            // A successful send closes the window and then empties AppDocs.Documents; both are
            // polled because they happen after the message box.
            Assert.True(Harness.WaitFor(() => AppState.AppDocs.Documents.Count == 0), "the document list is not cleared");

            var job = Jobs().Single();
            Assert.Equal(new[] { "2125550111", "6465550122" }, job["Numbers"].ToObject<string[]>());
            Assert.Equal(new[] { "Ann Archer", "Bob Brown" }, job["RecipientNames"].ToObject<string[]>());
            Assert.Equal("Quarterly report", (string)job["JobName"]);
            Assert.Equal("ACME HQ", (string)job["Header"]);
            // The Reference box is sent as the job's BillingCode.
            Assert.Equal("REF-42", (string)job["BillingCode"]);
            Assert.Equal("pat@example.com", (string)job["FeedbackEmail"]);
            Assert.Equal("Main Office Fax", (string)job["ProductName"]);
            var sent = job["Files"].ToObject<string[]>();
            Assert.Equal(doc.Files.Select(Path.GetFileName), sent);
            // The job folder holds a byte-for-byte copy of the converted page, under the same file
            // name.
            Assert.Equal(File.ReadAllBytes(doc.Files[0]), File.ReadAllBytes(Path.Combine(JobFolder(job), sent[0])));
        }

        [Fact]
        public void SendFax_NoCover_NumberTheApiRefuses_ShowsFaxFailedAndStaysOpen()
        {
            Harness.Reset();
            LoadDoc(MakePng(NewDir(), "letter.png"));
            var fax = OpenFax();

            // A contact's number is not checked when it is added, so the service is the one that refuses it.
            Ui.Run(() =>
            {
                AddTyped(fax, "Ann Archer", "212-555-0111");
                // AddContact goes through AddRecipientToList, so the seven-digit number gets into
                // the list without the check that the Add button applies.
                AddContact(fax, new Contact { FirstName = "Old", LastName = "Number", FaxNumber = "555-0100" });
                SelectItem(Harness.Field<ComboBox>(fax, "cboCoverPage"), "<None>");
                Harness.Field<Button>(fax, "cmdSendFax").PerformClick();
            });

            string shown = Ui.TakeMessageBox();
            Assert.StartsWith("Fax Failed|Fax Sent Failed: ", shown);
            // The failure text carries the refused number, so the whole send is rejected rather
            // than just that recipient.
            Assert.Contains("'555-0100' is not valid", shown);
            Assert.True(Harness.WaitFor(() => Ui.Get(() => Status(fax)) == "Status: Fax Failed"), Ui.Get(() => Status(fax)));
            Assert.True(Ui.Get(() => fax.Visible));
            // After a rejected send both recipients stay in the list and the window stays open.
            Assert.Equal(2, fax.Recipients.Count);
            // No job folder is written when the service refuses the request.
            Assert.Empty(Directory.GetDirectories(Harness.Api.OutboxDir));

            // Not signed in, the window still opens, with nothing to send as.
            Harness.Reset(null);
            var signedOut = OpenFax();
            // With no credentials, the user label reads "(Not Logged In)" and Send Fax stays
            // disabled.
            Assert.Equal("(Not Logged In)", Ui.Get(() => Harness.Field<Label>(signedOut, "lblCurrentUser").Text));
            Assert.False(Ui.Get(() => Harness.Field<Button>(signedOut, "cmdSendFax").Enabled));
        }

        [Fact]
        public void SendFax_WithDefaultCover_MergesCoverPerRecipientAndKeepsOnlyFailedRecipients()
        {
            Harness.Reset();
            // A two-page TIFF with the default "Standard" cover gives three fax pages: the cover
            // first, then pages 1 and 2.
            var doc = LoadDoc(MakeTiff(NewDir(), "scan.tif", 2));
            var fax = OpenFax();

            var cover = Harness.Field<ComboBox>(fax, "cboCoverPage");
            Assert.Equal("Standard", Ui.Get(() => SelectedText(cover)));
            Assert.Equal(3, fax.FaxPages.Count);
            Assert.Equal(DocumentSource.CoverPage, fax.FaxPages[0].ParentDoc.DocumentSource);
            Assert.Equal("Standard", fax.FaxPages[0].ParentDoc.DocName);
            // The preview lists the same paths in the same order, lower-cased.
            Assert.Equal(fax.FaxPages.Select(p => p.PagePath.ToLower()), Ui.Get(() => Preview(fax).Files));

            Recipient bad = null;
            Ui.Run(() =>
            {
                AddTyped(fax, "Ann Archer", "212-555-0111");
                AddTyped(fax, "Bob Brown", "646-555-0122");
                bad = AddContact(fax, new Contact { FirstName = "Old", LastName = "Number", FaxNumber = "555-0100" });
                Harness.Field<TextBox>(fax, "txtJobName").Text = "Lease";
                // With a cover each recipient gets a separate job carrying their own merged cover,
                // so one bad number fails only its own job.
                Harness.Field<Button>(fax, "cmdSendFax").PerformClick();
            });

            // The message counts the failed recipients and lists each one as the number, two
            // spaces, then the name.
            Assert.Equal("Fax Failed|Failed to send fax to 1 recipient: \n - 555-0100  Old Number", Ui.TakeMessageBox());
            // Recipients whose jobs were accepted are removed, so only the contact with the bad
            // number is left, as the same object.
            Assert.True(Harness.WaitFor(() => Ui.Get(() => fax.Recipients.Count) == 1), "the sent recipients stay in the list");
            Assert.Same(bad, fax.Recipients[0]);
            Assert.Equal(1, Ui.Get(() => Harness.Field<ObjectListView>(fax, "olv").GetItemCount()));
            Assert.True(Ui.Get(() => fax.Visible));

            var jobs = Jobs();
            Assert.Equal(2, jobs.Count);
            // Each accepted recipient has one job with one number; its Files start with the merged
            // "Standard.txt" and continue with the document pages.
            foreach (var (name, number, shownFax) in new[] { ("Ann Archer", "2125550111", "(212) 555-0111"), ("Bob Brown", "6465550122", "(646) 555-0122") })
            {
                var job = jobs.Single(j => j["Numbers"].ToObject<string[]>().SequenceEqual(new[] { number }));
                Assert.Equal(new[] { name }, job["RecipientNames"].ToObject<string[]>());
                Assert.Equal(new[] { "Standard.txt" }.Concat(doc.Files.Select(Path.GetFileName)), job["Files"].ToObject<string[]>());
                string merged = File.ReadAllText(Path.Combine(JobFolder(job), "Standard.txt"));
                Assert.Contains("To:        " + name + "\r\n", merged);
                // The merged cover shows the fax number formatted: "2125550111" becomes "(212)
                // 555-0111".
                Assert.Contains("Fax:       " + shownFax + "\r\n", merged);
                Assert.Contains("Subject:   Lease\r\n", merged);
            }

            // A cover that can't be merged (the account can't be read) is reported as a failure.
            AppState.ProfileManager.FlushCache();
            AppState.AppAuth.Pass = "wrong";
            Ui.Run(() => Harness.Field<Button>(fax, "cmdSendFax").PerformClick());
            // The larger timeout allows for the failing account read before the message box
            // appears.
            Assert.StartsWith("Fax Failed|Failed to send fax. ", Ui.TakeMessageBox(10000));
            // This failure sets "Send Fax Failed", which differs from the "Fax Failed" status set
            // when the service rejects the numbers.
            Assert.True(Harness.WaitFor(() => Ui.Get(() => Status(fax)) == "Status: Send Fax Failed"), Ui.Get(() => Status(fax)));
        }

        [Fact]
        public void Contacts_PageTwoCheckTwo_OkAddsThemAsRecipients()
        {
            Harness.Reset();
            var fax = OpenFax();
            Ui.Post(() => Harness.Field<Button>(fax, "cmdContacts").PerformClick());
            var dlg = Ui.WaitOpen<frmContactSearch>();
            var search = Harness.Field<ctrlContactSearch>(dlg, "ctrlContactSearch");
            var range = Harness.Field<Label>(search, "lblPageDisplaying");
            var olv = Harness.Field<ObjectListView>(search, "olv");
            // The harness holds 60 contacts and the page length is 50, so page one shows 1 to 50
            // out of 2 pages.
            Assert.True(Harness.WaitFor(() => Ui.Get(() => range.Text) == "Showing 1 - 50 of 60 Contacts"), Ui.Get(() => range.Text));
            Assert.Equal("of 2", Ui.Get(() => Harness.Field<Label>(search, "lblTotalPages").Text));
            var firstPage = Ui.Get(() => Rows(olv).Select(c => c.FaxNumber).ToList());

            // Next, the check marks and the row read-out happen in one UI call, so the rows read
            // are the ones that were checked.
            var secondPage = Ui.Get(() =>
            {
                Harness.Field<Button>(search, "cmdPageNavNext").PerformClick();
                var items = olv.Items.Cast<ListViewItem>().ToList();
                items[0].Checked = true;
                items[3].Checked = true;
                return Rows(olv).ToList();
            });
            Assert.Equal("Showing 51 - 60 of 60 Contacts", Ui.Get(() => range.Text));
            Assert.Equal("2", Ui.Get(() => Harness.Field<TextBox>(search, "txtPageNavPage").Text));
            Assert.Equal(10, secondPage.Count);
            // The two pages' numbers together give 60 distinct values, so the pages neither
            // overlap nor skip anyone.
            Assert.Equal(60, firstPage.Union(secondPage.Select(c => c.FaxNumber)).Distinct().Count());

            // Posted because the confirmation box is modal and is answered from the test thread.
            Ui.Post(() => Harness.Field<Button>(search, "cmdSetRecipients").PerformClick());
            Assert.Equal("Confirm Recipients|Ok to Add (2) Contact(s) to the recipient list?", AnswerMessageBox("YesClick"));
            Assert.True(Harness.WaitFor(() => Ui.Open<frmContactSearch>() == null), "the contact window stays open");

            Assert.True(Harness.WaitFor(() => Ui.Get(() => fax.Recipients.Count) == 2), "the contacts are not added");
            // Checked contacts are added in list order, each named by first and last name joined
            // with a space.
            Assert.Equal(new[] { secondPage[0], secondPage[3] }.Select(c => c.FaxNumber), fax.Recipients.Select(r => r.Fax));
            Assert.Equal(new[] { secondPage[0], secondPage[3] }.Select(c => c.FirstName + " " + c.LastName), fax.Recipients.Select(r => r.Name));
            Assert.Equal(2, Ui.Get(() => Harness.Field<ObjectListView>(fax, "olv").GetItemCount()));
            // Send Fax becomes enabled once there is at least one recipient.
            Assert.True(Ui.Get(() => Harness.Field<Button>(fax, "cmdSendFax").Enabled));

            // A search that the service fails says so in the status bar.
            Ui.Post(() => Harness.Field<Button>(fax, "cmdContacts").PerformClick());
            var again = Ui.WaitOpen<frmContactSearch>();
            // The password is spoiled before the search starts, so InitiateSearch(true) reaches
            // the service and fails.
            AppState.AppAuth.Pass = "wrong";
            Ui.Run(() => Harness.Field<ctrlContactSearch>(again, "ctrlContactSearch").InitiateSearch(true));
            var status = Harness.Field<ToolStripStatusLabel>(again, "sbStatus");
            Assert.True(Harness.WaitFor(() => Ui.Get(() => status.Text).StartsWith("Search failed: "), 5000), Ui.Get(() => status.Text));
        }

        [Fact]
        public void ProductSwitch_ReloadsCoverPages_KeepsAnOfferedCoverAndDropsOneNoLongerOffered()
        {
            Harness.Reset();
            var doc = LoadDoc(MakePng(NewDir(), "letter.png"));
            var fax = OpenFax();
            var product = Harness.Field<ComboBox>(fax, "cboProduct");
            var cover = Harness.Field<ComboBox>(fax, "cboCoverPage");
            Assert.Equal("Standard", Ui.Get(() => SelectedText(cover)));

            // "Billing Fax" has no default cover, but it offers "Standard" too, so the choice stays.
            Ui.Run(() => SelectItem(product, "Billing Fax"));
            // Selecting a product in the window changes AppAuth.ProdId at once.
            Assert.Equal(new Guid("22222222-0000-0000-0000-000000000002"), AppState.AppAuth.ProdId);
            Assert.Equal("Standard", Ui.Get(() => SelectedText(cover)));
            // Only one cover page stays in FaxPages after the reload, so the old cover is replaced
            // rather than added to.
            Assert.Single(fax.FaxPages, p => p.ParentDoc.DocumentSource == DocumentSource.CoverPage);

            // "Fax to Email" does not offer "Confidential" and has no default: the cover goes.
            Ui.Run(() => SelectItem(cover, "Confidential"));
            Assert.Equal("Confidential", fax.FaxPages[0].ParentDoc.DocName);
            Ui.Run(() => SelectItem(product, "Fax to Email"));
            Assert.Equal(FaxToEmail, AppState.AppAuth.ProdId);
            // CoverPages is reloaded for the new product, which offers only "Standard".
            Assert.Equal(new[] { "Standard" }, fax.CoverPages.Select(c => c.Name));
            Assert.Equal("<None>", Ui.Get(() => SelectedText(cover)));
            // With the cover dropped, FaxPages and the preview are just the document's pages.
            Assert.Equal(doc.Files.Select(f => f.ToLower()), fax.FaxPages.Select(p => p.PagePath.ToLower()));
            Assert.Equal(doc.Files.Select(f => f.ToLower()), Ui.Get(() => Preview(fax).Files));
            // The tab title shows "(Off)" when no cover is chosen.
            Assert.Equal("Cover Page (Off)", Ui.Get(() => Harness.Field<TabPage>(fax, "tabCoverPage").Text));

            // Back on "Main Office Fax" its default cover is chosen and previewed first again.
            Ui.Run(() => SelectItem(product, "Main Office Fax"));
            Assert.Equal(MainOffice, AppState.AppAuth.ProdId);
            Assert.Equal("Standard", Ui.Get(() => SelectedText(cover)));
            Assert.Equal("Standard", fax.FaxPages[0].ParentDoc.DocName);
            // Two pages: the restored cover plus the single page of letter.png.
            Assert.Equal(2, fax.FaxPages.Count);
        }

        [Fact]
        public void Preview_SelectNamesPageInStatus_DoubleClickOpensViewer_HideFoldsIt()
        {
            Harness.Reset();
            var doc = LoadDoc(MakeTiff(NewDir(), "scan.tif", 2));
            var fax = OpenFax();
            var viewer = Harness.Field<ctrlImageViewer>(fax, "ctrlImageViewer");
            var pnlImageView = Harness.Field<Panel>(fax, "pnlImageView");
            Assert.False(Ui.Get(() => pnlImageView.Visible));

            // The tile for page 2 is found through the panel's private map of tile to lower-cased
            // path.
            var tile = Ui.Get(() => Harness.Field<Dictionary<ctrlPreview, string>>(Preview(fax), "_files")
                .Single(kv => kv.Value == doc.Files[1].ToLower()).Key);
            // The tile's handler is invoked directly, as a real click on any part of the tile
            // would do.
            Ui.Run(() => Harness.Call(tile, "anything_Click", tile, EventArgs.Empty));
            Assert.Equal("Selected: scan.tif (Page 2)", Ui.Get(() => Status(fax)));
            Assert.Equal(doc.Files[1].ToLower(), Ui.Get(() => Preview(fax).SelectedFile));
            Assert.Equal(doc.Files[1].ToLower(), Ui.Get(() => viewer.ImagePath));

            Ui.Run(() => Harness.Call(tile, "anything_DoubleClick", tile, EventArgs.Empty));
            Assert.True(Ui.Get(() => pnlImageView.Visible));
            // Double-clicking shows the image panel and widens the window to 900.
            Assert.Equal(900, Ui.Get(() => fax.Width));

            Ui.Run(() => Harness.Field<Button>(viewer, "cmdHide").PerformClick());
            Assert.False(Ui.Get(() => pnlImageView.Visible));
            Assert.True(Ui.Get(() => fax.Width) < 900);

            // A panel that nobody listens to selects and double-clicks quietly; new files release
            // the old thumbnails, and with none nothing is selected.
            var panel = Ui.Get(() => new ctrlPreviewPanel { Files = doc.Files });
            var first = Ui.Get(() => Harness.Field<Dictionary<ctrlPreview, string>>(panel, "_files").Keys.First());
            Ui.Run(() => Harness.Call(first, "anything_DoubleClick", first, EventArgs.Empty));
            Assert.Equal(doc.Files[0].ToLower(), Ui.Get(() => panel.SelectedFile));
            var thumbnail = Ui.Get(() => Harness.Field<PictureBox>(first, "pbPreview").Image);
            // Giving the panel new files disposes the old thumbnails and clears the selection when
            // the list is empty.
            Ui.Run(() => panel.Files = new List<string>());
            Assert.Null(Ui.Get(() => panel.SelectedFile));
            // A disposed GDI+ Image throws ArgumentException on property access, which shows the
            // thumbnail was released.
            Assert.Throws<ArgumentException>(() => thumbnail.Width);
        }

        #endregion

        #region Rules

        [Fact]
        public void ContactSearchContext_CachesPagesByNumber_AndTakesTotalItemsFromTheFirstFetchOnly()
        {
            Harness.Reset();
            // With 25 per page, fetching page 2 alone loads that page and sets TotalItems to 60
            // without touching page 1.
            var ctx = NewContext(25);
            var page2 = ctx.GetPage(2);
            Assert.Equal(25, page2.Count);
            Assert.Equal(60, ctx.TotalItems);
            Assert.True(ctx.HasPage(2));
            Assert.False(ctx.HasPage(1));

            // The service's list changes: the cached page stays, and the total stays the first one.
            lock (Harness.Field<object>(Harness.Api, "_sync"))
                Harness.Api.Data.Contacts.RemoveAll(c => c.Type == ContactVisibility.Private);
            // Page 2 comes from the cache as the same list object, so the change goes unseen.
            Assert.Same(page2, ctx.GetPage(2));
            ctx.LoadPage(1);
            Assert.True(ctx.HasPage(1));
            // The newly loaded page 1 is still full at 25 rows, and TotalItems keeps the 60 from
            // the first fetch.
            Assert.Equal(25, ctx.Pages[1].Count);
            Assert.Equal(60, ctx.TotalItems);
        }

        [Fact]
        public void ContactSearchContext_IndexerMapsZeroBasedIndexOntoPages()
        {
            Harness.Reset();
            var ctx = NewContext(25);
            // A page length of 100 returns all 60 contacts on one page, giving the reference
            // order.
            var all = NewContext(100).GetPage(1);
            Assert.Equal(60, all.Count);

            // Index i falls on page i / 25 + 1: indices 0 and 24 are on page 1, 25 and 26 on page
            // 2, and 59 on page 3.
            foreach (int i in new[] { 0, 24, 25, 26, 59 })
                Assert.Equal(all[i].Id, ctx[i].Id);
            // Only the pages the indexer touched are loaded.
            Assert.Equal(new[] { 1, 2, 3 }, ctx.Pages.Keys.OrderBy(k => k));
            // Indexes at or past the total return null instead of throwing.
            Assert.Null(ctx[60]);
            Assert.Null(ctx[100]);
        }

        [Theory]
        [InlineData(50, 2)]
        [InlineData(7, 9)]
        [InlineData(20, 3)]
        [InlineData(60, 1)]
        public void ContactSearchContext_TotalPagesCountsOnlyPagesThatHoldContacts(int pageLen, int pages)
        {
            // Total pages is 60 divided by the page length, rounded up: 7 gives 9, 20 gives 3 and
            // 60 gives 1.
            Harness.Reset();
            var ctx = NewContext(pageLen);
            ctx.GetPage(1);
            Assert.Equal(pages, ctx.TotalPages);
            // The last counted page is never empty.
            Assert.NotEmpty(ctx.GetPage(ctx.TotalPages));
        }

        [Theory]
        [InlineData(1, 50, 2, 60, "Showing 1 - 50 of 60 Contacts")]
        [InlineData(2, 50, 2, 60, "Showing 51 - 60 of 60 Contacts")]
        [InlineData(3, 20, 3, 60, "Showing 41 - 60 of 60 Contacts")]
        [InlineData(1, 50, 1, 0, "Showing 0 - 0 of 0 Contacts")]
        public void NavPageHelper_ShowsTheRangeOfTheCurrentPage(int page, int pageLength, int totalPages, int totalItems, string expected)
        {
            // The expected ranges fit start = (page − 1) × length + 1 with the end capped at the
            // total; for example, page 2 of 50 gives 51 to min(100, 60) = 60. An empty list shows
            // 0 - 0.
            var shown = Ui.Get(() =>
            {
                var nav = new NavPageHelper
                {
                    CurrentPage = page, PageLength = pageLength, TotalPages = totalPages, TotalItems = totalItems,
                    ItemNamePlural = "Contacts",
                    ShowingRangeControl = new Label(), TotalPagesControl = new Label(), CurrentPageControl = new TextBox(),
                };
                nav.UpdateDisplay();
                return new[] { nav.ShowingRangeControl.Text, nav.TotalPagesControl.Text, nav.CurrentPageControl.Text };
            });
            // Besides the range, the total-pages label reads "of N" and the page box holds the
            // current page.
            Assert.Equal(new[] { expected, "of " + totalPages, page.ToString() }, shown);
        }

        [Fact]
        public void ToDocPageList_NumbersPagesPerDocument_AddsPageSuffixOnlyToMultiPageDocuments()
        {
            var letter = new Doc { DocName = "letter.png", PageCount = 1, Files = { "/x/letter-pg0.tif" } };
            var scan = new Doc { DocName = "scan.tif", PageCount = 2, Files = { "/x/scan-pg0.tif", "/x/scan-pg1.tif" } };

            // Each document is flattened into one entry per file, in document order.
            var pages = new List<Doc> { letter, scan }.ToDocPageList();

            Assert.Equal(new[] { "letter.png", "scan.tif (Page 1)", "scan.tif (Page 2)" }, pages.Select(p => p.PageDisplayName));
            // ParentDocPage restarts at 1 for each document.
            Assert.Equal(new[] { 1, 1, 2 }, pages.Select(p => p.ParentDocPage));
            Assert.Equal(new[] { letter, scan, scan }, pages.Select(p => p.ParentDoc));
            Assert.Equal(letter.Files.Concat(scan.Files), pages.Select(p => p.PagePath));
        }

        [Fact]
        public void ToFilePaths_AndToFileDetail_PassOverMissingFiles()
        {
            string dir = NewDir();
            string kept = MakePng(dir, "kept.png"), gone = MakePng(dir, "gone.png");
            File.Delete(gone);
            // Three entries: one existing file, one deleted file and one empty path.
            var doc = new Doc { DocName = "mixed", PageCount = 3, Files = { kept, gone, "" } };
            var pages = doc.ToDocPageList();

            // ToFilePaths keeps only paths whose file still exists.
            Assert.Equal(new[] { kept }, pages.ToFilePaths());

            var detail = pages[0].ToFileDetail();
            Assert.Equal("kept.png", detail.Filename);
            Assert.Equal(File.ReadAllBytes(kept), detail.FileContents);
            // ToFileDetail reads the whole file and sets ContentLength to its byte count.
            Assert.Equal(detail.FileContents.Length, detail.ContentLength);
            // A missing file, an empty path and a null page each give null instead of an
            // exception.
            Assert.Null(pages[1].ToFileDetail());
            Assert.Null(pages[2].ToFileDetail());
            Assert.Null(((DocPage)null).ToFileDetail());
        }

        #endregion

        #region Helpers

        static string NewDir()
        {
            // Each call makes a new folder named with 8 hex characters of a new Guid, so tests do
            // not share files.
            string dir = Path.Combine(Path.GetTempPath(), "sendfax-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static Bitmap Picture(string text)
        {
            // 850 by 1100 pixels at 100 dpi is an 8.5 by 11 inch page.
            var bmp = new Bitmap(850, 1100);
            bmp.SetResolution(100, 100);
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, 40))
            {
                g.Clear(Color.White);
                // The text and the black bar give each page distinct, non-blank content.
                g.DrawString(text, font, Brushes.Black, 80, 80);
                g.FillRectangle(Brushes.Black, 80, 300, 600, 40);
            }
            return bmp;
        }

        static string MakePng(string dir, string name)
        {
            string path = Path.Combine(dir, name);
            using (var bmp = Picture(name))
                bmp.Save(path, ImageFormat.Png);
            return path;
        }

        static string MakeTiff(string dir, string name, int pages)
        {
            string path = Path.Combine(dir, name);
            // Each page is drawn with its own number, then all are saved as one fine-quality fax
            // TIFF.
            var images = Enumerable.Range(1, pages).Select(i => new PageImage { Image = Picture("Page " + i) }).ToList();
            ImageUtility.SaveAsFaxTiff(images, path, WF.SDK.Common.Imaging.FaxQuality.Fine, WF.SDK.Common.Imaging.PaperSize.Auto);
            // The bitmaps are disposed only after SaveAsFaxTiff has written them.
            images.ForEach(i => i.Image.Dispose());
            return path;
        }

        /// <summary>Converts the file as frmMain's Add Document does and puts it in the document list.</summary>
        static Doc LoadDoc(string path)
        {
            var doc = new Doc { DocName = Path.GetFileName(path), SourceDocPath = path, DocumentSource = DocumentSource.LocalFileSystem, DocumentStatus = DocumentStatus.Processing };
            doc = ApiHelper.LoadLocalFile(doc, FileFormat.Tiff);
            // The conversion must finish in Ready; anything else fails the test here, before the
            // window is opened.
            Assert.Equal(DocumentStatus.Ready, doc.DocumentStatus);
            AppState.AppDocs.Documents.Add(doc);
            return doc;
        }

        static frmFax OpenFax()
        {
            // The window is created and shown on the UI thread and returned to the test thread.
            return Ui.Get(() => { var f = new frmFax(); f.Show(); return f; });
        }

        static ctrlPreviewPanel Preview(frmFax fax) => Harness.Field<ctrlPreviewPanel>(fax, "ctrlPreview");

        static string Status(frmFax fax) => Harness.Field<ToolStripStatusLabel>(fax, "sbStatus").Text;

        /// <summary>Types a recipient and presses Add (UI thread).</summary>
        static void AddTyped(frmFax fax, string name, string number)
        {
            Harness.Field<TextBox>(fax, "txtName").Text = name;
            Harness.Field<TextBox>(fax, "txtFax").Text = number;
            Harness.Field<Button>(fax, "cmdAddRecipient").PerformClick();
        }

        /// <summary>Adds a contact as the contact dialog's OK does (UI thread).</summary>
        static Recipient AddContact(frmFax fax, Contact contact)
        {
            // AddRecipientToList is called directly, then the list and the send label are
            // refreshed, just as the dialog's OK path does.
            var recipient = (Recipient)Harness.Call(fax, "AddRecipientToList", contact);
            Harness.Call(fax, "Update_Olv");
            Harness.Call(fax, "UpdateSendFaxLabel");
            return recipient;
        }

        static void SelectItem(ComboBox combo, string text)
        {
            // Picks the first item whose display text starts with the given text; it throws if
            // none matches.
            combo.SelectedItem = combo.Items.Cast<object>().First(i => DisplayText(i).StartsWith(text));
        }

        static string SelectedText(ComboBox combo) => DisplayText(combo.SelectedItem);

        /// <summary>
        /// DisplayText is read by reflection so that any item type works; a null item gives null.
        /// </summary>
        static string DisplayText(object item) => (string)item?.GetType().GetProperty("DisplayText").GetValue(item);

        /// <summary>
        /// Each list row carries its Contact in the item's Tag.
        /// </summary>
        static IEnumerable<Contact> Rows(ObjectListView olv) => olv.Items.Cast<ListViewItem>().Select(i => (Contact)i.Tag);

        static ContactSearchContext NewContext(int pageLen)
        {
            // The context searches under Main Office Fax across all three visibility kinds.
            return new ContactSearchContext
            {
                PageLen = pageLen,
                productId = MainOffice,
                filter = new List<ContactVisibility> { ContactVisibility.Global, ContactVisibility.Public, ContactVisibility.Private },
            };
        }

        static List<JObject> Jobs()
        {
            // Every subfolder of the outbox is one job, described by its manifest.json.
            return Directory.GetDirectories(Harness.Api.OutboxDir)
                .Select(d => JObject.Parse(File.ReadAllText(Path.Combine(d, "manifest.json")))).ToList();
        }

        static string JobFolder(JObject job) => Harness.Api.JobFolder((string)job["JobId"]);

        /// <summary>Waits for a message box, presses the button whose handler is named, and returns "caption|text".</summary>
        static string AnswerMessageBox(string buttonHandler)
        {
            Form box = null;
            // Polls the open forms for the message box form by its type name.
            Harness.WaitFor(() => (box = Ui.Get(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"))) != null);
            Assert.NotNull(box);
            return Ui.Get(() =>
            {
                // The text is read from the box's private field and captured before the button
                // handler closes the box.
                string shown = box.Text + "|" + Harness.Field<string>(box, "msgbox_text");
                Harness.Call(box, buttonHandler, box, EventArgs.Empty);
                return shown;
            });
        }

        #endregion
    }
}
