// Stand-in for the fax web API service: the calls of the SDK's ContactInterface,
// SecurityInterface, ProfileInterface and SetupInterface, each reading or changing the data held
// in memory after checking the caller's login and role.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using WF.SDK.Common;
using WF.SDK.Models;

namespace FaxApi
{
    public partial class FaxApiServer
    {
        private void RegisterManagementCalls()
        {
            // ---- SetupInterface ----
            On("GetFaxPrinterInfo", a =>
            {
                FaxPrinterInfo info;
                if (!Data.PrinterInfo.TryGetValue(a.Str("brand") ?? "", out info))
                    throw new ApiError("There is no printer information for brand '" + a.Str("brand") + "'.");
                return info;
            });

            // ---- ContactInterface ----
            On("GetContactList", a =>
            {
                var login = SignIn(a);
                return Data.Contacts.Where(c => CanView(login, c)).ToList();
            });
            On("SaveContact", SaveContact);
            On("DeleteContact", a =>
            {
                var login = SignIn(a);
                var stored = FindContact(a.Get<Contact>("contact"));
                if (!CanEdit(login, stored))
                    throw new ApiError("Login '" + login.UserName + "' may not delete this contact.");
                Data.Contacts.Remove(stored);
                return true;
            });

            // ---- SecurityInterface ----
            On("GetLogins", a =>
            {
                SignIn(a);
                return Data.Logins.Select(Public).ToList();
            });
            On("CreateLogin", CreateLogin);
            On("SetLogin", SetLogin);
            On("DeleteLogin", a =>
            {
                var caller = SignInAdmin(a);
                var target = FindLogin(a.Get<LoginInfo>("login"));
                if (target == caller)
                    throw new ApiError("A login cannot delete itself.");
                Data.Logins.Remove(target);
                Data.Contacts.RemoveAll(c => c.Type == ContactVisibility.Private && c.OwnerId == target.Id);
                return true;
            });
            On("CreateAcl", a =>
            {
                SignInAdmin(a);
                var acl = a.Get<LoginACL>("acl") ?? throw new ApiError("No access entry given.");
                var target = FindLogin(new LoginInfo { Id = acl.LoginId ?? Guid.Empty });
                CheckAclTarget(acl);
                target.AclList.RemoveAll(x => x.ACLType == acl.ACLType && x.EntityId == acl.EntityId);
                target.AclList.Add(new LoginACL { LoginId = target.Id, ACLType = acl.ACLType, EntityId = acl.EntityId, UserRoleLevel = acl.UserRoleLevel });
                return Public(target);
            });
            On("DeleteAcl", a =>
            {
                var caller = SignInAdmin(a);
                var acl = a.Get<LoginACL>("acl") ?? throw new ApiError("No access entry given.");
                var target = FindLogin(new LoginInfo { Id = acl.LoginId ?? Guid.Empty });
                if (target == caller && acl.ACLType == ACLType.Account)
                    throw new ApiError("An administrator cannot remove their own account access.");
                if (target.AclList.RemoveAll(x => x.ACLType == acl.ACLType && x.EntityId == acl.EntityId) == 0)
                    throw new ApiError("Login '" + target.UserName + "' has no such access entry.");
                return Public(target);
            });
            On("SetMyPassword", a =>
            {
                var login = SignIn(a);
                login.PassWord = CheckPassword(a.Str("newPassword"));
                return true;
            });
            On("SetUsersPassword", a =>
            {
                var caller = SignIn(a);
                var given = a.Get<LoginInfo>("login") ?? throw new ApiError("No login given.");
                var target = Data.FindLogin(given.UserName) ?? FindLogin(given);
                if (target != caller && !IsAccountAdmin(caller))
                    throw new ApiError("Only an account administrator may set another login's password.");
                target.PassWord = CheckPassword(given.PassWord);
                return true;
            });

            // ---- ProfileInterface ----
            On("GetFaxDestinations", a =>
            {
                var product = HeldProduct(SignIn(a), a.Get<Guid>("productId"));
                JArray list;
                return Data.FaxDestinations.TryGetValue(product.Id, out list) ? list : new JArray();
            });
            On("SetFaxDestinations", a =>
            {
                var product = HeldProduct(SignIn(a), a.Get<Guid>("productId"), UserRoleLevel.Admin);
                Data.FaxDestinations[product.Id] = a.Get<JArray>("destinations") ?? new JArray();
                return true;
            });
            On("CheckAllowedSender", a =>
            {
                string sender = (a.Str("sender") ?? "").Trim();
                return sender.Length > 0 && Data.AllowedSenders.Any(s => string.Equals(s, sender, StringComparison.OrdinalIgnoreCase));
            });
            On("SetProductInfo", a =>
            {
                var login = SignIn(a);
                var given = a.Get<Product>("product") ?? throw new ApiError("No product given.");
                var product = HeldProduct(login, given.Id, UserRoleLevel.Admin);
                if (!string.IsNullOrWhiteSpace(given.OutboundANI) && !StringHelper.CheckNpaNxxNumberStrict(given.OutboundANI).Result)
                    throw new ApiError("The outbound ANI '" + given.OutboundANI + "' is not a valid fax number.");
                if (given.DefaultCoverPageId != Guid.Empty && !Data.CoverPages.Any(c => c.Id == given.DefaultCoverPageId))
                    throw new ApiError("There is no cover page " + given.DefaultCoverPageId + ".");
                if (!string.IsNullOrWhiteSpace(given.Name))
                    product.Name = given.Name;
                product.FaxHeader = given.FaxHeader;
                product.OutboundCSID = given.OutboundCSID;
                product.OutboundANI = given.OutboundANI;
                product.DefaultCoverPageId = given.DefaultCoverPageId;
                product.TimeZone = given.TimeZone;
                return true;
            });
            On("SetAccountInfo", a =>
            {
                SignInAdmin(a);
                var given = a.Get<AccountInfo>("account") ?? throw new ApiError("No account given.");
                if (given.AccountId != Data.Account.AccountId)
                    throw new ApiError("Account " + given.AccountId + " is not this login's account.");
                if (string.IsNullOrWhiteSpace(given.AccountName))
                    throw new ApiError("The account name cannot be empty.");
                Data.Account.AccountName = given.AccountName;
                return true;
            });
        }

