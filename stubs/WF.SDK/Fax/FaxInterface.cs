// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Collections.Generic;
using System.IO;
using WF.SDK.Models;

namespace WF.SDK.Fax
{
    /// <summary>
    /// Sending faxes and what it needs. Each method is one call to the service; see RestClient.cs
    /// for the wire protocol (the JSON keys are the parameter names).
    /// </summary>
    public static class FaxInterface
    {
        /// <summary>
        /// Names the calling program to the service (header X-App-Source).
        /// </summary>
        public static string AppSource { get; set; }

        /// <summary>
        /// For instance "https://host/REST/{0}/json"; {0} is the method name.
        /// </summary>
        public static string RestUrlTemplate { get; set; }

        private static ApiResult<T> Call<T>(string method, object args)
        {
            return RestClient.Call<T>(RestUrlTemplate, method, args, AppSource);
        }

        /// <summary>
        /// Checks the service answers; Result echoes pingStr.
        /// </summary>
        public static ApiResult<string> Ping(string pingStr)
        {
            return Call<string>("Ping", new { pingStr });
        }

        /// <summary>
        /// Checks the credentials and, when productId is given, that the login may use that
        /// product.
        /// </summary>
        public static ApiResult<bool> Authenticate(string username, string password, Guid? productId)
        {
            return Call<bool>("Authenticate", new { username, password, productId });
        }

        public static ApiResult<LoginInfo> GetLoginInfo(string username, string password)
        {
            return Call<LoginInfo>("GetLoginInfo", new { username, password });
        }

        /// <summary>
        /// The products the login may use; only those of productType when it is given.
        /// </summary>
        public static ApiResult<List<Product>> GetProductList(string username, string password, ProductType? productType = null)
        {
            return Call<List<Product>>("GetProductList", new { username, password, productType });
        }

        /// <summary>
        /// The full settings of a fax-to-email product.
        /// </summary>
        public static ApiResult<Product> GetF2EProductDetail(string username, string password, Guid productId)
        {
            return Call<Product>("GetF2EProductDetail", new { username, password, productId });
        }

        public static ApiResult<AccountInfo> GetAccountInfo(string username, string password)
        {
            return Call<AccountInfo>("GetAccountInfo", new { username, password });
        }

        /// <summary>
        /// Converts a document to fax pages, one file per page in the given format. quality is a
        /// FaxQuality name ("Fine" or "Normal").
        /// </summary>
        public static ApiResult<FaxFileInfo> ConvertToFaxDocument(string username, string password, FileDetail file, string quality, FileFormat format)
        {
            return Call<FaxFileInfo>("ConvertToFaxDocument", new { username, password, file, quality, format });
        }

        /// <summary>
        /// Sends the files as one fax to each number, from the product; recipientNames go with
        /// numbers by position. sendAtUtc null sends now. Result is the job's id. The files are
        /// read here and sent as FileDetail objects, like the other overload.
        /// </summary>
        public static ApiResult<string> SendFax(string username, string password, Guid productId, List<string> numbers, List<string> files, string csid, string ani, DateTime? sendAtUtc, string quality, string jobName, string header, string billingCode, string feedbackEmail, List<string> recipientNames, Dictionary<string, string> parameters)
        {
            var details = new List<FileDetail>();
            try
            {
                foreach (var path in files ?? new List<string>())
                {
                    var contents = File.ReadAllBytes(path);
                    details.Add(new FileDetail { Filename = Path.GetFileName(path), FileContents = contents, ContentLength = contents.Length });
                }
            }
            catch (Exception ex)
            {
                return new ApiResult<string>(false, "SendFax: cannot read a file to send: " + ex.Message);
            }
            return SendFax(username, password, productId, numbers, details, csid, ani, sendAtUtc, quality, jobName, header, billingCode, feedbackEmail, recipientNames, parameters);
        }

        public static ApiResult<string> SendFax(string username, string password, Guid productId, List<string> numbers, List<FileDetail> files, string csid, string ani, DateTime? sendAtUtc, string quality, string jobName, string header, string billingCode, string feedbackEmail, List<string> recipientNames, Dictionary<string, string> parameters)
        {
            return Call<string>("SendFax", new { username, password, productId, numbers, files, csid, ani, sendAtUtc, quality, jobName, header, billingCode, feedbackEmail, recipientNames, parameters });
        }

        public static ApiResult<List<FaxCoverPage>> GetFaxCoverPages(string username, string password, Guid productId)
        {
            return Call<List<FaxCoverPage>>("GetFaxCoverPages", new { username, password, productId });
        }

        /// <summary>
        /// A page (numbered from 1, pageCount contacts long) of the contacts the login may send
        /// to from the product, whose names, company, fax or email contain searchString (null: all)
        /// and whose visibility is in filter (null: any).
        /// </summary>
        public static ApiResult<Page<Contact>> SearchContactList_ForSend(string username, string password, Guid productId, int page, int pageCount, string searchString, List<ContactVisibility> filter)
        {
            return Call<Page<Contact>>("SearchContactList_ForSend", new { username, password, productId, page, pageCount, searchString, filter });
        }
    }
}
