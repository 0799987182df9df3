/*
 * Checks the three managers reached through AppState against the service data that Harness keeps.
 * Each test first calls Harness.Reset, which restores that data and signs in, as demo by default
 * or as the clerk. It then changes data through a manager and asserts both the service's copy and
 * the manager's cached lists. The clerk's half of each test checks that a refused change returns
 * false or an unsuccessful result and leaves the service unchanged. For contacts it also checks
 * that no service call was made, which WithoutCall shows by holding the service's lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WF.SDK.Models;
using Xunit;

namespace SELVILOR.Printer.Tests
{
    /// <summary>
    /// The contact, security and profile managers change the stand-in's data, keep their
    /// caches in step, and refuse what the rules forbid.
    /// </summary>
    public class ManagerTests
    {
        /// <summary>
        /// Demo is the login the service finds as demo; P1 to P3 are the products the Access
        /// strings below name Main Office Fax, Billing Fax and Fax to Email.
        /// </summary>
        static readonly Guid Demo = new Guid("11111111-0000-0000-0000-000000000001");
        static readonly Guid P1 = new Guid("22222222-0000-0000-0000-000000000001");
        static readonly Guid P2 = new Guid("22222222-0000-0000-0000-000000000002");
        static readonly Guid P3 = new Guid("22222222-0000-0000-0000-000000000003");

        /// <summary>
        /// Builds the seed contact id ending in n as two digits, so ContactId(1) ends in 000001 and
        /// ContactId(41) in 000041; n must stay within 0 to 99, since a third digit or a minus sign
        /// makes text the Guid constructor rejects with an exception.
        /// </summary>
        static Guid ContactId(int n) => new Guid("cccccccc-0000-0000-0000-0000000000" + n.ToString("00"));

        /// <summary>
        /// Reads the service's own copy rather than the manager's cache, and returns null once the
        /// contact has been deleted there.
        /// </summary>
        static Contact Stored(int n) => Harness.Api.Data.Contacts.FirstOrDefault(c => c.Id == ContactId(n));

        /// <summary>
        /// Runs func while the stand-in is held: a call to the service would wait, so func must
        /// come back at once, without one.
        /// </summary>
        static T WithoutCall<T>(Func<T> func)
        {
            // Harness.Field reads the private _sync field of Harness.Api; while this lock is held,
            // any service call made by func blocks until the block exits.
            lock (Harness.Field<object>(Harness.Api, "_sync"))
            {
                // func runs on a pool thread because this thread already owns the lock, and C#
                // locks are reentrant, so a call from this same thread would pass straight through
                // and prove nothing.
                var task = Task.Run(func);
                // If the manager did call the service, the wait times out after five seconds and
                // the assertion fails; the blocked task resumes once the lock is released on
                // leaving the block.
                Assert.True(task.Wait(5000), "The manager called the service.");
                return task.Result;
            }
        }

        [Fact]
        public void ContactManager_SavesAndDeletesAsAdminAndRefusesTheClerkWithoutACall()
        {
            Harness.Reset();
            var cm = AppState.ContactManager;
            // 60 is the number of seed contacts the signed-in demo login's cache loads.
            Assert.Equal(60, cm.Contacts.Count);

            // A public contact owned by P2: saving must write it to the service and also put it
            // into the cache.
            var added = new Contact { Id = Guid.NewGuid(), Type = ContactVisibility.Public, OwnerId = P2, FirstName = "Nina", LastName = "New", FaxNumber = "2125550198" };
            Assert.True(cm.SaveContact(added));
            Assert.Equal("New", Harness.Api.Data.Contacts.Single(c => c.Id == added.Id).LastName);
            Assert.Contains(added, cm.Contacts);

            // Editing an object taken from the cache and saving it updates the service; the count
            // stays at 61 (60 seeded plus the one added), so saving a known id replaces the entry
            // rather than appending a second one.
            var global = cm.Contacts.First(c => c.Id == ContactId(1));
            global.LastName = "Edited";
            Assert.True(cm.SaveContact(global));
            Assert.Equal("Edited", Stored(1).LastName);
            Assert.Equal(61, cm.Contacts.Count);

            // Deleting removes the contact from both the service and the cache.
            var gone = cm.Contacts.First(c => c.Id == ContactId(41));
            Assert.True(cm.DeleteContact(gone));
            Assert.Null(Stored(41));
            Assert.DoesNotContain(gone, cm.Contacts);

            // Resetting to the clerk also restores the seed data, which the later asserts rely on:
            // contact 1 reads Adams again and the service holds 60 contacts, undoing the admin's
            // add, edit and delete.
            Harness.Reset("clerk", "clerk1234");
            // The clerk's cache holds only the 40 contacts the clerk may view, out of the 60
            // stored.
            Assert.Equal(40, cm.Contacts.Count);
            var seen = cm.Contacts.First(c => c.Id == ContactId(1));
            seen.LastName = "Clerk edit";
            var ownPublic = cm.Contacts.First(c => c.Id == ContactId(21));
            var fresh = new Contact { Id = Guid.NewGuid(), Type = ContactVisibility.Private, OwnerId = new Guid("11111111-0000-0000-0000-000000000002"), FaxNumber = "2125550197" };

            // Each refusal is decided from the cached login's rights alone; WithoutCall fails the
            // test if the manager asks the service first.
            Assert.False(WithoutCall(() => cm.SaveContact(seen)));
            Assert.False(WithoutCall(() => cm.DeleteContact(ownPublic)));
            Assert.False(WithoutCall(() => cm.SaveContact(fresh)));
            // Still Adams although the cached object was renamed to Clerk edit, so the cache's
            // objects are separate from the service's own.
            Assert.Equal("Adams", Stored(1).LastName);
            Assert.NotNull(Stored(21));
            // Both counts are unchanged: the refused delete neither reached the service nor
            // dropped contact 21 from the cache.
            Assert.Equal(60, Harness.Api.Data.Contacts.Count);
            Assert.Equal(40, cm.Contacts.Count);
        }

        /// <summary>
        /// Lists a login's cached permissions as product name and level, such as Billing Fax:User,
        /// in the cache's order, so the asserts comparing sequences also check that order.
        /// </summary>
        static IEnumerable<string> Access(Guid loginId) =>
            AppState.SecurityManager.Permissions.Where(p => p.Login.Id == loginId).Select(p => p.Product.Name + ":" + p.UserRoleLevel);

        /// <summary>
        /// A product ACL; callers creating a login pass Guid.Empty as the login id, since the id is
        /// only known from created.Result.Id afterwards.
        /// </summary>
        static LoginACL Acl(Guid loginId, Guid product, UserRoleLevel level) =>
            new LoginACL { LoginId = loginId, ACLType = ACLType.Product, EntityId = product, UserRoleLevel = level };

        [Fact]
        public void SecurityManager_KeepsLoginsAndPermissionsInStepWithTheService()
        {
            Harness.Reset();
            var sm = AppState.SecurityManager;
            var data = Harness.Api.Data;
            Assert.Equal(2, sm.Logins.Count);
            // Four permissions: one per product ACL, three for demo and one for the clerk; demo's
            // account ACL adds none.
            Assert.Equal(4, sm.Permissions.Count);

            // AclList is filled by a collection initializer, so LoginInfo must create the list
            // itself; the asserts then check that the service, the login cache and the permission
            // cache each gained the login.
            var created = sm.CreateLogin(new LoginInfo { UserName = "temp", PassWord = "temp1234", AclList = { Acl(Guid.Empty, P2, UserRoleLevel.User) } });
            Assert.True(created.Success, created.ErrorString);
            var id = created.Result.Id;
            Assert.Equal(id, data.FindLogin("temp").Id);
            Assert.Single(sm.Logins, l => l.Id == id);
            Assert.Equal(new[] { "Billing Fax:User" }, Access(id));

            var edit = created.Result;
            edit.Contact.LastName = "Temp";
            // Replacing the whole ACL list and saving moves the permission from Billing Fax:User
            // to Main Office Fax:Admin, so SaveLogin replaces the cached permissions rather than
            // adding to them.
            edit.AclList = new List<LoginACL> { Acl(id, P1, UserRoleLevel.Admin) };
            Assert.True(sm.SaveLogin(edit).Success);
            Assert.Equal("Temp", data.FindLogin("temp").Contact.LastName);
            Assert.Equal("Temp", Assert.Single(sm.Logins, l => l.Id == id).Contact.LastName);
            Assert.Equal(new[] { "Main Office Fax:Admin" }, Access(id));

            // CreateAcl appends to the service login's list, which now holds two ACLs, and to the
            // cache after the existing entry.
            Assert.True(sm.CreateAcl(Acl(id, P3, UserRoleLevel.SuperUser)).Success);
            Assert.Equal(2, data.FindLogin("temp").AclList.Count);
            Assert.Equal(new[] { "Main Office Fax:Admin", "Fax to Email:SuperUser" }, Access(id));
            // DeleteAcl is given a newly built ACL, so it must find the stored entry by its
            // values, not by reference; only the P3 entry remains.
            Assert.True(sm.DeleteAcl(Acl(id, P1, UserRoleLevel.Admin)).Success);
            Assert.Equal(P3, Assert.Single(data.FindLogin("temp").AclList).EntityId);
            Assert.Equal(new[] { "Fax to Email:SuperUser" }, Access(id));

            // Deleting the login also drops its permissions, bringing the count back to the four
            // seeded ones.
            Assert.True(sm.DeleteLogin(edit).Result);
            Assert.Null(data.FindLogin("temp"));
            Assert.DoesNotContain(sm.Logins, l => l.Id == id);
            Assert.Empty(Access(id));
            Assert.Equal(4, sm.Permissions.Count);

            // Created before the caches are read again: the first read brings the login once.
            sm.FlushCache();
            var after = sm.CreateLogin(new LoginInfo { UserName = "temp2", PassWord = "temp1234", AclList = { Acl(Guid.Empty, P2, UserRoleLevel.User) } });
            Assert.True(after.Success, after.ErrorString);
            Assert.Single(sm.Logins, l => l.Id == after.Result.Id);
            Assert.Equal(new[] { "Billing Fax:User" }, Access(after.Result.Id));
            // Flushing before the delete makes DeleteLogin work on freshly loaded caches; Access
            // then reads the permissions again and must find none for the login.
            sm.FlushCache();
            Assert.True(sm.DeleteLogin(after.Result).Result);
            Assert.Empty(Access(after.Result.Id));

            // SetMyPassword changes the signed-in login's password in both AppState.AppAuth and
            // the service; a password as short as ab is refused and leaves AppAuth.Pass as it was.
            Assert.True(sm.SetMyPassword("changed99"));
            Assert.Equal("changed99", AppState.AppAuth.Pass);
            Assert.Equal("changed99", data.FindLogin("demo").PassWord);
            Assert.False(sm.SetMyPassword("ab"));
            Assert.Equal("changed99", AppState.AppAuth.Pass);

            // The clerk's permissions only reach the product the clerk holds.
            Harness.Reset("clerk", "clerk1234");
            Assert.Equal(2, sm.Permissions.Count);
            Assert.False(sm.CreateLogin(new LoginInfo { UserName = "sneaky", PassWord = "sneaky12" }).Success);
            Assert.False(sm.DeleteLogin(sm.GetLogin(Demo)).Success);
            Assert.False(sm.CreateAcl(Acl(sm.GetLogin(Demo).Id, P1, UserRoleLevel.User)).Success);
            Assert.Null(Harness.Api.Data.FindLogin("sneaky"));
            Assert.NotNull(Harness.Api.Data.FindLogin("demo"));
            // Logins stay demo then clerk, in that order, and the permission count stays at two,
            // so none of the refused calls touched the caches.
            Assert.Equal(new[] { "demo", "clerk" }, sm.Logins.Select(l => l.UserName));
            Assert.Equal(2, sm.Permissions.Count);
        }

        [Fact]
        public void ProfileManager_MergesFaxToEmailChangesTheServiceAndRefetchesAfterFlush()
        {
            Harness.Reset();
            var pm = AppState.ProfileManager;
            var data = Harness.Api.Data;
            // Products come in this order; F2EProducts holds only the Fax to Email product, P3,
            // whose Detail and PeriodicQuantity come from the service's product detail.
            Assert.Equal(new[] { "Main Office Fax", "Billing Fax", "Fax to Email" }, pm.Products.Select(p => p.Name));
            var f2e = Assert.Single(pm.F2EProducts);
            Assert.Equal(data.FindProduct(P3).Detail, f2e.Detail);
            Assert.Equal(500, f2e.PeriodicQuantity);

            var billing = pm.GetProduct(P2);
            billing.FaxHeader = "Billing - Floor 2";
            // Faxing info and account are saved with explicit credentials; the product's new
            // header shows in the service at once.
            Assert.True(pm.SetProductFaxingInfo("demo", "demo1234", billing));
            Assert.Equal("Billing - Floor 2", data.FindProduct(P2).FaxHeader);
            var account = pm.Account;
            Assert.True(pm.SetAccountInfo("demo", "demo1234", new AccountInfo { AccountId = account.AccountId, AccountNumber = account.AccountNumber, AccountName = "Renamed Co." }));
            Assert.Equal("Renamed Co.", data.Account.AccountName);
            // The cached account keeps the old name until FlushCache, so SetAccountInfo writes
            // only to the service and leaves pm.Account as it was.
            Assert.Equal("Example Trading Co.", pm.Account.AccountName);

            pm.FlushCache();
            Assert.Equal("Renamed Co.", pm.Account.AccountName);
            // After a flush GetProduct returns a new object loaded from the service, which carries
            // the saved header.
            Assert.NotSame(billing, pm.GetProduct(P2));
            Assert.Equal("Billing - Floor 2", pm.GetProduct(P2).FaxHeader);

            // A product list that fails to load is not kept: the next read fetches it.
            pm.FlushCache();
            // AppAuth.Pass holds the password the managers use; setting it wrong makes the fetch
            // behind the Products getter throw.
            AppState.AppAuth.Pass = "wrong";
            Assert.ThrowsAny<Exception>(() => pm.Products);
            AppState.AppAuth.Pass = "demo1234";
            Assert.Equal(3, pm.Products.Count);

            Harness.Reset("clerk", "clerk1234");
            Assert.Equal(new[] { "Main Office Fax" }, pm.Products.Select(p => p.Name));
            var main = pm.GetProduct(P1);
            main.FaxHeader = "Clerk header";
            // Both refused changes return false, and the asserts below confirm that the service
            // still holds the seeded header and account name.
            Assert.False(pm.SetProductFaxingInfo("clerk", "clerk1234", main));
            Assert.False(pm.SetAccountInfo("clerk", "clerk1234", new AccountInfo { AccountId = pm.Account.AccountId, AccountName = "Clerk Co." }));
            Assert.Equal("Example Trading Co. - Main Office", Harness.Api.Data.FindProduct(P1).FaxHeader);
            Assert.Equal("Example Trading Co.", Harness.Api.Data.Account.AccountName);
        }
    }
}
