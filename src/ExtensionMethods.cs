using System;
using System.Linq;
using System.Collections.Generic;

using WF.SDK;
using WF.SDK.Models;
using WF.SDK.Common;

namespace SELVILOR.Printer
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Uses the current culture's short date and short time patterns, joined by a single space.
        /// </summary>
        public static string DisplayDateString(this DateTime dtm)
        {
            return dtm.ToShortDateString() + " " + dtm.ToShortTimeString();
        }

        /// <summary>
        /// Picks the owner source by visibility: a login for Private, a product for Public and the
        /// account for Global. A missing login or product yields null, because the ToContactOwner
        /// overloads return null for null input. A visibility matching none of the three returns an
        /// empty ContactOwner that carries only ContactId.
        /// </summary>
        public static ContactOwner ContactOwner(this Contact obj)
        {
            var p = new ContactOwner();

            if (obj.Type == ContactVisibility.Private)
                p = AppState.SecurityManager.Logins.FirstOrDefault(i => i.Id == obj.OwnerId).ToContactOwner();

            if (obj.Type == ContactVisibility.Public)
                p = AppState.ProfileManager.Products.FirstOrDefault(i => i.Id == obj.OwnerId).ToContactOwner();

            if (obj.Type == ContactVisibility.Global)
                p = AppState.ProfileManager.Account.ToContactOwner();

            // Skips the null that comes back when no login or product has the contact's OwnerId.
            if (p != null)
                p.ContactId = obj.Id;

            return p;
        }

        /// <summary>
        /// Returning null for null input lets ContactOwner chain this after FirstOrDefault. The
        /// account number serves as the display name.
        /// </summary>
        public static ContactOwner ToContactOwner(this AccountInfo obj)
        {
            if (obj == null)
                return null;

            var p = new ContactOwner();
            p.Name = obj.AccountNumber;
            p.OwnerId = obj.AccountId;
            p.Type = ContactVisibility.Global;

            return p;
        }

        /// <summary>
        /// Follows the same pattern as the account overload: the product's name and id are copied
        /// and the type is Public.
        /// </summary>
        public static ContactOwner ToContactOwner(this Product obj)
        {
            if (obj == null)
                return null;

            var p = new ContactOwner();
            p.Name = obj.Name;
            p.OwnerId = obj.Id;
            p.Type = ContactVisibility.Public;

            return p;
        }

        /// <summary>
        /// Follows the same pattern for a login, which is named from its contact through
        /// ToFullName, with the type Private.
        /// </summary>
        public static ContactOwner ToContactOwner(this LoginInfo obj)
        {
            if (obj == null)
                return null;

            var p = new ContactOwner();
            p.Name = obj.Contact.ToFullName();
            p.OwnerId = obj.Id;
            p.Type = ContactVisibility.Private;

            return p;
        }

        /// <summary>
        /// Grants edit rights in this order: any Account-level Admin ACL may edit every contact, a
        /// Product Admin on the owning product may edit that product's Public contacts, and a
        /// Product Admin or SuperUser may edit Private contacts whose OwnerId equals the login's
        /// own Id. Global contacts therefore pass only through the account-admin check. The Private
        /// checks accept a product ACL of that role on any product, not one tied to a specific
        /// product.
        /// </summary>
        public static bool IsEditable(this LoginInfo info, Contact obj)
        {
            if (info == null || obj == null)
                return false;

            // Account administrators may edit any contact, whatever its visibility.
            if (info.AclList.Count(i => i.ACLType == ACLType.Account && i.UserRoleLevel == UserRoleLevel.Admin) > 0)
                return true;

            // Administrators of the owning Product can edit its Public Contacts
            if (obj.Type == ContactVisibility.Public && info.AclList.Count(i => i.ACLType == ACLType.Product && i.UserRoleLevel == UserRoleLevel.Admin && i.EntityId == obj.OwnerId) > 0)
                return true;

            // Product level Administrators can edit their own Private Contacts
            if (obj.Type == ContactVisibility.Private && info.AclList.Count(i => i.ACLType == ACLType.Product && i.UserRoleLevel == UserRoleLevel.Admin && obj.OwnerId == info.Id) > 0)
                return true;

            // Product superusers can edit their own Private Contacts
            if (obj.Type == ContactVisibility.Private && info.AclList.Count(i => i.ACLType == ACLType.Product && i.UserRoleLevel == UserRoleLevel.SuperUser && obj.OwnerId == info.Id) > 0)
                return true;

            return false;
        }
        /// <summary>
        /// Viewing is looser than editing. After the account-admin check, any product ACL of User
        /// level or above is enough for Global contacts. Public contacts need such an ACL on the
        /// owning product. A null login or contact returns false.
        /// </summary>
        public static bool IsViewable(this LoginInfo info, Contact obj)
        {
            if (info == null || obj == null)
                return false;

            // Account Administrators can view everything then
            if (info.AclList.Count(i => i.ACLType == ACLType.Account && i.UserRoleLevel == UserRoleLevel.Admin) > 0)
                return true;

            // Any Product User can view the Global (Account Managed) Contacts
            if (obj.Type == ContactVisibility.Global && info.AclList.Count(i => i.ACLType == ACLType.Product && i.UserRoleLevel >= UserRoleLevel.User) > 0)
                return true;

            // Any User/PowerUser in the Public Product can view the Global/Public Contacts
            if (obj.Type == ContactVisibility.Public && info.AclList.Count(i => i.ACLType == ACLType.Product && i.UserRoleLevel >= UserRoleLevel.User && i.EntityId == obj.OwnerId) > 0)
                return true;

            // Private contacts are visible only to the login that owns them, and only if it holds
            // some product role of User or higher.
            if (obj.Type == ContactVisibility.Private && info.AclList.Count(i => i.ACLType == ACLType.Product && i.UserRoleLevel >= UserRoleLevel.User && obj.OwnerId == info.Id) > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Creating needs no particular contact: any Account or Product ACL at Admin level or
        /// higher allows it.
        /// </summary>
        public static bool CanCreateContact(this LoginInfo info)
        {
            if (info == null)
                return false;

            // Both Account and Product Admins can create/edit contacts
            if (info.AclList.Count(i => i.ACLType == ACLType.Account && i.UserRoleLevel >= UserRoleLevel.Admin) > 0)
                return true;

            if (info.AclList.Count(i => i.ACLType == ACLType.Product && i.UserRoleLevel >= UserRoleLevel.Admin) > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Editing needs a non-null receiver and a role of Admin or higher; the same rule applies
        /// to allowed senders below.
        /// </summary>
        public static bool IsFaxReceiverEditable(this UserRoleLevel role, FaxReceiver obj)
        {
            if (obj == null) return false;
            if (role >= UserRoleLevel.Admin) return true;
            return false;
        }
        public static bool IsAllowedSenderEditable(this UserRoleLevel role, AllowedSender obj)
        {
            if (obj == null) return false;
            if (role >= UserRoleLevel.Admin) return true;
            return false;
        }
        /// <summary>
        /// Every role except Disabled may view, including None, because only Disabled is excluded.
        /// </summary>
        public static bool IsFaxReceiverViewable(this UserRoleLevel role, FaxReceiver obj)
        {
            if (obj == null) return false;
            if (role != UserRoleLevel.Disabled) return true;
            return false;
        }
        public static bool IsAllowedSenderViewable(this UserRoleLevel role, AllowedSender obj)
        {
            if (obj == null) return false;
            if (role != UserRoleLevel.Disabled) return true;
            return false;
        }
        public static bool CanCreateFaxReceiverOrAllowedSender(this UserRoleLevel role)
        {
            if (role >= UserRoleLevel.Admin) return true;
            return false;
        }
        /// <summary>
        /// Uses equality, so only exactly Admin passes. Unlike the &gt;= checks above, any other
        /// level returns false, including levels that compare higher.
        /// </summary>
        public static bool CanEditFaxingInfo(this UserRoleLevel role)
        {
            if (role == UserRoleLevel.Admin)
                return true;

            return false;
        }

        /// <summary>
        /// With priorityCompany set, a non-empty company name wins. Otherwise the company name is
        /// used only when both personal names are empty, and it may itself be null or empty. Names
        /// join as "Ann Lee" by default or as "Lee, Ann" when firstThenLast is false, and Trim
        /// removes the outer space left by a missing name.
        /// </summary>
        public static string FullName(this Contact obj, bool priorityCompany = false, bool firstThenLast = true)
        {
            if (obj == null)
                return "";

            if (priorityCompany == true && !string.IsNullOrEmpty(obj.CompanyName))
                return obj.CompanyName;

            if (string.IsNullOrEmpty(obj.FirstName) && string.IsNullOrEmpty(obj.LastName))
                return obj.CompanyName;

            if (firstThenLast)
                return (obj.FirstName + " " + obj.LastName).Trim();
            else
                return (obj.LastName + ", " + obj.FirstName).Trim();
        }
        /// <summary>
        /// Applies the same rules as the Contact overload to a User.
        /// </summary>
        public static string FullName(this User obj, bool priorityCompany = false, bool firstThenLast = true)
        {
            if (obj == null)
                return "";

            if (priorityCompany == true && !string.IsNullOrEmpty(obj.CompanyName))
                return obj.CompanyName;

            if (string.IsNullOrEmpty(obj.FirstName) && string.IsNullOrEmpty(obj.LastName))
                return obj.CompanyName;

            if (firstThenLast)
                return (obj.FirstName + " " + obj.LastName).Trim();
            else
                return (obj.LastName + ", " + obj.FirstName).Trim();
        }
        /// <summary>
        /// The default order uses the contact's ToFullName, while last-first order reuses
        /// FullName(false, false) on the contact. An empty trimmed result becomes "(No Name) "
        /// followed by the user name, so callers always get some text.
        /// </summary>
        public static string FullName(this LoginInfo obj, bool firstThenLast = true)
        {
            var name = (firstThenLast ? obj.Contact.ToFullName() : obj.Contact.FullName(false, false) ?? "").Trim();
            if (string.IsNullOrEmpty(name))
                name = "(No Name) " + obj.UserName;

            return name;
        }

        /// <summary>
        /// Passes no id, so GetUsersRoleLevelFor takes the lowest Account ACL level. The login
        /// counts as an account admin only if every Account ACL it holds is Admin or higher.
        /// </summary>
        public static bool IsAccountAdmin(this LoginInfo obj)
        {
            return UserIsInRole(obj, UserRoleLevel.Admin, ACLType.Account);
        }
        /// <summary>
        /// Passes when the resolved level for the type, narrowed to one entity if an id is given,
        /// is at least the requested level.
        /// </summary>
        public static bool UserIsInRole(this LoginInfo obj, UserRoleLevel level, ACLType type = ACLType.Product, Guid? id = null)
        {
            return obj.GetUsersRoleLevelFor(type, id) >= level;
        }
        public static bool UserIsInRole(this LoginInfo obj, UserRoleLevel level, Product prod)
        {
            return obj.GetUsersRoleLevelFor(prod) >= level;
        }
        public static bool UserIsInRole(this LoginInfo obj, UserRoleLevel level, AccountInfo acct)
        {
            return obj.GetUsersRoleLevelFor(acct) >= level;
        }
        /// <summary>
        /// With an id, uses the first ACL of that type for that entity. Without one, it takes the
        /// lowest role level among all ACLs of the type; for example, entries of User and Admin
        /// give User. When nothing matches, it returns None.
        /// </summary>
        public static UserRoleLevel GetUsersRoleLevelFor(this LoginInfo obj, ACLType type = ACLType.Product, Guid? id = null)
        {
            LoginACL acl = null;
            if (id != null)
            {
                acl = obj.AclList.FirstOrDefault(i => i.EntityId == id && i.ACLType == type);
            }
            else
            {
                acl = obj.AclList.Where(i => i.ACLType == type).OrderBy(i => i.UserRoleLevel).FirstOrDefault();
            }

            if (acl == null)
                return UserRoleLevel.None;

            return acl.UserRoleLevel;
        }
        /// <summary>
        /// A null login returns None; otherwise the product's Id selects the Product ACL.
        /// </summary>
        public static UserRoleLevel GetUsersRoleLevelFor(this LoginInfo obj, Product prod)
        {
            if (obj == null)
                return UserRoleLevel.None;

            return obj.GetUsersRoleLevelFor(ACLType.Product, prod.Id);
        }
        public static UserRoleLevel GetUsersRoleLevelFor(this LoginInfo obj, AccountInfo acct)
        {
            return obj.GetUsersRoleLevelFor(ACLType.Account, acct.AccountId);
        }

        /// <summary>
        /// Starts from the products that ProfileManager returns for the type, ProductType.None by
        /// default, and keeps those where the login's level reaches minUserLevel. A product for
        /// which the login has no ACL resolves to None.
        /// </summary>
        public static List<Product> GetProductsBy(this LoginInfo obj, UserRoleLevel minUserLevel, ProductType type = ProductType.None)
        {
            var prods = AppState.ProfileManager.GetProductsBy(type);
            return prods.Where(i => obj.GetUsersRoleLevelFor(i) >= minUserLevel).ToList();
        }

        /// <summary>
        /// Returns null when no loaded login has the id; GetProduct below does the same for
        /// products.
        /// </summary>
        public static LoginInfo GetLogin(this SecurityManager secMgr, Guid id)
        {
            return secMgr.Logins.FirstOrDefault(i => i.Id == id);
        }
        public static Product GetProduct(this ProfileManager profMgr, Guid id)
        {
            return profMgr.Products.FirstOrDefault(i => i.Id == id);
        }

        public static List<LoginInfo> GetLoginsForProduct(this SecurityManager secMgr, Product p)
        {
            return secMgr.GetLoginsForProduct(p.Id);
        }
        /// <summary>
        /// Returns an empty list, not null, when the manager is null or the product is not loaded
        /// in ProfileManager. Otherwise it returns every login holding a Product ACL for that id,
        /// at any role level.
        /// </summary>
        public static List<LoginInfo> GetLoginsForProduct(this SecurityManager secMgr, Guid productId)
        {
            var list = new List<LoginInfo>();

            if (secMgr == null)
                return list;

            var prod = AppState.ProfileManager.Products.FirstOrDefault(i => i.Id == productId);
            if (prod == null)
                return list;

            return secMgr.Logins.Where(i => i.GetAclFor(productId, ACLType.Product) != null).ToList();
        }

        /// <summary>
        /// Without a type, returns the first ACL whose entity id matches, regardless of its ACL
        /// type.
        /// </summary>
        public static LoginACL GetAclFor(this LoginInfo obj, Guid objId, ACLType? type = null)
        {
            if (type.HasValue)
                return obj.AclList.FirstOrDefault(i => i.EntityId == objId && i.ACLType == type.Value);
            else
                return obj.AclList.FirstOrDefault(i => i.EntityId == objId);
        }

        /// <summary>
        /// Filters the shared permission list by login id; the Product overload below filters it by
        /// product id.
        /// </summary>
        public static List<AclItem> GetAclItems(this LoginInfo obj)
        {
            return AppState.SecurityManager.Permissions.Where(i => i.Login.Id == obj.Id).ToList();
        }
        public static List<AclItem> GetAclItems(this Product obj)
        {
            return AppState.SecurityManager.Permissions.Where(i => i.Product.Id == obj.Id).ToList();
        }

        /// <summary>
        /// Returns null for ACLs that are not Product ACLs and for entity ids with no loaded
        /// product.
        /// </summary>
        public static Product GetProduct(this LoginACL obj)
        {
            if (obj == null) return null;
            if (obj.ACLType != ACLType.Product) return null;

            return AppState.ProfileManager.Products.FirstOrDefault(i => i.Id == obj.EntityId);
        }

        /// <summary>
        /// Resolves the ACL's LoginId against the loaded logins and returns null when the ACL or
        /// its LoginId is absent.
        /// </summary>
        public static LoginInfo GetLoginInfo(this LoginACL obj)
        {
            if (obj == null) return null;
            if (obj.LoginId == null) return null;

            return AppState.SecurityManager.Logins.FirstOrDefault(i => i.Id == obj.LoginId);
        }

        /// <summary>
        /// Only the single loaded account can be resolved; an Account ACL for any other id returns
        /// null.
        /// </summary>
        public static AccountInfo GetAccount(this LoginACL obj)
        {
            if (obj == null) return null;
            if (obj.ACLType != ACLType.Account) return null;

            if (AppState.ProfileManager.Account.AccountId == obj.EntityId)
                return AppState.ProfileManager.Account;

            return null;
        }

        /// <summary>
        /// Merges detail into obj in place and returns the same instance. Detail, FaxHeader, Name
        /// and the inbound and outbound fields are filled only where obj has null, so values
        /// already on obj win. Hydration data, quantities, product state, the expiration flag and
        /// the time zone are always taken from detailedObj.
        /// </summary>
        public static Product GetMergedProduct(this Product obj, Product detailedObj)
        {
            if (obj.Detail == null && detailedObj.Detail != null)
                obj.Detail = detailedObj.Detail;

            if (obj.FaxHeader == null && detailedObj.FaxHeader != null)
                obj.FaxHeader = detailedObj.FaxHeader;

            obj.HydrationFlag = detailedObj.HydrationFlag;
            obj.HydrationUTC = detailedObj.HydrationUTC;

            if (obj.InboundCSID == null && detailedObj.InboundCSID != null)
                obj.InboundCSID = detailedObj.InboundCSID;

            if (obj.InboundNumber == null && detailedObj.InboundNumber != null)
                obj.InboundNumber = detailedObj.InboundNumber;

            if (obj.Name == null && detailedObj.Name != null)
                obj.Name = detailedObj.Name;

            if (obj.OutboundANI == null && detailedObj.OutboundANI != null)
                obj.OutboundANI = detailedObj.OutboundANI;

            if (obj.OutboundCSID == null && detailedObj.OutboundCSID != null)
                obj.OutboundCSID = detailedObj.OutboundCSID;

            obj.PeriodicQuantity = detailedObj.PeriodicQuantity;
            obj.ProductState = detailedObj.ProductState;
            obj.QuantityInbound = detailedObj.QuantityInbound;
            obj.QuantityOutbound = detailedObj.QuantityOutbound;
            obj.RequiresTimeExpiration = detailedObj.RequiresTimeExpiration;
            obj.TimeZone = detailedObj.TimeZone;

            return obj;
        }
    }
}
