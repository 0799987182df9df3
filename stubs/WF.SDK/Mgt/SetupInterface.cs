// Part of the stand-in for the outside fax SDK (WF.SDK).
using WF.SDK.Models;

namespace WF.SDK.Mgt
{
    /// <summary>
    /// What the program needs before anyone logs in. See RestClient.cs for the wire protocol.
    /// </summary>
    public static class SetupInterface
    {
        public static string RestUrlTemplate { get; set; }

        /// <summary>
        /// Versions and addresses for the brand (the white label's name).
        /// </summary>
        public static ApiResult<FaxPrinterInfo> GetFaxPrinterInfo(string brand)
        {
            return RestClient.Call<FaxPrinterInfo>(RestUrlTemplate, "GetFaxPrinterInfo", new { brand });
        }
    }
}