        // ---- contacts ----

        /// <summary>
        /// An account administrator sees every contact; any product user the Global ones; product
        /// users the Public ones of their products; a login its own Private ones.
        /// </summary>
        private bool CanView(LoginInfo login, Contact c)
        {
            if (IsAccountAdmin(login))
                return true;
            switch (c.Type)
            {
                case ContactVisibility.Global: return HeldProducts(login).Count > 0;
                case ContactVisibility.Public: return RoleOn(login, c.OwnerId) >= UserRoleLevel.User;
                case ContactVisibility.Private: return c.OwnerId == login.Id && HeldProducts(login).Count > 0;
                default: return false;
            }
        }

        /// <summary>
        /// An account administrator edits every contact; a product administrator the product's
        /// Public ones; a product administrator or super user their own Private ones.
        /// </summary>
        private bool CanEdit(LoginInfo login, Contact c)
        {
            if (IsAccountAdmin(login))
                return true;
            var best = login.AclList.Where(x => x.ACLType == ACLType.Product).Select(x => x.UserRoleLevel).DefaultIfEmpty(UserRoleLevel.None).Max();
            switch (c.Type)
            {
                case ContactVisibility.Public: return RoleOn(login, c.OwnerId) >= UserRoleLevel.Admin;
                case ContactVisibility.Private: return c.OwnerId == login.Id && best >= UserRoleLevel.SuperUser;
                default: return false;
            }
        }

        private Contact FindContact(Contact given)
        {
            var stored = given == null ? null : Data.Contacts.FirstOrDefault(c => c.Id == given.Id);
            if (stored == null)
                throw new ApiError("There is no such contact.");
            return stored;
        }

