// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Collections.Generic;

namespace WF.SDK.Models
{
    /// <summary>
    /// A login of the account, with its person details and its access-control entries.
    /// </summary>
    public class LoginInfo
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public User Contact { get; set; } = new User();
        public List<LoginACL> AclList { get; set; } = new List<LoginACL>();
    }

    /// <summary>
    /// Grants a login a role on an account or a product (EntityId). An inherited entry comes from
    /// the entry SrcAclId, for instance the account's.
    /// </summary>
    public class LoginACL
    {
        public Guid? LoginId { get; set; }
        public ACLType ACLType { get; set; }
        public Guid EntityId { get; set; }
        public UserRoleLevel UserRoleLevel { get; set; }
        public bool Inherited { get; set; }
        public Guid? SrcAclId { get; set; }
    }

    /// <summary>
    /// The person behind a login.
    /// </summary>
    public class User
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
    }

    public class AccountInfo
    {
        public Guid AccountId { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
    }

    /// <summary>
    /// A fax number of the account and its settings.
    /// </summary>
    public class Product
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ProductType ProductType { get; set; }
        public string Detail { get; set; }
        public string FaxHeader { get; set; }
        public string InboundCSID { get; set; }
        public string InboundNumber { get; set; }
        public string OutboundANI { get; set; }
        public string OutboundCSID { get; set; }
        public Guid DefaultCoverPageId { get; set; }
        public bool HydrationFlag { get; set; }
        public DateTime? HydrationUTC { get; set; }
        public int PeriodicQuantity { get; set; }
        public string ProductState { get; set; }
        public int QuantityInbound { get; set; }
        public int QuantityOutbound { get; set; }
        public bool RequiresTimeExpiration { get; set; }
        public string TimeZone { get; set; }
    }

    /// <summary>
    /// An address-book entry. OwnerId is the login (Private), the product (Public) or the
    /// account (Global) that owns it.
    /// </summary>
    public class Contact
    {
        public Guid Id { get; set; }
        public Guid OwnerId { get; set; }
        public ContactVisibility Type { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
    }
}
