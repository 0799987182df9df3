// Stand-in for the fax web API service: an HttpListener on 127.0.0.1 that answers
// POST .../REST/<MethodName>/json, whose JSON body holds the SDK method's arguments by parameter
// name, with the JSON of ApiResult<T> ({"Success","ErrorString","Result"}).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WF.SDK.Models;

namespace FaxApi
{
    /// <summary>
    /// A call refused: the service answers Success false with this message.
    /// </summary>
    public class ApiError : Exception
    {
        public ApiError(string message) : base(message) { }
    }

    /// <summary>
    /// The arguments of one call, by the SDK method's parameter names.
    /// </summary>
    public class CallArgs
    {
        private readonly JObject _body;

        public CallArgs(JObject body, string appSource)
        {
            _body = body ?? new JObject();
            AppSource = appSource;
        }

        /// <summary>The caller's X-App-Source header, if any.</summary>
        public string AppSource { get; private set; }

        public string Str(string name)
        {
            return Get<string>(name);
        }

        /// <summary>The argument as T; default(T) when it is missing or null.</summary>
        public T Get<T>(string name)
        {
            JToken token;
            if (!_body.TryGetValue(name, out token) || token.Type == JTokenType.Null)
                return default(T);
            try
            {
                return token.ToObject<T>();
            }
            catch (Exception ex)
            {
                throw new ApiError("Argument '" + name + "' is not valid: " + ex.Message);
            }
        }
    }

    public partial class FaxApiServer : IDisposable
    {
        private readonly object _sync = new object();
        private readonly Dictionary<string, Func<CallArgs, string>> _calls =
            new Dictionary<string, Func<CallArgs, string>>(StringComparer.OrdinalIgnoreCase);
        private HttpListener _listener;
        private Thread _loop;

        /// <summary>
        /// port 0 picks a free port. dataFile is the seed (data.json); outboxDir receives one
        /// folder per sent fax job.
        /// </summary>
        public FaxApiServer(int port, string dataFile, string outboxDir)
        {
            Port = port == 0 ? FreePort() : port;
            OutboxDir = Path.GetFullPath(outboxDir);
            Data = FaxApiData.Load(dataFile);
            RegisterFaxCalls();
            RegisterManagementCalls();
        }

        public int Port { get; private set; }

        /// <summary>"http://127.0.0.1:PORT" — the SDK's RestUrlTemplate is this + "/REST/{0}/json".</summary>
        public string Endpoint { get { return "http://127.0.0.1:" + Port; } }

        public string OutboxDir { get; private set; }

        /// <summary>The data held in memory; calls change it under a lock, one call at a time.</summary>
        public FaxApiData Data { get; private set; }

        /// <summary>Where the job's pages and manifest.json are: OutboxDir/jobId.</summary>
        public string JobFolder(string jobId)
        {
            return Path.Combine(OutboxDir, jobId);
        }

        public void Start()
        {
            Directory.CreateDirectory(OutboxDir);
            _listener = new HttpListener();
            _listener.Prefixes.Add(Endpoint + "/");
            _listener.Start();
            _loop = new Thread(Listen) { IsBackground = true, Name = "FaxApi" };
            _loop.Start();
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener == null)
                return;
            try { listener.Stop(); listener.Close(); } catch { }
            if (_loop != null && _loop != Thread.CurrentThread)
                _loop.Join(5000);
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    var listener = _listener;
                    if (listener == null)
                        return;
                    ctx = listener.GetContext();
                }
                catch
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        /// <summary>
        /// Registers a call by its SDK method name: fn gives the result or throws ApiError.
        /// </summary>
        private void On<T>(string method, Func<CallArgs, T> fn)
        {
            _calls[method] = args =>
            {
                ApiResult<T> result;
                try
                {
                    result = new ApiResult<T>(true, null, fn(args));
                }
                catch (ApiError ex)
                {
                    result = new ApiResult<T>(false, ex.Message);
                }
                return JsonConvert.SerializeObject(result);
            };
        }