        /// <summary>
        /// Adds the contact (a new Id when it has none) or replaces the one with its Id. A new
        /// contact without an owner gets the account (Global), productId (Public) or the caller
        /// (Private).
        /// </summary>
        private bool SaveContact(CallArgs a)
        {
            var login = SignIn(a);
            var contact = a.Get<Contact>("contact") ?? throw new ApiError("No contact given.");
            var stored = contact.Id == Guid.Empty ? null : Data.Contacts.FirstOrDefault(c => c.Id == contact.Id);
            if (!Enum.IsDefined(typeof(ContactVisibility), contact.Type))
                throw new ApiError("Unknown contact visibility " + (int)contact.Type + ".");
            if (string.IsNullOrWhiteSpace(contact.FaxNumber) || !StringHelper.CheckNpaNxxNumberStrict(contact.FaxNumber).Result)
                throw new ApiError("Fax number '" + contact.FaxNumber + "' is not valid: "
                    + StringHelper.CheckNpaNxxNumberStrict(contact.FaxNumber).Exception?.Message);

            if (stored == null && contact.OwnerId == Guid.Empty)
            {
                if (contact.Type == ContactVisibility.Global)
                    contact.OwnerId = Data.Account.AccountId;
                else if (contact.Type == ContactVisibility.Private)
                    contact.OwnerId = login.Id;
                else
                    contact.OwnerId = a.Get<Guid?>("productId") ?? throw new ApiError("A new Public contact needs its product.");
            }
            if (contact.Type == ContactVisibility.Public && Data.FindProduct(contact.OwnerId) == null)
                throw new ApiError("There is no product " + contact.OwnerId + ".");

            if (stored == null)
            {
                bool mayCreate = IsAccountAdmin(login) || login.AclList.Any(x => x.ACLType == ACLType.Product && x.UserRoleLevel >= UserRoleLevel.Admin);
                if (!mayCreate || !CanEdit(login, contact))
                    throw new ApiError("Login '" + login.UserName + "' may not create this contact.");
                if (contact.Id == Guid.Empty)
                    contact.Id = Guid.NewGuid();
                Data.Contacts.Add(contact);
            }
            else
            {
                if (!CanEdit(login, stored) || !CanEdit(login, contact))
                    throw new ApiError("Login '" + login.UserName + "' may not change this contact.");
                Data.Contacts[Data.Contacts.IndexOf(stored)] = contact;
            }
            return true;
        }

        // ---- logins ----

        private LoginInfo FindLogin(LoginInfo given)
        {
            var stored = given == null ? null : Data.Logins.FirstOrDefault(l => l.Id == given.Id);
            if (stored == null)
                throw new ApiError("There is no such login.");
            return stored;
        }

        private static string CheckPassword(string password)
        {
            if (string.IsNullOrWhiteSpace(password) || password.Length < 4)
                throw new ApiError("A password needs at least 4 characters.");
            return password;
        }

        private void CheckAclTarget(LoginACL acl)
        {
            bool known = acl.ACLType == ACLType.Account ? acl.EntityId == Data.Account.AccountId : Data.FindProduct(acl.EntityId) != null;
            if (!known)
                throw new ApiError("Access entry for an unknown " + acl.ACLType + " " + acl.EntityId + ".");
            if (!Enum.IsDefined(typeof(UserRoleLevel), acl.UserRoleLevel))
                throw new ApiError("Unknown role level " + (int)acl.UserRoleLevel + ".");
        }

        private LoginInfo CreateLogin(CallArgs a)
        {
            SignInAdmin(a);
            var login = a.Get<LoginInfo>("login") ?? throw new ApiError("No login given.");
            if (string.IsNullOrWhiteSpace(login.UserName))
                throw new ApiError("A login needs a user name.");
            if (Data.FindLogin(login.UserName) != null)
                throw new ApiError("User name '" + login.UserName + "' is taken.");
            login.PassWord = CheckPassword(login.PassWord);
            login.Id = Guid.NewGuid();
            login.Contact = login.Contact ?? new User();
            login.AclList = login.AclList ?? new List<LoginACL>();
            foreach (var acl in login.AclList)
            {
                CheckAclTarget(acl);
                acl.LoginId = login.Id;
            }
            Data.Logins.Add(login);
            return Public(login);
        }

        /// <summary>
        /// Changes a login's user name and person details; an account administrator may change any
        /// login and its access entries, others only their own details. The password stays.
        /// </summary>
        private LoginInfo SetLogin(CallArgs a)
        {
            var caller = SignIn(a);
            var given = a.Get<LoginInfo>("login") ?? throw new ApiError("No login given.");
            var target = FindLogin(given);
            bool admin = IsAccountAdmin(caller);
            if (target != caller && !admin)
                throw new ApiError("Only an account administrator may change another login.");
            if (string.IsNullOrWhiteSpace(given.UserName))
                throw new ApiError("A login needs a user name.");
            var other = Data.FindLogin(given.UserName);
            if (other != null && other != target)
                throw new ApiError("User name '" + given.UserName + "' is taken.");

            target.UserName = given.UserName;
            target.Contact = given.Contact ?? new User();
            if (admin && given.AclList != null)
            {
                if (target == caller && !given.AclList.Any(x => x.ACLType == ACLType.Account && x.UserRoleLevel == UserRoleLevel.Admin))
                    throw new ApiError("An administrator cannot remove their own account access.");
                foreach (var acl in given.AclList)
                {
                    CheckAclTarget(acl);
                    acl.LoginId = target.Id;
                }
                target.AclList = given.AclList;
            }
            return Public(target);
        }
    }
}
