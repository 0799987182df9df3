/*
 * Wraps calls to the fax SDK's FaxInterface and SetupInterface, filling in the credentials and
 * product held in AppState.AppAuth and writing each outcome to the debug log. Failures become
 * plain results: false, a Failed document, an empty list, a default object or null. The static
 * constructor copies AppState.RestUrlTemplate into FaxInterface before any method here runs, and
 * ResetEndpoint repeats that copy after changing the endpoint. Methods that send, convert or list
 * data read AppAuth's User, Pass, ProdId and CurrentProduct directly, so AppAuth must already have
 * been filled by a successful startup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using WF.SDK.Common;
using WF.SDK.Fax;
using WF.SDK.Mgt;
using WF.SDK.Models;

namespace SELVILOR.Printer
{
    public static class ApiHelper
    {
        /// <summary>
        /// Runs once, before the first use of any member, so every FaxInterface call routed through
        /// this class uses the configured URL template.
        /// </summary>
        static ApiHelper()
        {
            FaxInterface.RestUrlTemplate = AppState.RestUrlTemplate;
        }

        public static void ResetEndpoint(string newEp)
        {
            AppState.APIEndpoint = newEp;
            // The template is copied again after APIEndpoint changes so FaxInterface uses whatever
            // AppState.RestUrlTemplate yields for the new endpoint; setting only the endpoint
            // would leave FaxInterface's stored template unchanged.
            FaxInterface.RestUrlTemplate = AppState.RestUrlTemplate;
        }

        public static ApiResult<string> Ping(string pingStr)
        {
            ApiResult<string> pingResult = null;
            // A thrown exception becomes a failed ApiResult holding the exception message, so
            // callers test Success instead of catching.
            try
            {
                pingResult = FaxInterface.Ping(pingStr);
            }
            catch (Exception ex)
            {
                pingResult = new ApiResult<string>(false, ex.Message);
            }
            if (pingResult.Success)
                AppState.Debug_WriteLine("ApiHelper.Ping() returned: success.");
            else
                AppState.Debug_WriteLine("ApiHelper.Ping() returned: " + pingResult.ErrorString);
            return pingResult;
        }

        public static bool Authenticate(string user, string pass)
        {
            bool success = false;
            // The literal "none", in any letter case, counts as a missing credential: with user
            // "NONE" the method returns false without calling the service.
            if (user.ToLower() != "none" && pass.ToLower() != "none")
            {
                var result = FaxInterface.Authenticate(user, pass, null);
                success = result.Success;
            }
            else
                success = false;

            AppState.Debug_WriteLine("ApiHelper.Authenticate() returned: " + success.ToString());
            return success;
        }

        public static bool AuthenticateWithProduct(string user, string pass, Guid prodId)
        {
            bool success = false;
            // Same rule as Authenticate, and a Guid.Empty product id also fails locally without a
            // network call.
            if (user.ToLower() != "none" && pass.ToLower() != "none" && prodId != Guid.Empty)
            {
                var result = FaxInterface.Authenticate(user, pass, prodId);
                success = result.Success;
            }
            else
                success = false;

            AppState.Debug_WriteLine("ApiHelper.AuthenticateWithProduct() returned: " + success.ToString());
            return success;
        }

        public static Doc LoadLocalFile(Doc doc, FileFormat format = FileFormat.Tiff)
        {
            AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Processing " + doc.DocName);
            // The whole source file is read into memory and sent for conversion under the stored
            // credentials and AppState.FaxQuality; the passed Doc is updated in place and the same
            // instance returned.
            var contents = System.IO.File.ReadAllBytes(doc.SourceDocPath);
            FileDetail file = new FileDetail() { FileContents = contents, Filename = doc.DocName };

            var loadResult = FaxInterface.ConvertToFaxDocument(AppState.AppAuth.User, AppState.AppAuth.Pass, file, AppState.FaxQuality, format);
            if (loadResult.Success)
            {
                // On success the converted result is loaded into the doc, marked as coming from
                // the local file system, then processed into AppState.TempDirectory; on failure
                // only the status changes.
                doc.Load(loadResult.Result, format, DocumentSource.LocalFileSystem);
                Doc.ProcessDocFile(doc, AppState.TempDirectory);
            }
            else
                doc.DocumentStatus = DocumentStatus.Failed;
            AppState.Debug_WriteLine("ApiHelper.LoadLocalFile() returned: " + doc.DocumentStatus);
            return doc;
        }

        public static Doc LoadCoverPage(Doc doc, FaxCoverPage coverPage, FileFormat format = FileFormat.Tiff)
        {
            var file = coverPage.ToFileDetail();
            var loadResult = FaxInterface.ConvertToFaxDocument(AppState.AppAuth.User, AppState.AppAuth.Pass, file, AppState.FaxQuality, format);
            if (loadResult.Success)
            {
                // Unlike LoadLocalFile, the doc keeps its existing DocumentSource, and a failed
                // conversion leaves the doc as it was.
                doc.Load(loadResult.Result, format, doc.DocumentSource);
                Doc.ProcessDocFile(doc, AppState.TempDirectory);
            }
            AppState.Debug_WriteLine("ApiHelper.LoadCoverPage() returned: " + doc.DocumentStatus);
            return doc;
        }

        public static ApiResult<string> SendFax(List<string> files, List<string> numbers, List<string> names, string jobName = "", string header = "", string billingCode = "", string feedbackEmail = "", Dictionary<string, string> extraParams = null)
        {
            // Quality is set to "Fine" here rather than taken from AppState.FaxQuality, and CSID
            // and ANI come from CurrentProduct, which must be non-null for this line to run; names
            // are passed as the recipient names for numbers.
            var sendResult = FaxInterface.SendFax(AppState.AppAuth.User, AppState.AppAuth.Pass, AppState.AppAuth.ProdId, numbers, files, AppState.AppAuth.CurrentProduct.OutboundCSID, AppState.AppAuth.CurrentProduct.OutboundANI, null, quality: "Fine", jobName: jobName, header: header, billingCode: billingCode, feedbackEmail: feedbackEmail, recipientNames: names, parameters: extraParams);
            if (sendResult.Success)
                AppState.Debug_WriteLine("ApiHelper.SendFax() returned: success.");
            else
                AppState.Debug_WriteLine("ApiHelper.SendFax() returned: " + sendResult.ErrorString);
            return sendResult;
        }

        public static ApiResult<string> SendFax(List<FileDetail> files, List<string> numbers, List<string> names, string jobName = "", string header = "", string billingCode = "", string feedbackEmail = "", System.Collections.Generic.Dictionary<string, string> extraParams = null)
        {
            // Same call as the overload above, but with FileDetail objects instead of strings for
            // the files.
            var sendResult = FaxInterface.SendFax(AppState.AppAuth.User, AppState.AppAuth.Pass, AppState.AppAuth.ProdId, numbers, files, AppState.AppAuth.CurrentProduct.OutboundCSID, AppState.AppAuth.CurrentProduct.OutboundANI, null, quality: "Fine", jobName: jobName, header: header, billingCode: billingCode, feedbackEmail: feedbackEmail, recipientNames: names, parameters: extraParams);
            if (sendResult.Success)
                AppState.Debug_WriteLine("ApiHelper.SendFax() returned: success.");
            else
                AppState.Debug_WriteLine("ApiHelper.SendFax() returned: " + sendResult.ErrorString);
            return sendResult;
        }

        public static List<FaxCoverPage> GetCoverPages()
        {
            var result = FaxInterface.GetFaxCoverPages(AppState.AppAuth.User, AppState.AppAuth.Pass, AppState.AppAuth.ProdId);
            if (result.Success)
                AppState.Debug_WriteLine("ApiHelper.GetFaxCoverPages() returned: success.");
            else
                AppState.Debug_WriteLine("ApiHelper.SendFax() returned: " + result.ErrorString);
            // Failure yields an empty list rather than null, so callers can enumerate the result
            // directly.
            if (result.Success)
                return result.Result;
            else
                return new List<FaxCoverPage>();
        }

        public static FaxPrinterInfo GetPrinterInfo(string brand)
        {
            try
            {
                var result = SetupInterface.GetFaxPrinterInfo(brand);
                if (result.Success)
                    AppState.Debug_WriteLine("ApiHelper.GetPrinterInfo() returned: success.");
                else
                    AppState.Debug_WriteLine("ApiHelper.GetPrinterInfo() returned: " + result.ErrorString);
                if (result.Success)
                {
                    // A successful reply with no LatestVersion is given the running entry
                    // assembly's version, the same value the fallback below uses.
                    if (string.IsNullOrEmpty(result.Result.LatestVersion))
                        result.Result.LatestVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                    return result.Result;
                }
            }
            catch (Exception)
            {
            }
            // Reached on a failed reply or on any exception: empty URLs and the local version, so
            // the caller still gets an object.
            return new FaxPrinterInfo()
            {
                DownloadUrl = "",
                LatestVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString(),
                HomeUrl = "",
                AdminUrl = "",
                SignupUrl = ""
            };
        }

        public static Page<Contact> SearchContactList_ForSend(Guid productId, int page = 1, int pageCount = 10, string searchString = null, List<ContactVisibility> filter = null)
        {
            try
            {
                // page and pageCount pass through unchanged (defaults 1 and 10), and a null search
                // string or filter is passed on as given.
                var result = FaxInterface.SearchContactList_ForSend(AppState.AppAuth.User, AppState.AppAuth.Pass, productId, page, pageCount, searchString, filter);
                if (result.Success)
                    AppState.Debug_WriteLine("ApiHelper.SearchContactList_ForSend() returned: success.");
                else
                    AppState.Debug_WriteLine("ApiHelper.SearchContactList_ForSend() returned: " + result.ErrorString);
                if (result.Success)
                    return result.Result;
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine("ApiHelper.SearchContactList_ForSend() returned: " + ex.Message);
            }
            // Both a failed reply and an exception end here, so callers must handle null.
            return null;
        }

    }
}
