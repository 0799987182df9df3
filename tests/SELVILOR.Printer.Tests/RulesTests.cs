/*
 * Tests the rules below the managers. These are the LoginInfo, Contact and Product extension
 * methods that decide roles and edit and view rights and merge product data. Doc reads a print
 * driver's INI file or converted pages and splits them into single-page files at fax width.
 * PipeServer and PipeClient queue file paths sent over a named pipe. The permission tests build
 * logins and contacts in memory from short text specs, the lookup test goes through AppState after
 * Harness.Reset, the Doc tests write files to fresh temp folders, and the pipe tests release the
 * servers they create.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using WF.SDK.Common.Imaging;
using WF.SDK.Models;
using Xunit;

namespace SELVILOR.Printer.Tests
{
    /// <summary>
    /// The rules the program rests on: permission rules (ExtensionMethods), the driver's INI and page
    /// files (Doc), and the pipe server's message queue.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Ids of the seed data: Account is the account ACL's entity, Demo and Clerk the two
        /// logins, P1 to P3 the products Main Office Fax, Billing Fax and Fax to Email.
        /// </summary>
        static readonly Guid Account = new Guid("aaaaaaaa-0000-0000-0000-000000000001");
        static readonly Guid Demo = new Guid("11111111-0000-0000-0000-000000000001");
        static readonly Guid Clerk = new Guid("11111111-0000-0000-0000-000000000002");
        static readonly Guid P1 = new Guid("22222222-0000-0000-0000-000000000001");
        static readonly Guid P2 = new Guid("22222222-0000-0000-0000-000000000002");
        static readonly Guid P3 = new Guid("22222222-0000-0000-0000-000000000003");

        /// <summary>A login (the clerk's id) with ACLs like "Account:Admin P1:User".</summary>
        static LoginInfo Login(string acls)
        {
            var login = new LoginInfo { Id = Clerk, UserName = "clerk" };
            // Each space-separated item is Entity:Level; Account gives an account ACL, P1 and P2
            // their products, and any other entity name falls through to P3. An empty string
            // yields a login with no ACLs, an unknown level makes Enum.Parse throw, and an item
            // without a colon throws on parts[1].
            foreach (var spec in acls.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = spec.Split(':');
                login.AclList.Add(new LoginACL
                {
                    LoginId = Clerk,
                    ACLType = parts[0] == "Account" ? ACLType.Account : ACLType.Product,
                    EntityId = parts[0] == "Account" ? Account : parts[0] == "P1" ? P1 : parts[0] == "P2" ? P2 : P3,
                    UserRoleLevel = (UserRoleLevel)Enum.Parse(typeof(UserRoleLevel), parts[1])
                });
            }
            return login;
        }

        /// <summary>"Global", "Public:P1", "Public:P2", "Private:own" or "Private:other".</summary>
        static Contact ContactOf(string spec)
        {
            var parts = spec.Split(':');
            var type = (ContactVisibility)Enum.Parse(typeof(ContactVisibility), parts[0]);
            // Global contacts belong to the account and never read parts[1], which Global lacks;
            // otherwise own means the clerk's id and any owner other than P1, P2 or own means
            // demo.
            Guid owner = type == ContactVisibility.Global ? Account
                : parts[1] == "P1" ? P1 : parts[1] == "P2" ? P2 : parts[1] == "own" ? Clerk : Demo;
            return new Contact { Id = Guid.NewGuid(), Type = type, OwnerId = owner, FaxNumber = "2125550199" };
        }

        /// <summary>
        /// In these rows Account:Admin edits everything, while Account:User cannot even view
        /// Global. A product Admin edits its product's public contacts and its own private ones and
        /// only views Global. A SuperUser edits only its own private contacts, and a User only
        /// views them. None, another product's ACL or no ACL views nothing, and only the account
        /// admin sees another login's private contact.
        /// </summary>
        [Theory]
        [InlineData("Account:Admin", "Global", true, true)]
        [InlineData("Account:Admin", "Private:other", true, true)]
        [InlineData("Account:User", "Global", false, false)]
        [InlineData("P1:Admin", "Global", false, true)]
        [InlineData("P1:Admin", "Public:P1", true, true)]
        [InlineData("P1:Admin", "Public:P2", false, false)]
        [InlineData("P1:Admin", "Private:own", true, true)]
        [InlineData("P1:Admin", "Private:other", false, false)]
        [InlineData("P1:SuperUser", "Public:P1", false, true)]
        [InlineData("P1:SuperUser", "Private:own", true, true)]
        [InlineData("P1:User", "Global", false, true)]
        [InlineData("P1:User", "Public:P1", false, true)]
        [InlineData("P1:User", "Private:own", false, true)]
        [InlineData("P2:User", "Public:P1", false, false)]
        [InlineData("P1:None", "Global", false, false)]
        [InlineData("", "Private:own", false, false)]
        public void IsEditableAndIsViewable_FollowRoleAndOwner(string acls, string contact, bool editable, bool viewable)
        {
            var login = Login(acls);
            var c = ContactOf(contact);
            Assert.Equal(editable, login.IsEditable(c));
            Assert.Equal(viewable, login.IsViewable(c));
        }

        /// <summary>
        /// CanCreateContact holds for an Admin ACL of either kind, as P2:Admin shows, while
        /// IsAccountAdmin needs Admin on the account ACL itself; an account SuperUser gets neither.
        /// </summary>
        [Theory]
        [InlineData("Account:Admin", true, true)]
        [InlineData("Account:SuperUser P1:User", false, false)]
        [InlineData("P2:Admin", true, false)]
        [InlineData("P1:SuperUser", false, false)]
        [InlineData("P1:User", false, false)]
        [InlineData("", false, false)]
        public void CanCreateContactAndIsAccountAdmin_NeedAnAdminAcl(string acls, bool canCreate, bool accountAdmin)
        {
            var login = Login(acls);
            Assert.Equal(canCreate, login.CanCreateContact());
            Assert.Equal(accountAdmin, login.IsAccountAdmin());
        }

        [Fact]
        public void RoleLevels_AreOrderedAndAMissingAclCountsAsNone()
        {
            // P1 at SuperUser and P2 at Admin: a role check passes for the held level and any
            // lower one, so P1 answers true for User and SuperUser but false for Admin.
            var login = Login("P1:SuperUser P2:Admin");
            var p1 = new Product { Id = P1 };
            var p3 = new Product { Id = P3 };

            Assert.True(login.UserIsInRole(UserRoleLevel.User, p1));
            Assert.True(login.UserIsInRole(UserRoleLevel.SuperUser, p1));
            Assert.False(login.UserIsInRole(UserRoleLevel.Admin, p1));
            Assert.True(login.UserIsInRole(UserRoleLevel.Admin, ACLType.Product, P2));

            // No ACL on the product: None, which is above Disabled and below User.
            Assert.Equal(UserRoleLevel.None, login.GetUsersRoleLevelFor(p3));
            Assert.False(login.UserIsInRole(UserRoleLevel.User, p3));
            Assert.True(login.UserIsInRole(UserRoleLevel.None, p3));
            Assert.Equal(UserRoleLevel.Disabled, Login("P3:Disabled").GetUsersRoleLevelFor(p3));
            Assert.False(Login("P3:Disabled").UserIsInRole(UserRoleLevel.None, p3));

            // Without an id the lowest level of that type counts; the account is apart.
            Assert.Equal(UserRoleLevel.SuperUser, login.GetUsersRoleLevelFor(ACLType.Product));
            // The account level comes only from Account ACLs, so a login with only product ACLs is
            // None for the account whatever its product levels.
            Assert.Equal(UserRoleLevel.None, login.GetUsersRoleLevelFor(new AccountInfo { AccountId = Account }));
            var admin = Login("Account:Admin P1:User");
            Assert.Equal(UserRoleLevel.Admin, admin.GetUsersRoleLevelFor(new AccountInfo { AccountId = Account }));
            Assert.Equal(UserRoleLevel.User, admin.GetUsersRoleLevelFor(p1));
            // GetUsersRoleLevelFor is an extension method, so it can be called on a null login,
            // and it returns None instead of throwing.
            Assert.Equal(UserRoleLevel.None, ((LoginInfo)null).GetUsersRoleLevelFor(p1));
        }

        [Fact]
        public void Lookups_ResolveSeedLoginsProductsAndOwnersThroughTheManagers()
        {
            // These lookups resolve ids through the managers after Harness.Reset, so they read the
            // seed logins and products, not the in-memory specs above.
            Harness.Reset();
            var sm = AppState.SecurityManager;
            LoginInfo clerk = sm.GetLogin(Clerk), demo = sm.GetLogin(Demo);

            // GetProductsBy filters the login's products by level and optionally by product type:
            // the clerk at User gets only P1, demo at Admin of FaxToEmail only P3.
            Assert.Equal(new[] { "Main Office Fax" }, clerk.GetProductsBy(UserRoleLevel.User).Select(p => p.Name));
            Assert.Equal(new[] { "Fax to Email" }, demo.GetProductsBy(UserRoleLevel.Admin, ProductType.FaxToEmail).Select(p => p.Name));
            // The order of GetLoginsForProduct is not relied on, so the names are sorted; an
            // unknown product id gives an empty list, not null.
            Assert.Equal(new[] { "clerk", "demo" }, sm.GetLoginsForProduct(P1).Select(l => l.UserName).OrderBy(n => n));
            Assert.Equal(new[] { "demo" }, sm.GetLoginsForProduct(P2).Select(l => l.UserName));
            Assert.Empty(sm.GetLoginsForProduct(Guid.NewGuid()));

            // Permissions: one per product ACL; the account ACL has no product.
            Assert.Equal(new[] { P1 }, clerk.GetAclItems().Select(a => a.Product.Id));
            // Demo's three product ACLs give three items; the account ACL resolves to no product
            // but to the account through GetAccount.
            Assert.Equal(3, demo.GetAclItems().Count);
            Assert.Null(demo.AclList.First(a => a.ACLType == ACLType.Account).GetProduct());
            Assert.Equal(Account, demo.AclList.First(a => a.ACLType == ACLType.Account).GetAccount().AccountId);
            // GetLoginInfo finds the login from LoginId alone, with no other field of the ACL set.
            Assert.Equal("clerk", new LoginACL { LoginId = Clerk }.GetLoginInfo().UserName);

            // ContactOwner resolves by type: a private contact to its owning login, a public one
            // to its product, a global one to the account; a public contact whose owner id matches
            // no product gives null.
            var owner = ContactOf("Private:other").ContactOwner();
            Assert.Equal("Dana Demo|Private", owner.Name + "|" + owner.Type);
            Assert.Equal("Main Office Fax", ContactOf("Public:P1").ContactOwner().Name);
            Assert.Equal("100200", ContactOf("Global").ContactOwner().Name);
            Assert.Null(new Contact { Type = ContactVisibility.Public, OwnerId = Guid.NewGuid() }.ContactOwner());
        }

        [Fact]
        public void GetMergedProduct_FillsMissingTextAndTakesTheDetailsState()
        {
            var listed = new Product { Id = P3, Name = "Listed", FaxHeader = "Own header", QuantityInbound = 1, ProductState = "Old" };
            var detail = new Product
            {
                Id = P3, Name = "Detailed", Detail = "Emailed to the destinations", FaxHeader = "Detail header",
                InboundNumber = "2125550192", QuantityInbound = 7, QuantityOutbound = 3, PeriodicQuantity = 500,
                ProductState = "Active", TimeZone = "Eastern Standard Time", HydrationFlag = true
            };

            // GetMergedProduct changes listed in place and returns it. Text fields keep listed's
            // values (Name, FaxHeader) and take detail's only where listed has none (Detail,
            // InboundNumber). Quantities, state, time zone and the flag come from detail even
            // where listed has its own, so QuantityInbound 1 becomes 7 and ProductState Old
            // becomes Active.
            var merged = listed.GetMergedProduct(detail);

            Assert.Same(listed, merged);
            Assert.Equal("Listed", merged.Name);
            Assert.Equal("Own header", merged.FaxHeader);
            Assert.Equal("Emailed to the destinations", merged.Detail);
            Assert.Equal("2125550192", merged.InboundNumber);
            Assert.Equal(new object[] { 7, 3, 500, "Active", "Eastern Standard Time", true },
                new object[] { merged.QuantityInbound, merged.QuantityOutbound, merged.PeriodicQuantity, merged.ProductState, merged.TimeZone, merged.HydrationFlag });
        }

        // ---- Doc: the driver's INI and page files ----

        static string NewFolder()
        {
            // A new folder under the temp path for each call, named from the first eight hex
            // digits of a new Guid; the tests leave it in place.
            var dir = Path.Combine(Path.GetTempPath(), "Rules-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A TIFF of pages 100 pixels wide and the given heights (96 dpi).</summary>
        static string Tiff(string path, params int[] heights)
        {
            // Every height becomes one page 100 pixels wide, and all pages go into one multi-page
            // fax TIFF at Fine quality; the bitmaps are disposed after the save.
            var pages = heights.Select(h => new PageImage { Image = Page(h) }).ToList();
            ImageUtility.SaveAsFaxTiff(pages, path, FaxQuality.Fine, WF.SDK.Common.Imaging.PaperSize.Auto);
            pages.ForEach(p => p.Image.Dispose());
            return path;
        }

        static string Png(string path, int height)
        {
            using (var bmp = Page(height))
                bmp.Save(path, ImageFormat.Png);
            return path;
        }

        static Bitmap Page(int height)
        {
            // A white page of the given height with a black 50 by 20 rectangle at 10,10, at 96
            // dpi; the caller owns and disposes the bitmap.
            var bmp = new Bitmap(100, height);
            bmp.SetResolution(96, 96);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 10, 10, 50, 20);
            }
            return bmp;
        }

        static string Ini(string dir, string text)
        {
            var path = Path.Combine(dir, "Job.ini");
            // Lines are written with CRLF endings, so the INI text in the tests can use plain \n.
            File.WriteAllText(path, text.Replace("\n", "\r\n"));
            return path;
        }

        static string Section(string name, params string[] files)
        {
            // Section("PNG", path) gives [PNG], Count=1 and File0=path on separate lines; with no
            // files it gives only the header and Count=0.
            return "[" + name + "]\nCount=" + files.Length + "\n" + string.Concat(files.Select((f, i) => "File" + i + "=" + f + "\n"));
        }

        [Fact]
        public void DocLoad_ReadsTheDriverIniInAnyCaseAndLowerCasesTheFileLists()
        {
            var dir = NewFolder();
            string word = Path.Combine(dir, "Reports", "Q3 Memo.docx");
            string tiff = Path.Combine(dir, "Page-A.TIF"), png = Path.Combine(dir, "Page-A.Png");
            // Section and key names mix cases (devicename, DOCUMENT, jobid, count, file0), so Load
            // must match them without regard to case.
            var ini = Ini(dir,
                "[device]\ndevicename = Allania Fax Printer\n" +
                "[DOCUMENT]\nNAME=\"Microsoft Word - " + word + "\"\njobid=42\nUserName=Tester\nSessionId=3\n" +
                "HorizontalResolution=204\nverticalresolution=196\nOrientation=2\nCopies=2\ncollate=1\nPages=1\nBinName=Tray 2\n" +
                "[tiff]\ncount=1\nfile0=" + tiff + "\n" + Section("PNG", png));

            var doc = new Doc();
            // The path is passed inside double quotes, and Load still finds the file.
            Assert.True(doc.Load("\"" + ini + "\"", DocumentSource.TwoPilots));

            Assert.Equal("Allania Fax Printer", doc.DeviceName);
            Assert.Equal("Microsoft Word - " + word, doc.OriginalDocumentName);
            // DocName is the file name at the end of the NAME value, after the application prefix;
            // Orientation=2 reads as Landscape, collate=1 as true, and the absent paper size as
            // Unknown.
            Assert.Equal("Q3 Memo.docx", doc.DocName);
            Assert.Equal(new object[] { 42, "Tester", 3, 204, 196, PageOrientation.Landscape, 2, true, 1, "Tray 2", "Unknown" },
                new object[] { doc.PrintJobId, doc.UserName, doc.SessionId, doc.HorizontalResolution, doc.VerticalResolution,
                    doc.PageOrientation, doc.CopyCount, doc.Collate, doc.PageCount, doc.PaperBinName, doc.PaperSizeName });
            // Listed files come back lower-cased, hence the ToLower; a format with no section
            // throws KeyNotFoundException instead of giving an empty list.
            Assert.Equal(new[] { tiff.ToLower() }, doc.GetSourceFiles(FileFormat.Tiff));
            Assert.Equal(new[] { png.ToLower() }, doc.GetSourceFiles(FileFormat.Png));
            Assert.Throws<KeyNotFoundException>(() => doc.GetSourceFiles(FileFormat.Pdf));

            // A missing INI file makes Load return false rather than throw.
            Assert.False(new Doc().Load(Path.Combine(dir, "missing.ini"), DocumentSource.TwoPilots));
        }

        /// <summary>
        /// Pages as the service's conversion gives them (one file each), for Doc.Load, as adding a
        /// file from disk and a cover page load them.
        /// </summary>
        static FaxFileInfo Converted(FileFormat format, params string[] files)
        {
            // Each file becomes one FileDetail with its name and bytes, and PageCount is the
            // number of files, not of pages inside them, so a two-page TIFF counts once.
            var info = new FaxFileInfo { FileFormat = format };
            foreach (var f in files)
            {
                var bytes = File.ReadAllBytes(f);
                info.FaxFiles.Add(new FileDetail { Filename = Path.GetFileName(f), FileContents = bytes, ContentLength = bytes.Length });
            }
            info.PageCount = files.Length;
            return info;
        }

        [Fact]
        public void ProcessDocFile_SplitsTiffPagesIntoSingleFaxPagesInOrderOverPng()
        {
            var dir = NewFolder();
            var dest = NewFolder();
            var doc = new Doc { DocName = "Scan" };
            // The PNG page, 50 high, is loaded first; then come two TIFFs, one with pages 100 and
            // 200 high and one with a page 300 high.
            doc.Load(Converted(FileFormat.Png, Png(Path.Combine(dir, "Scan.png"), 50)), FileFormat.Png, DocumentSource.LocalFileSystem);
            doc.Load(Converted(FileFormat.Tiff, Tiff(Path.Combine(dir, "One.tif"), 100, 200), Tiff(Path.Combine(dir, "Two.tif"), 300)),
                FileFormat.Tiff, DocumentSource.LocalFileSystem);

            Doc.ProcessDocFile(doc, dest);

            Assert.True(doc.Processed);
            // Three files, not four: with both formats loaded the TIFF pages are used and the PNG
            // page is left out, each page becoming its own single-page file in dest at fax width.
            Assert.Equal(3, doc.Files.Count);
            Assert.All(doc.Files, f => Assert.Equal(dest, Path.GetDirectoryName(f)));
            var pages = doc.Files.Select(f => ImageUtility.LoadImage(f)).ToList();
            Assert.All(pages, p => Assert.Single(p));
            Assert.All(pages, p => Assert.Equal(ImageUtility.FaxWidth, p[0].Image.Width));
            var heights = pages.Select(p => p[0].Image.Height).ToList();
            // Rising heights show the pages kept the order 100, 200, 300 across the two TIFFs.
            Assert.True(heights[0] < heights[1] && heights[1] < heights[2], string.Join(",", heights));
        }

        [Fact]
        public void ProcessDocFile_FallsBackToPngAndThrowsWithNeither()
        {
            var dir = NewFolder();
            var doc = new Doc { DocName = "Only" };
            doc.Load(Converted(FileFormat.Png, Png(Path.Combine(dir, "Only.png"), 120)), FileFormat.Png, DocumentSource.LocalFileSystem);

            // With only PNG pages loaded, the one PNG page is processed into one single-page file.
            Doc.ProcessDocFile(doc, dir);

            Assert.True(doc.Processed);
            Assert.Single(ImageUtility.LoadImage(Assert.Single(doc.Files)));

            // A printed job whose TIFF section lists no files goes by its PNG files.
            var printed = new Doc();
            // Section("TIFF") writes Count=0, so the TIFF section exists yet lists nothing.
            Assert.True(printed.Load(Ini(dir, Section("TIFF") + Section("PNG", Png(Path.Combine(dir, "Printed.png"), 80))), DocumentSource.TwoPilots));
            Doc.ProcessDocFile(printed, dir);
            Assert.Single(printed.Files);

            var none = new Doc();
            // A Doc with nothing loaded has neither list, so ProcessDocFile throws
            // KeyNotFoundException and Processed stays false.
            Assert.Throws<KeyNotFoundException>(() => Doc.ProcessDocFile(none, dir));
            Assert.False(none.Processed);
        }

        [Fact]
        public void ProcessDocFile_AcceptsADocumentNameWithBraces()
        {
            var dir = NewFolder();
            // A name holding braces must still give one output file for the one page.
            var doc = new Doc { DocName = "Invoice {2024}.pdf" };
            doc.Load(Converted(FileFormat.Tiff, Tiff(Path.Combine(dir, "Invoice.tif"), 100)), FileFormat.Tiff, DocumentSource.LocalFileSystem);

            Doc.ProcessDocFile(doc, dir);

            Assert.Single(doc.Files);
        }

        // ---- PipeServer: the printed jobs' queue ----

        [Fact]
        public void PipeServer_QueuesInOrderDequeuesByIdAndServesTheStaticInstance()
        {
            var server = new PipeServer(null, Encoding.Unicode);
            Message a = new Message("a.ini"), b = new Message("b.ini"), c = new Message("c.ini");
            server.EnqueueMessage(a);
            server.EnqueueMessage(b);
            server.EnqueueMessage(c);

            // Peek returns the oldest message without removing it; Dequeue(id) takes a message
            // from anywhere in the queue and returns null once it is gone, and Dequeue() then
            // yields the rest oldest first.
            Assert.Same(a, server.Peek());
            Assert.Equal(3, server.MessageCount);
            Assert.Same(b, server.Dequeue(b.Id));
            Assert.Null(server.Dequeue(b.Id));
            Assert.Same(a, server.Dequeue());
            Assert.Same(c, server.Dequeue());
            Assert.Null(server.Dequeue());
            Assert.Null(server.Peek());
            Assert.Equal(0, server.MessageCount);
            server.Dispose();

            // DestroyServer runs first so that no instance from another test remains;
            // DequeueMessage with no instance returns null instead of throwing.
            PipeServer.DestroyServer();
            Assert.Null(PipeServer.DequeueMessage());
            try
            {
                PipeServer.CreateServer(null, Encoding.Unicode);
                var instance = PipeServer.Instance;
                // A second CreateServer keeps the first instance, even when given another
                // encoding.
                PipeServer.CreateServer(null, Encoding.UTF8);
                Assert.Same(instance, PipeServer.Instance);
                instance.EnqueueMessage(a);
                Assert.Same(a, PipeServer.DequeueMessage());
                Assert.Null(PipeServer.DequeueMessage());

                // DestroyServer disposes the instance and clears Instance; the finally block calls
                // it again, which works because DestroyServer accepts being called with no
                // instance.
                PipeServer.DestroyServer();
                Assert.Null(PipeServer.Instance);
                Assert.True(instance.IsDisposed);
                Assert.Null(PipeServer.DequeueMessage());
            }
            finally
            {
                PipeServer.DestroyServer();
            }
        }

        /// <summary>
        /// PipeServer's own pipes need WindowsIdentity, which Mono lacks, so the test listens on
        /// the server's pipe name itself and hands the connection to the server's handler.
        /// </summary>
        [Fact]
        public void PipeClient_MessageReachesTheServersQueueAndRaisesTheEvent()
        {
            var server = new PipeServer(null, Encoding.Unicode); // as Program.Start creates it
            var received = new List<Guid>();
            server.OnMessageReceived += args => { lock (received) received.Add(args.MessageId); };
            // The path holds spaces and a non-ASCII letter, so the check on Content shows the text
            // crosses the pipe unchanged.
            string path = @"C:\Users\José\AppData\Local\Temp\Fax Printer\job 7.ini";
            try
            {
                using (var pipe = new NamedPipeServerStream(PipeServer.PIPE_NAME, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    // The test's pipe takes PipeServer.PIPE_NAME with one instance and
                    // asynchronous I/O, and its connection callback passes the IAsyncResult to the
                    // server's private OnClientConnected through Harness.Call.
                    pipe.BeginWaitForConnection(iar => Harness.Call(server, "OnClientConnected", iar), pipe);
                    PipeClient.SendMessage(path, false);

                    // The event may fire on another thread, so received is read and written under
                    // its own lock; the wait gives up after ten seconds.
                    Assert.True(Harness.WaitFor(() => { lock (received) return received.Count == 1; }, 10000));
                }
                Assert.Equal(1, server.MessagesReceivedCount);
                // The id raised by the event dequeues the message, whose Content is the exact path
                // sent; the queue is then empty.
                var msg = server.Dequeue(received[0]);
                Assert.Equal(path, msg.Content);
                Assert.Equal(0, server.MessageCount);
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}
