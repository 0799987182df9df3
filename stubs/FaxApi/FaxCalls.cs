// Stand-in for the fax web API service: the calls of the SDK's FaxInterface (signing in, the
// login's products, converting documents to fax pages, sending faxes to the outbox, cover pages,
// and the contact search used when sending).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WF.SDK.Common;
using WF.SDK.Models;

namespace FaxApi
{
    public partial class FaxApiServer
    {
        private void RegisterFaxCalls()
        {
            On("Ping", a => a.Str("pingStr"));

            On("Authenticate", a =>
            {
                var login = SignIn(a);
                var productId = a.Get<Guid?>("productId");
                if (productId.HasValue)
                    HeldProduct(login, productId.Value);
                return true;
            });

            On("GetLoginInfo", a => Public(SignIn(a)));

            On("GetProductList", a =>
            {
                var type = a.Get<ProductType?>("productType");
                return HeldProducts(SignIn(a)).Where(p => type == null || type == ProductType.None || p.ProductType == type).ToList();
            });

            On("GetF2EProductDetail", a =>
            {
                var product = HeldProduct(SignIn(a), a.Get<Guid>("productId"));
                if (product.ProductType != ProductType.FaxToEmail)
                    throw new ApiError("Product '" + product.Name + "' is not a fax-to-email product.");
                return product;
            });

            On("GetAccountInfo", a =>
            {
                SignIn(a);
                return Data.Account;
            });

            On("ConvertToFaxDocument", a =>
            {
                SignIn(a);
                return DocumentConverter.Convert(a.Get<FileDetail>("file"), a.Str("quality"), a.Get<FileFormat>("format"));
            });

            On("SendFax", SendFax);

            On("GetFaxCoverPages", a =>
            {
                var product = HeldProduct(SignIn(a), a.Get<Guid>("productId"));
                return Data.CoverPages
                    .Where(c => c.ProductIds == null || c.ProductIds.Count == 0 || c.ProductIds.Contains(product.Id))
                    .Select(c => c.ToFaxCoverPage()).ToList();
            });

            On("SearchContactList_ForSend", SearchContactsForSend);
        }

        /// <summary>
        /// Checks the login, the product and every number, then writes the job to the outbox:
        /// OutboxDir/jobId/ holds the files by their names and manifest.json. Result: the job id.
        /// </summary>
        private string SendFax(CallArgs a)
        {
            var login = SignIn(a);
            var product = HeldProduct(login, a.Get<Guid>("productId"));

            var numbers = a.Get<List<string>>("numbers") ?? new List<string>();
            if (numbers.Count == 0)
                throw new ApiError("There is no fax number to send to.");
            var digits = new List<string>();
            foreach (var number in numbers)
            {
                var check = StringHelper.CheckNpaNxxNumberStrict(number);
                if (!check.Result)
                    throw new ApiError("Fax number '" + number + "' is not valid: " + check.Exception.Message);
                var d = StringHelper.StripNonNumeric(number);
                digits.Add(d.Length == 11 ? d.Substring(1) : d);
            }

            var files = a.Get<List<FileDetail>>("files") ?? new List<FileDetail>();
            if (files.Count == 0)
                throw new ApiError("There is no file to send.");
            if (files.Any(f => f == null || f.FileContents == null || f.FileContents.Length == 0))
                throw new ApiError("A file to send is empty.");

            string jobId = Guid.NewGuid().ToString();
            string folder = JobFolder(jobId);
            Directory.CreateDirectory(folder);
            var names = new List<string>();
            for (int i = 0; i < files.Count; i++)
            {
                string name = SafeFileName(files[i].Filename, "page" + (i + 1));
                if (names.Contains(name, StringComparer.OrdinalIgnoreCase))
                    name = (i + 1) + "_" + name;
                File.WriteAllBytes(Path.Combine(folder, name), files[i].FileContents);
                names.Add(name);
            }

            var recipientNames = a.Get<List<string>>("recipientNames") ?? new List<string>();
            var manifest = new JObject
            {
                ["JobId"] = jobId,
                ["TimeUtc"] = DateTime.UtcNow,
                ["User"] = login.UserName,
                ["ProductId"] = product.Id,
                ["ProductName"] = product.Name,
                ["Numbers"] = new JArray(digits),
                ["RecipientNames"] = new JArray(numbers.Select((n, i) => i < recipientNames.Count ? recipientNames[i] : null)),
                ["JobName"] = a.Str("jobName"),
                ["Header"] = a.Str("header"),
                ["BillingCode"] = a.Str("billingCode"),
                ["FeedbackEmail"] = a.Str("feedbackEmail"),
                ["CSID"] = a.Str("csid"),
                ["ANI"] = a.Str("ani"),
                ["Quality"] = a.Str("quality"),
                ["SendAtUtc"] = a.Get<DateTime?>("sendAtUtc"),
                ["Parameters"] = JToken.FromObject(a.Get<Dictionary<string, string>>("parameters") ?? new Dictionary<string, string>()),
                ["AppSource"] = a.AppSource,
                ["Files"] = new JArray(names)
            };
            File.WriteAllText(Path.Combine(folder, "manifest.json"), manifest.ToString(Formatting.Indented), new UTF8Encoding(false));
            return jobId;
        }

        private static string SafeFileName(string name, string fallback)
        {
            name = Path.GetFileName((name ?? "").Replace('\\', '/'));
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return string.IsNullOrWhiteSpace(name) || name == "manifest.json" ? fallback : name;
        }

        /// <summary>
        /// The contacts the login may send to from the product: the account's Global ones, the
        /// product's Public ones and the login's own Private ones; those of the visibilities in
        /// filter (null or empty: all) whose name, company, fax or email contain searchString.
        /// page counts from 1; pageCount is the page size.
        /// </summary>
        private Page<Contact> SearchContactsForSend(CallArgs a)
        {
            var login = SignIn(a);
            var product = HeldProduct(login, a.Get<Guid>("productId"));
            int page = a.Get<int>("page");
            int size = a.Get<int>("pageCount");
            if (page < 1)
                throw new ApiError("Page numbers start at 1.");
            if (size < 1)
                throw new ApiError("The page size must be at least 1.");
            var filter = a.Get<List<ContactVisibility>>("filter");
            string text = (a.Str("searchString") ?? "").Trim();

            var found = Data.Contacts.Where(c =>
                    (c.Type == ContactVisibility.Global && c.OwnerId == Data.Account.AccountId)
                    || (c.Type == ContactVisibility.Public && c.OwnerId == product.Id)
                    || (c.Type == ContactVisibility.Private && c.OwnerId == login.Id))
                .Where(c => filter == null || filter.Count == 0 || filter.Contains(c.Type))
                .Where(c => text.Length == 0 || new[] { c.FirstName, c.LastName, c.ToFullName(), c.CompanyName, c.FaxNumber, c.Email }
                    .Any(f => f != null && f.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
                .OrderBy(c => c.LastName ?? "", StringComparer.OrdinalIgnoreCase)
                .ThenBy(c => c.FirstName ?? "", StringComparer.OrdinalIgnoreCase)
                .ThenBy(c => c.CompanyName ?? "", StringComparer.OrdinalIgnoreCase)
                .ToList();

            return new Page<Contact>
            {
                PageNumber = page,
                TotalItems = found.Count,
                Items = found.Skip((page - 1) * size).Take(size).ToList()
            };
        }
    }
}
