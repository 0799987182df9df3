/*
 * Wraps the account and profile calls of the fax service, caching the account and the product list
 * after their first read with the application's stored credentials. Each cache has its own lock,
 * so concurrent first reads fetch only once, and FlushCache empties both so the next read fetches
 * again. The receiver, sender and info methods call the service directly and return its Result
 * without touching either cache.
 */
using System.Collections.Generic;
using System.Linq;
using WF.SDK.Mgt;
using WF.SDK.Fax;
using WF.SDK.Models;

using WF.SDK.Common;

namespace SELVILOR.Printer
{
    public class ProfileManager
    {
        private object syncAcct = new object();
        private AccountInfo _account = null;
        /// <summary>
        /// The service's Result is cached as returned; if it is null, the next read calls the
        /// service again.
        /// </summary>
        public AccountInfo Account
        {
            get
            {
                lock (syncAcct)
                {
                    if (_account == null)
                    {
                        _account = FaxInterface.GetAccountInfo(AppState.AppAuth.User, AppState.AppAuth.Pass).Result;
                    }//end-if (_account == null)
                    return _account;
                }//end-lock lock (syncAcct)
            }//end-get
        }//end-property Account

        private object syncProd = new object();
        private List<Product> _products = null;
        /// <summary>
        /// Fax-to-email products need one more call each for their detail, which GetMergedProduct
        /// folds into the listed item; other types are added as listed.
        /// </summary>
        public List<Product> Products
        {
            get
            {
                lock (syncProd)
                {
                    if (_products == null)
                    {
                        var products = new List<Product>();
                        // One call for the list plus one per FaxToEmail item, so a list with 3
                        // such products makes 4 service calls on a cold cache.
                        var items = FaxInterface.GetProductList(AppState.AppAuth.User, AppState.AppAuth.Pass).Result;
                        foreach (var item in items)
                        {
                            if (item.ProductType == ProductType.FaxToEmail)
                            {
                                //Need to add F2E stuff to the list
                                Product f2eProd = FaxInterface.GetF2EProductDetail(AppState.AppAuth.User, AppState.AppAuth.Pass, item.Id).Result;
                                products.Add(item.GetMergedProduct(f2eProd));
                            }
                            else
                            {
                                products.Add(item);
                            }//end-if (item.ProductType == ProductType.FaxToEmail)
                        }//end-foreach (var item in items)
                        // Cached only when complete, so a failed read fetches again next time.
                        _products = products;
                    }//end-if (_products == null)
                    return _products;
                }//end-lock
            }//end-get
        }//end-property Products

        /// <summary>
        /// Filters the cached list, so the first read may trigger the full product fetch.
        /// </summary>
        public List<Product> F2EProducts
        {
            get
            {
                return GetProductsBy(ProductType.FaxToEmail);
            }//end-get
        }//end-property F2EProducts


        /// <summary>
        /// ProductType.None acts as a wildcard: GetProductsBy(None) returns every cached product,
        /// any other type only its matches. Each call builds a new list, so adding to or removing
        /// from it leaves the cache alone.
        /// </summary>
        public List<Product> GetProductsBy(ProductType type)
        {
            return Products.Where(i => i.ProductType == type || type == WF.SDK.Models.ProductType.None).ToList();
        }//end-method GetProductsBy

        public List<FaxDest> GetFaxRecievers(string username, string password, System.Guid productId)
        {
            var res = ProfileInterface.GetFaxDestinations(username, password, productId);
            return res.Result;
        }//end-method GetFaxRecievers

        public bool SetFaxRecievers(string username, string password, System.Guid productId, List<FaxDest> receivers)
        {
            var res = ProfileInterface.SetFaxDestinations(username, password, productId, receivers);
            return res.Result;
        }//end-method SetFaxRecievers

        /// <summary>
        /// Removes the receiver from the caller's list in place before sending the rest, so the
        /// caller's list changes even if the service call fails; Remove drops only the first Equals
        /// match, and if none matches the list is sent unchanged.
        /// </summary>
        public bool DeleteFaxReciever(string username, string password, System.Guid productId, List<FaxDest> receivers, FaxDest receiver)
        {
            receivers.Remove(receiver);
            return SetFaxRecievers(username, password, productId, receivers);
        }//end-method DeleteFaxReciever

        public bool CheckAllowedSender(string sender)
        {
            var res = ProfileInterface.CheckAllowedSender(sender);
            return res.Result;
        }//end-method CheckAllowedSender

        public bool SetProductFaxingInfo(string username, string password, Product prod)
        {
            var res = ProfileInterface.SetProductInfo(username, password, prod);
            return res.Result;
        }//end-method SetProductFaxingInfo

        public bool SetAccountInfo(string username, string password, AccountInfo acct)
        {
            var res = ProfileInterface.SetAccountInfo(username, password, acct);
            return res.Result;
        }//end-method SetAccountInfo

        /// <summary>
        /// Takes each lock in turn, so a fetch already in progress finishes before its cache is
        /// cleared.
        /// </summary>
        public void FlushCache()
        {
            lock (syncAcct)
            {
                _account = null;
            }
            lock (syncProd)
            {
                _products = null;
            }
        }//end-method FlushCache
    }//end-class ProfileManager
}//end-namespace WF.Printer
