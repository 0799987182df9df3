// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace WF.SDK.Models
{
    /// <summary>
    /// What the service tells the program about itself for one brand: the newest program version,
    /// where to get it, and the online pages.
    /// </summary>
    public class FaxPrinterInfo
    {
        public string LatestVersion { get; set; }
        public string DownloadUrl { get; set; }
        public string Update_DownloadUrl { get; set; }
        public string HomeUrl { get; set; }
        public string AdminUrl { get; set; }
        public string SignupUrl { get; set; }
    }

    /// <summary>
    /// Signs a login in to a part of the online application through a link. Hidden is the token
    /// the link carries (HomeUrl + "?nc=" + Hidden): base64url(JSON payload) + "." +
    /// base64url(HMAC-SHA256 of the payload bytes, keyed with the UTF-8 password). The payload is
    /// {"UserName":..,"MainControl":..,"ProductId":..,"ExpiresUtc":..}; the password itself is
    /// not in it, the service checks the signature with the password it holds.
    /// </summary>
    public class NavCredential
    {
        public string UserName { get; private set; }
        public string MainControl { get; private set; }
        public Guid? ProductId { get; private set; }
        public DateTime ExpiresUtc { get; private set; }
        public string Hidden { get; private set; }

        public NavCredential(string username, string password, string mainControl, int minutesValid, Guid? productId)
        {
            UserName = username;
            MainControl = mainControl;
            ProductId = productId;
            ExpiresUtc = DateTime.UtcNow.AddMinutes(minutesValid);

            var payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { UserName, MainControl, ProductId, ExpiresUtc }));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(password ?? "")))
            {
                Hidden = ToBase64Url(payload) + "." + ToBase64Url(hmac.ComputeHash(payload));
            }
        }

        private static string ToBase64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
