// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Collections.Generic;
using WF.SDK.Models;

namespace WF.SDK.Mgt
{
    /// <summary>
    /// The account's contacts. See RestClient.cs for the wire protocol.
    /// </summary>
    public static class ContactInterface
    {
        public static string RestUrlTemplate { get; set; }

        /// <summary>
        /// Every contact the login may see.
        /// </summary>
        public static ApiResult<List<Contact>> GetContactList(string username, string password)
        {
            return RestClient.Call<List<Contact>>(RestUrlTemplate, "GetContactList", new { username, password });
        }

        /// <summary>
        /// Adds the contact, or updates the one with its Id. productId, when given, is the
        /// product a new Public contact belongs to.
        /// </summary>
        public static ApiResult<bool> SaveContact(string username, string password, Contact contact, Guid? productId)
        {
            return RestClient.Call<bool>(RestUrlTemplate, "SaveContact", new { username, password, contact, productId });
        }

        public static ApiResult<bool> DeleteContact(string username, string password, Contact contact)
        {
            return RestClient.Call<bool>(RestUrlTemplate, "DeleteContact", new { username, password, contact });
        }
    }
}
