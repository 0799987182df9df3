// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Collections.Generic;
using WF.SDK.Models;

namespace WF.SDK.Mgt
{
    /// <summary>
    /// Account and product settings. See RestClient.cs for the wire protocol.
    /// </summary>
    public static class ProfileInterface
    {
        public static string RestUrlTemplate { get; set; }

        /// <summary>
        /// Where the product's inbound faxes go.
        /// </summary>
        public static ApiResult<List<FaxDest>> GetFaxDestinations(string username, string password, Guid productId)
        {
            return RestClient.Call<List<FaxDest>>(RestUrlTemplate, "GetFaxDestinations", new { username, password, productId });
        }

        /// <summary>
        /// Replaces the product's destinations with destinations.
        /// </summary>
        public static ApiResult<bool> SetFaxDestinations(string username, string password, Guid productId, List<FaxDest> destinations)
        {
            return RestClient.Call<bool>(RestUrlTemplate, "SetFaxDestinations", new { username, password, productId, destinations });
        }

        /// <summary>
        /// Whether sender may send faxes by email.
        /// </summary>
        public static ApiResult<bool> CheckAllowedSender(string sender)
        {
            return RestClient.Call<bool>(RestUrlTemplate, "CheckAllowedSender", new { sender });
        }

        public static ApiResult<bool> SetProductInfo(string username, string password, Product product)
        {
            return RestClient.Call<bool>(RestUrlTemplate, "SetProductInfo", new { username, password, product });
        }

        public static ApiResult<bool> SetAccountInfo(string username, string password, AccountInfo account)
        {
            return RestClient.Call<bool>(RestUrlTemplate, "SetAccountInfo", new { username, password, account });
        }
    }
}
