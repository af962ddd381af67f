// Stand-in for the backend contact service (token service plus contacts API) that the search
// engine's BackendEngine (part 037) calls. Contacts come from a JSON file (an array of objects with
// id, externalId, origin, firstName, lastName, email, phone, phone2, customer).
//   POST /oauth/token                          form grant_type=client_credentials -> {access_token}
//   GET  /api/contacts/v2/resolvemany?phoneNumber=   contacts whose phone or phone2 is that number
//   GET  /api/contacts/v2/search?name=               contacts whose names contain every part
// The contacts API wants "Authorization: bearer <token>" with a token this server issued (or one
// given at start); anything else gets 401.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace BackendContactService
{
    public class BackendContactServer : IDisposable
    {
        private readonly List<Dictionary<string, string>> contacts;
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
        private HttpListener listener;

        public BackendContactServer(string contactsFile, params string[] acceptedTokens)
        {
            contacts = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(File.ReadAllText(contactsFile));
            foreach (var token in acceptedTokens)
                tokens[token] = "";
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener?.IsListening == true)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception ex) { Reply(context, 500, JsonSerializer.Serialize(new { error = ex.Message })); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            if (request.HttpMethod == "POST" && path == "/oauth/token")
            {
                var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
                if (form["grant_type"] != "client_credentials" || string.IsNullOrEmpty(form["client_id"]))
                {
                    Reply(context, 400, JsonSerializer.Serialize(new { error = "invalid_request" }));
                    return;
                }
                var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
                tokens[token] = form["user_id"] ?? "";
                Reply(context, 200, JsonSerializer.Serialize(new { access_token = token, token_type = "Bearer", expires_in = 86400 }));
                return;
            }

            if (request.HttpMethod != "GET" || !path.StartsWith("/api/contacts/v2/"))
            {
                Reply(context, 404, "");
                return;
            }

            var auth = request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) || !tokens.ContainsKey(auth.Substring(7).Trim()))
            {
                Reply(context, 401, "");
                return;
            }

            var query = HttpUtility.ParseQueryString(request.Url.Query);
            IEnumerable<Dictionary<string, string>> found;
            switch (path.Substring("/api/contacts/v2/".Length))
            {
                case "resolvemany":
                    var number = Digits(query["phoneNumber"]);
                    found = contacts.Where(c => number.Length > 0 && (Digits(Get(c, "phone")) == number || Digits(Get(c, "phone2")) == number));
                    break;
                case "search":
                    var parts = (query["name"] ?? "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    found = contacts.Where(c => parts.Length > 0 && parts.All(p =>
                        $"{Get(c, "firstName")} {Get(c, "lastName")} {Get(c, "customer")}".ToLowerInvariant().Contains(p)));
                    break;
                default:
                    Reply(context, 404, "");
                    return;
            }
            Reply(context, 200, JsonSerializer.Serialize(found.ToList()));
        }

        private static string Get(Dictionary<string, string> contact, string key) => contact.TryGetValue(key, out var v) ? v ?? "" : "";

        /// <summary>"+49 (30) 123-45" and "+493012345" compare equal.</summary>
        private static string Digits(string number) => new string((number ?? "").Where(c => char.IsDigit(c) || c == '+').ToArray());

        private static void Reply(HttpListenerContext context, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            var l = listener;
            listener = null;
            l?.Close();
        }
    }

    public static class Program
    {
        /// <summary>BackendContactService &lt;port&gt; &lt;contacts.json&gt; [accepted token ...]</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: BackendContactService <port> <contacts.json> [accepted token ...]");
                return 2;
            }
            using var server = new BackendContactServer(args[1], args.Skip(2).ToArray());
            server.Start(int.Parse(args[0]));
            Console.WriteLine($"Backend contact service listening on http://127.0.0.1:{args[0]}/");
            var stop = new System.Threading.ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            return 0;
        }
    }
}
