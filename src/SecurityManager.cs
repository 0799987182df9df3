using System.Collections.Generic;
using System.Linq;
using WF.SDK.Mgt;
using WF.SDK.Models;

using WF.SDK.Common;

namespace SELVILOR.Printer
{
    /// <summary>
    /// Caches logins and the permissions derived from them. The mutating methods update both caches
    /// only after the service reports success.
    /// </summary>
    public class SecurityManager
    {
        private object syncLogins = new object();
        private List<LoginInfo> _loginInfos = null;
        public List<LoginInfo> Logins
        {
            get
            {
                lock (syncLogins)
                {
                    if (_loginInfos == null)
                    {
                        // Loaded once under the lock. Logins stays cached until FlushCache.
                        _loginInfos = WF.SDK.Mgt.SecurityInterface.GetLogins(AppState.AppAuth.User, AppState.AppAuth.Pass).Result;
                    }//end-if (_loginInfos == null)
                    return _loginInfos;
                }//end-lock (syncLogins)
            }//end-get
        }//end-property Logins

        private List<AclItem> _permissions = null;
        public List<AclItem> Permissions
        {
            get
            {
                if (_permissions == null)
                {
                    _permissions = new List<AclItem>();
                    // Permissions here returns the list assigned just above, so the getter does
                    // not recurse.
                    foreach (var info in Logins)
                    {
                        // Each login contributes one item per ACL entry whose product can be
                        // resolved.
                        Permissions.AddRange(CreatePermissions(info));
                    }//end-foreach (var info in Logins)
                }//end-if (_permissions == null)
                return _permissions;
            }//end-get
        }//end-property Permissions

        private List<AclItem> RemovePermissions(LoginInfo login)
        {
            // Matches by login Id and returns the removed items.
            var results = Permissions.Where(i => i.Login.Id == login.Id).ToList();
            Permissions.RemoveAll(i => i.Login.Id == login.Id);
            return results;
        }//end-method RemovePermissions

        private List<AclItem> CreatePermissions(LoginInfo login)
        {
            var lst = new List<AclItem>();
            foreach (var item in login.AclList)
            {
                //Get the product for this ACL item.  If not found, skip it.
                var prod = item.GetProduct();
                // ACL entries with no resolvable product are dropped, so a login can show fewer
                // permissions than ACL entries.
                if (prod == null) continue;
                //Create the item
                var acl = new AclItem(login, item, prod, AclItem.AspectType.Product);
                lst.Add(acl);
            }//end-foreach (var item in login.AclList)
            return lst;
        }//end-method CreatePermissions

        public ApiResult<LoginInfo> CreateLogin(LoginInfo login)
        {
            var res = SecurityInterface.CreateLogin(AppState.AppAuth.User, AppState.AppAuth.Pass, login);
            if (res.Success)
            {
                // Only caches already read are updated. One not read yet is fetched with the new
                // login on its first read.
                _loginInfos?.Add(res.Result);
                _permissions?.AddRange(CreatePermissions(res.Result));
            }//end-if (res.Success)
            return res;
        }//end-method CreateLogin

        public ApiResult<LoginInfo> SaveLogin(LoginInfo login)
        {
            var res = SecurityInterface.SetLogin(AppState.AppAuth.User, AppState.AppAuth.Pass, login);
            if (res.Success)
            {
                // The cached entry with this Id is removed and the server's copy is appended, so
                // the saved login moves to the end of the list.
                var info = this.GetLogin(login.Id);
                //Remove the old login item
                _loginInfos.Remove(info);
                //Now add the new one back
                _loginInfos.Add(res.Result);
                //Now remove old permissions for login and add new ones
                RemovePermissions(info);
                // Permissions are rebuilt from the returned login, not from the one passed in.
                _permissions.AddRange(CreatePermissions(res.Result));
            }//end-if (res.Success)
            return res;
        }//end-method SaveLogin

        public ApiResult<bool> DeleteLogin(LoginInfo login)
        {
            var res = SecurityInterface.DeleteLogin(AppState.AppAuth.User, AppState.AppAuth.Pass, login);
            if (res.Success)
            {
                var info = this.GetLogin(login.Id);
                //Remove the old login item
                _loginInfos.Remove(info);
                //Now remove old permissions for login
                RemovePermissions(login);
            }//end-if (res.Success)
            return res;
        }//end-method DeleteLogin

        public ApiResult<LoginInfo> CreateAcl(LoginACL acl)
        {
            var res = SecurityInterface.CreateAcl(AppState.AppAuth.User, AppState.AppAuth.Pass, acl);
            if (res.Success)
            {
                // Only product ACLs refresh the cache. Other ACL types leave the cached login as
                // it was.
                if (acl.ACLType == ACLType.Product)
                {
                    //Remove from the list and add new one back
                    var login = this.GetLogin(acl.LoginId.Value);
                    var prod = AppState.ProfileManager.GetProduct(acl.EntityId);
                    _loginInfos.Remove(login);
                    _loginInfos.Add(res.Result);
                    RemovePermissions(res.Result);
                    _permissions.AddRange(CreatePermissions(res.Result));
                }//end-if (acl.ACLType == ACLType.Product)
            }//end-if (res.Success)
            return res;
        }//end-method CreateAcl

        public ApiResult<LoginInfo> DeleteAcl(LoginACL acl)
        {
            var res = SecurityInterface.DeleteAcl(AppState.AppAuth.User, AppState.AppAuth.Pass, acl);
            if (res.Success)
            {
                //Remove from the list and add new one back
                if (acl.ACLType == ACLType.Product)
                {
                    var login = this.GetLogin(acl.LoginId.Value);
                    var prod = AppState.ProfileManager.GetProduct(acl.EntityId);
                    _loginInfos.Remove(login);
                    _loginInfos.Add(res.Result);
                    RemovePermissions(res.Result);
                    _permissions.AddRange(CreatePermissions(res.Result));
                }//end-if (acl.ACLType == ACLType.Product)
            }//end-if (res.Success)
            return res;
        }//end-method DeleteAcl

        public bool SetMyPassword(string newPassword)
        {
            var res = SecurityInterface.SetMyPassword(AppState.AppAuth.User, AppState.AppAuth.Pass, newPassword);
            if (res.Success)
            {
                // Later calls will authenticate with the new password.
                AppState.AppAuth.Pass = newPassword;
            }//end-if (res.Success)
            return res.Result;
        }//end-method SetMyPassword

        public bool SetUsersPassword(LoginInfo info)
        {
            var res = SecurityInterface.SetUsersPassword(AppState.AppAuth.User, AppState.AppAuth.Pass, info);
            if (res.Success)
            {
                // When the changed user is the signed-in one, the stored password is updated as
                // well.
                if (AppState.AppAuth.User == info.UserName)
                {
                    AppState.AppAuth.Pass = info.PassWord;
                }//end-if (AppState.AppAuth.User == info.UserName)
            }//end-if (res.Success)
            return res.Result;
        }//end-method SetUsersPassword

        public void FlushCache()
        {
            lock (syncLogins)
            {
                _loginInfos = null;
                _permissions = null;
            }
        }//end-method FlushCache
    }//end-class SecurityManager
}//end-namespace WF.Printer
