// Part of the stand-in for the outside fax SDK (WF.SDK).
using System.Collections.Generic;
using WF.SDK.Models;

namespace WF.SDK.Mgt
{
    /// <summary>
    /// The account's logins and their access. The calls that change a login answer with the
    /// login as the service now holds it. See RestClient.cs for the wire protocol.
    /// </summary>
    public static class SecurityInterface
    {
        public static string RestUrlTemplate { get; set; }

        public static ApiResult<List<LoginInfo>> GetLogins(string username, string password)
        {
            return RestClient.Call<List<LoginInfo>>(RestUrlTemplate, "GetLogins", new { username, password });
        }

        public static ApiResult<LoginInfo> CreateLogin(string username, string password, LoginInfo login)
        {
            return RestClient.Call<LoginInfo>(RestUrlTemplate, "CreateLogin", new { username, password, login });
        }

        public static ApiResult<LoginInfo> SetLogin(string username, string password, LoginInfo login)
        {
            return RestClient.Call<LoginInfo>(RestUrlTemplate, "SetLogin", new { username, password, login });
        }

        public static ApiResult<bool> DeleteLogin(string username, string password, LoginInfo login)
        {
            return RestClient.Call<bool>(RestUrlTemplate, "DeleteLogin", new { username, password, login });
        }

        /// <summary>
        /// Adds the entry to the login acl.LoginId.
        /// </summary>
        public static ApiResult<LoginInfo> CreateAcl(string username, string password, LoginACL acl)
        {
            return RestClient.Call<LoginInfo>(RestUrlTemplate, "CreateAcl", new { username, password, acl });
        }

        public static ApiResult<LoginInfo> DeleteAcl(string username, string password, LoginACL acl)
        {
            return RestClient.Call<LoginInfo>(RestUrlTemplate, "DeleteAcl", new { username, password, acl });
        }

        /// <summary>
        /// Changes the calling login's own password.
        /// </summary>
        public static ApiResult<bool> SetMyPassword(string username, string password, string newPassword)
        {
            return RestClient.Call<bool>(RestUrlTemplate, "SetMyPassword", new { username, password, newPassword });
        }

        /// <summary>
        /// Sets login.UserName's password to login.PassWord.
        /// </summary>
        public static ApiResult<bool> SetUsersPassword(string username, string password, LoginInfo login)
        {
            return RestClient.Call<bool>(RestUrlTemplate, "SetUsersPassword", new { username, password, login });
        }
    }
}
