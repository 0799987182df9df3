/*
 * Wraps one LoginACL entry with the login and product it concerns, and exposes the entry's role
 * level, inherited flag and a display string built from them. The ACL is held privately and handed
 * back whole only through GetAcl.
 */
using WF.SDK.Common;
using WF.SDK.Models;
using System;

namespace SELVILOR.Printer
{
    public class AclItem
    {
        public enum AspectType
        {
            User,
            Product
        }
        /// <summary>
        /// Assigned a new Guid per instance, so two items built from the same ACL still get
        /// different ids.
        /// </summary>
        public Guid LocalId = Guid.NewGuid();
        public LoginInfo Login;
        public Product Product;
        public AclItem.AspectType Aspect { get; set; }

        private LoginACL _acl;
        public AclItem(LoginInfo login, LoginACL acl, Product target, AclItem.AspectType aspect = AspectType.Product)
        {
            Aspect = aspect;
            Login = login;
            _acl = acl;
            Product = target;
        }

        public string AccessDescription
        {
            get
            {
                var description = UserRoleLevel.ToDisplayName();
                // Inherited entries get the suffix appended to the role's display name, so the
                // text marks the entry as read only.
                if (IsInherited)
                    description += " (Inherited - Read Only)";
                return description;
            }
        }
        public UserRoleLevel UserRoleLevel { get { return _acl.UserRoleLevel; } }
        public bool IsInherited { get { return _acl.Inherited; } }
        public AccountInfo InheritedSource
        {
            get
            {
                // Returns the signed-in profile's account only when its AccountId equals the ACL's
                // SrcAclId; any other source yields null, even for an inherited entry.
                var accountId = AppState.ProfileManager.Account.AccountId;
                if (accountId == _acl.SrcAclId)
                    return AppState.ProfileManager.Account;
                else
                    return null;
            }
        }

        public LoginACL GetAcl()
        {
            return _acl;
        }

    }
}
