// Stand-in for the backend contact service (token service plus contacts API) that the search
// engine's BackendEngine (part 037) calls. Contacts come from a JSON file (an array of objects with
// id, externalId, origin, firstName, lastName, email, phone, phone2, customer).
//   POST /oauth/token                          form grant_type=client_credentials -> {access_token}
//   GET  /api/contacts/v2/resolvemany?phoneNumber=   contacts whose phone or phone2 is that number
//   GET  /api/contacts/v2/search?name=               contacts whose names contain every part
// The contacts API wants "Authorization: bearer <token>" with a token this server issued (or one
// given at start); anything else gets 401. Used as HTTP proxy it also serves the fixed token host.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using CloudServices;

namespace BackendContactService
{
    /// <summary>
    /// Served by CloudServices' HttpHost: plain HTTP on 127.0.0.1 for the contacts API, and as HTTP
    /// proxy the fixed token host (CONNECT answered with TLS of the host's test authority).
    /// </summary>
    public class BackendContactServer : HttpHost
    {
        private readonly List<Dictionary<string, string>> contacts;
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        public BackendContactServer(string contactsFile, params string[] acceptedTokens)
        {
            contacts = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(File.ReadAllText(contactsFile));
            foreach (var token in acceptedTokens)
                tokens[token] = "";
        }

        protected override Response Handle(Request request)
        {
            var path = request.Path.TrimEnd('/');
            if (request.Method == "POST" && path == "/oauth/token")
            {
                var form = request.Form;
                if (form.GetValueOrDefault("grant_type") != "client_credentials" || string.IsNullOrEmpty(form.GetValueOrDefault("client_id")))
                    return new Response(400, JsonSerializer.Serialize(new { error = "invalid_request" }));
                var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
                tokens[token] = form.GetValueOrDefault("user_id") ?? "";
                return new Response(200, JsonSerializer.Serialize(new { access_token = token, token_type = "Bearer", expires_in = 86400 }));
            }

            if (request.Method != "GET" || !path.StartsWith("/api/contacts/v2/"))
                return new Response(404, "");

            var auth = request.Header("Authorization");
            if (!auth.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) || !tokens.ContainsKey(auth.Substring(7).Trim()))
                return new Response(401, "");

            var query = request.Query;
            IEnumerable<Dictionary<string, string>> found;
            switch (path.Substring("/api/contacts/v2/".Length))
            {
                case "resolvemany":
                    var number = Digits(query.GetValueOrDefault("phoneNumber"));
                    found = contacts.Where(c => number.Length > 0 && (Digits(Get(c, "phone")) == number || Digits(Get(c, "phone2")) == number));
                    break;
                case "search":
                    var parts = (query.GetValueOrDefault("name") ?? "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    found = contacts.Where(c => parts.Length > 0 && parts.All(p =>
                        $"{Get(c, "firstName")} {Get(c, "lastName")} {Get(c, "customer")}".ToLowerInvariant().Contains(p)));
                    break;
                default:
                    return new Response(404, "");
            }
            return new Response(200, JsonSerializer.Serialize(found.ToList()));
        }

        private static string Get(Dictionary<string, string> contact, string key) => contact.TryGetValue(key, out var v) ? v ?? "" : "";

        /// <summary>"+49 (30) 123-45" and "+493012345" compare equal.</summary>
        private static string Digits(string number) => new string((number ?? "").Where(c => char.IsDigit(c) || c == '+').ToArray());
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
            Console.WriteLine($"Backend contact service listening on http://127.0.0.1:{server.Port}/");
            var stop = new System.Threading.ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            return 0;
        }
    }
}
