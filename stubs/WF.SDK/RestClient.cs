// Part of the stand-in for the outside fax SDK (WF.SDK).
//
// Wire protocol of every service call (FaxInterface, ContactInterface, SecurityInterface,
// ProfileInterface, SetupInterface):
//   - URL: string.Format(RestUrlTemplate, "<C# method name>"), for instance
//     "http://127.0.0.1:8765/REST/Authenticate/json". Overloads share the name (SendFax).
//   - HTTP POST, Content-Type application/json; charset=utf-8. The body is one JSON object whose
//     keys are the called method's C# parameter names exactly as declared (username, password,
//     productId, ...), every argument included, null ones as null; values are serialized with
//     Newtonsoft.Json default settings (enums as numbers, Guid as string, byte[] as base64).
//     FaxInterface calls also send the header "X-App-Source: <FaxInterface.AppSource>".
//   - The answer is the JSON of ApiResult<T>: {"Success":bool,"ErrorString":string,"Result":...}.
//   - The encoding is the template's last path segment; anything but "json" (any case) gives a
//     failed ApiResult ("Unsupported API encoding: xml") and no request is made.
//   - An unreachable service, an HTTP error, a timeout (30 s) or an answer that is not such JSON
//     gives a failed ApiResult whose ErrorString says why; an HTTP error whose body is a failed
//     ApiResult passes that ErrorString on.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using WF.SDK.Models;

namespace WF.SDK
{
    internal static class RestClient
    {
        public const int TimeoutMilliseconds = 30000;

        /// <summary>
        /// Calls the service method with args (an object whose property names are the JSON keys)
        /// and gives its answer. Never throws.
        /// </summary>
        public static ApiResult<T> Call<T>(string template, string method, object args, string appSource = null)
        {
            string url;
            try
            {
                if (string.IsNullOrWhiteSpace(template))
                    return Fail<T>("The API address (RestUrlTemplate) is not set.");

                string encoding = template.TrimEnd('/');
                encoding = encoding.Substring(encoding.LastIndexOf('/') + 1);
                if (!string.Equals(encoding, "json", StringComparison.OrdinalIgnoreCase))
                    return Fail<T>("Unsupported API encoding: " + encoding);

                url = string.Format(template, method);
            }
            catch (Exception ex)
            {
                return Fail<T>("Bad API address '" + template + "': " + ex.Message);
            }

            try
            {
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(args));
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.Accept = "application/json";
                request.Timeout = TimeoutMilliseconds;
                request.ReadWriteTimeout = TimeoutMilliseconds;
                request.ServicePoint.Expect100Continue = false;
                if (!string.IsNullOrEmpty(appSource))
                    request.Headers["X-App-Source"] = appSource;
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var result = JsonConvert.DeserializeObject<ApiResult<T>>(ReadBody(response));
                    return result ?? Fail<T>(method + ": the service gave an empty answer.");
                }
            }
            catch (WebException ex)
            {
                // An HTTP error may still carry the service's own explanation.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    using (response)
                    {
                        try
                        {
                            var result = JsonConvert.DeserializeObject<ApiResult<T>>(ReadBody(response));
                            if (result != null && !string.IsNullOrEmpty(result.ErrorString))
                                return Fail<T>(result.ErrorString);
                        }
                        catch { }
                    }
                }
                return Fail<T>(method + ": " + ex.Message);
            }
            catch (Exception ex)
            {
                return Fail<T>(method + ": " + ex.Message);
            }
        }

        private static string ReadBody(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static ApiResult<T> Fail<T>(string reason)
        {
            return new ApiResult<T>(false, reason);
        }
    }
}
