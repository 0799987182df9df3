// Stand-in for the fax web API service: the data it answers from, loaded from the seed file
// (data.json) and held in memory; calls that change something change this copy only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WF.SDK.Models;

namespace FaxApi
{
    public class FaxApiData
    {
        public AccountInfo Account { get; set; }

        /// <summary>The account's logins, passwords included (answers leave them out).</summary>
        public List<LoginInfo> Logins { get; set; } = new List<LoginInfo>();

        public List<Product> Products { get; set; } = new List<Product>();

        public List<Contact> Contacts { get; set; } = new List<Contact>();

        public List<CoverPageRecord> CoverPages { get; set; } = new List<CoverPageRecord>();

        /// <summary>By brand (any case).</summary>
        public Dictionary<string, FaxPrinterInfo> PrinterInfo { get; set; } =
            new Dictionary<string, FaxPrinterInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Where each product's inbound faxes go, by product id. The SDK's FaxDest carries no
        /// members, so the entries are kept as the JSON the caller sent.
        /// </summary>
        public Dictionary<Guid, JArray> FaxDestinations { get; set; } = new Dictionary<Guid, JArray>();

        /// <summary>Addresses that may send faxes by email (compared in any case).</summary>
        public List<string> AllowedSenders { get; set; } = new List<string>();

        public static FaxApiData Load(string path)
        {
            var data = JsonConvert.DeserializeObject<FaxApiData>(File.ReadAllText(path, Encoding.UTF8));
            if (data == null || data.Account == null)
                throw new InvalidDataException(path + " holds no account.");
            data.PrinterInfo = new Dictionary<string, FaxPrinterInfo>(data.PrinterInfo ?? new Dictionary<string, FaxPrinterInfo>(), StringComparer.OrdinalIgnoreCase);
            foreach (var login in data.Logins)
                foreach (var acl in login.AclList)
                    acl.LoginId = login.Id;
            return data;
        }

        public LoginInfo FindLogin(string userName)
        {
            return Logins.FirstOrDefault(l => string.Equals(l.UserName, userName, StringComparison.OrdinalIgnoreCase));
        }

        public Product FindProduct(Guid id)
        {
            return Products.FirstOrDefault(p => p.Id == id);
        }
    }

    /// <summary>
    /// A cover page as the data file holds it: the template's text lines, with {Field} for each
    /// CoverPageMerges field, and the products it is offered for (none listed: every product).
    /// </summary>
    public class CoverPageRecord
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Filename { get; set; }
        public List<Guid> ProductIds { get; set; } = new List<Guid>();
        public List<string> Lines { get; set; } = new List<string>();

        public FaxCoverPage ToFaxCoverPage()
        {
            return new FaxCoverPage
            {
                Id = Id,
                Name = Name,
                Filename = Filename,
                FileContents = new UTF8Encoding(false).GetBytes(string.Join("\r\n", Lines))
            };
        }
    }
}