        private void Answer(HttpListenerContext ctx)
        {
            string method = MethodName(ctx.Request.Url.AbsolutePath);
            string user = "-";
            int status = 200;
            string json;
            try
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                JObject args = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                user = (string)args["username"] ?? "-";

                Func<CallArgs, string> call;
                if (method == null || !_calls.TryGetValue(method, out call))
                {
                    status = 404;
                    json = Failure("Unknown method '" + method + "'.");
                }
                else
                {
                    lock (_sync)
                        json = call(new CallArgs(args, ctx.Request.Headers["X-App-Source"]));
                }
            }
            catch (JsonException ex)
            {
                status = 400;
                json = Failure("The request body is not a JSON object: " + ex.Message);
            }
            catch (Exception ex)
            {
                status = 500;
                json = Failure(method + " failed in the service: " + ex.Message);
            }

            Log(method, user, status, json);
            try
            {
                byte[] bytes = new UTF8Encoding(false).GetBytes(json);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch
            {
                // the caller went away
            }
        }

        /// <summary>The path segment after "REST": /REST/Ping/json and //REST/Ping/json give Ping.</summary>
        private static string MethodName(string path)
        {
            var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            int i = Array.FindIndex(parts, p => p.Equals("REST", StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i + 1 < parts.Length ? Uri.UnescapeDataString(parts[i + 1]) : null;
        }

        private static string Failure(string message)
        {
            return JsonConvert.SerializeObject(new ApiResult<object>(false, message));
        }

        private static void Log(string method, string user, int status, string json)
        {
            string outcome;
            try
            {
                var answer = JObject.Parse(json);
                outcome = (bool)answer["Success"] ? "ok" : "failed: " + (string)answer["ErrorString"];
            }
            catch
            {
                outcome = "HTTP " + status;
            }
            Console.WriteLine("{0:HH:mm:ss} {1} user={2} {3}", DateTime.Now, method ?? "?", user, outcome);
        }

        // ---- checks shared by the calls ----

        /// <summary>The login whose user name (any case) and password (exact) the call carries.</summary>
        private LoginInfo SignIn(CallArgs a)
        {
            var login = Data.FindLogin(a.Str("username"));
            if (login == null || login.PassWord != a.Str("password"))
                throw new ApiError("Wrong user name or password.");
            return login;
        }

        private bool IsAccountAdmin(LoginInfo login)
        {
            return login.AclList.Any(acl => acl.ACLType == ACLType.Account && acl.EntityId == Data.Account.AccountId
                && acl.UserRoleLevel == UserRoleLevel.Admin);
        }

        private LoginInfo SignInAdmin(CallArgs a)
        {
            var login = SignIn(a);
            if (!IsAccountAdmin(login))
                throw new ApiError("Only an account administrator may do this.");
            return login;
        }

        /// <summary>The login's role on the product; an account administrator is Admin on all.</summary>
        private UserRoleLevel RoleOn(LoginInfo login, Guid productId)
        {
            if (IsAccountAdmin(login))
                return UserRoleLevel.Admin;
            var acl = login.AclList.FirstOrDefault(x => x.ACLType == ACLType.Product && x.EntityId == productId);
            return acl == null ? UserRoleLevel.None : acl.UserRoleLevel;
        }

        /// <summary>The products the login holds: those it has at least User on.</summary>
        private List<Product> HeldProducts(LoginInfo login)
        {
            return Data.Products.Where(p => RoleOn(login, p.Id) >= UserRoleLevel.User).ToList();
        }

        private Product HeldProduct(LoginInfo login, Guid productId, UserRoleLevel needed = UserRoleLevel.User)
        {
            var product = Data.FindProduct(productId);
            if (product == null)
                throw new ApiError("There is no product " + productId + ".");
            if (RoleOn(login, productId) < needed)
                throw new ApiError(needed > UserRoleLevel.User
                    ? "Login '" + login.UserName + "' is not an administrator of product '" + product.Name + "'."
                    : "Login '" + login.UserName + "' may not use product '" + product.Name + "'.");
            return product;
        }

        /// <summary>A copy to answer with: the same login without its password.</summary>
        private static LoginInfo Public(LoginInfo login)
        {
            var copy = JObject.FromObject(login).ToObject<LoginInfo>();
            copy.PassWord = null;
            return copy;
        }
    }
}
