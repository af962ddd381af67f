// Stand-in for the outside services of the connectors: the sign-in token endpoints (Microsoft
// identity platform, Zoom, Salesforce), the contact look-ups of Cockpit, Dynamics 365, Business
// Central and Mobimed, Zoom's meetings and Microsoft Graph's presence. Its data (contacts, meetings,
// presence, known refresh tokens and codes) comes from a JSON file and is written back on every
// change.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace CloudServices
{
    public sealed class CloudServer : HttpHost
    {
        private readonly string dataFile;
        private readonly JsonObject data;
        private readonly object dataLock = new();
        private readonly ConcurrentDictionary<string, DateTime> accessTokens = new();
        private static readonly string[] SettableAvailabilities = { "Available", "Busy", "DoNotDisturb", "Away" };

        public CloudServer(string dataFile)
        {
            this.dataFile = dataFile;
            data = File.Exists(dataFile) ? JsonNode.Parse(File.ReadAllText(dataFile)).AsObject() : new JsonObject();
        }

        /// <summary>Lets every access token handed out so far run out, as an hour's wait would.</summary>
        public void ExpireAccessTokens() => accessTokens.Clear();

        private JsonNode Section(params string[] path)
        {
            JsonNode node = data;
            foreach (var name in path)
                node = node?[name];
            return node;
        }

        private JsonArray Array(params string[] path) => Section(path) as JsonArray ?? new JsonArray();

        private void Save() => File.WriteAllText(dataFile, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

        private static Response Json(int status, JsonNode body) => new(status, body?.ToJsonString() ?? "null");

        private static Response Error(int status, string code, string message) =>
            Json(status, new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } });

        private static string Digits(string number) => new((number ?? "").Where(char.IsDigit).ToArray());

        private static bool SameNumber(JsonNode value, string number) =>
            value is JsonValue && Digits(number).Length > 0 && Digits((string)value) == Digits(number);

        protected override Response Handle(Request r)
        {
            var path = r.Path.TrimEnd('/');
            if (r.Method == "POST" && (Regex.IsMatch(path, "^/[^/]+/oauth2/v2.0/token$") || path.EndsWith("/oauth/token") || path.EndsWith("/services/oauth2/token")))
                return Token(r);

            Match m;
            // The start address carries its own key (zak) in place of a bearer token.
            if (r.Method == "GET" && (m = Regex.Match(path, "^/s/(\\d+)$")).Success)
                return SetMeetingStatus(m.Groups[1].Value, "started", r.Query.GetValueOrDefault("zak"));

            if (!Authorized(r))
                return Error(401, "InvalidAuthenticationToken", "Access token is missing, unknown or expired.");

            if (r.Method == "GET" && path.EndsWith("/api/data/rest/softphone/search"))
                return Cockpit(r);
            if (r.Method == "GET" && (m = Regex.Match(path, "/api/data/v9.0/(accounts|contacts)$")).Success)
                return Dynamics(r, m.Groups[1].Value);
            if (r.Method == "GET" && (m = Regex.Match(path, "/v2.0/([^/]+)/api/v2.0/(customers|vendors|employees)$")).Success)
                return BusinessCentral(r, m.Groups[1].Value, m.Groups[2].Value);
            if (r.Method == "GET" && path.EndsWith("/phone"))
                return Mobimed(r);
            if (path.EndsWith("/v2/users/me/meetings"))
                return r.Method == "POST" ? CreateMeeting(r) : LiveMeetings(r);
            if (r.Method == "PUT" && (m = Regex.Match(path, "^/v2/meetings/(\\d+)/status$")).Success)
                return JsonNode.Parse(r.Body)?["action"]?.GetValue<string>() == "end" ? SetMeetingStatus(m.Groups[1].Value, "finished", null) : Error(400, "300", "Unknown action.");
            if (path.EndsWith("/me/presence"))
                return Presence();
            if (r.Method == "POST" && path.EndsWith("/me/presence/setPresence"))
                return SetPresence(r);
            if (r.Method == "POST" && path.EndsWith("/me/presence/setStatusMessage"))
                return SetStatusMessage(r);

            return Error(404, "NotFound", $"No route for {r.Method} {r.Path}.");
        }

        #region Sign-in
        private Response Token(Request r)
        {
            var form = r.Form;
            var grant = form.GetValueOrDefault("grant_type");
            lock (dataLock)
            {
                var refreshTokens = Section("oauth", "refreshTokens") as JsonArray;
                var codes = Section("oauth", "codes") as JsonArray;
                string newRefreshToken = null;
                switch (grant)
                {
                    case "refresh_token":
                        if (refreshTokens == null || !refreshTokens.Any(t => (string)t == form.GetValueOrDefault("refresh_token")))
                            return Json(400, new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "The refresh token is unknown or revoked." });
                        newRefreshToken = "rt-" + Guid.NewGuid().ToString("N");
                        break;
                    case "authorization_code":
                        var code = codes?.FirstOrDefault(c => (string)c == form.GetValueOrDefault("code"));
                        if (code == null)
                            return Json(400, new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "The code is unknown or was used before." });
                        codes.Remove(code);
                        newRefreshToken = "rt-" + Guid.NewGuid().ToString("N");
                        break;
                    default:
                        return Json(400, new JsonObject { ["error"] = "unsupported_grant_type" });
                }

                if (newRefreshToken != null)
                {
                    if (data["oauth"] is not JsonObject oauth)
                        data["oauth"] = oauth = new JsonObject();
                    if (oauth["refreshTokens"] is not JsonArray known)
                        oauth["refreshTokens"] = known = new JsonArray();
                    known.Add(newRefreshToken);
                }
                Save();

                var accessToken = "at-" + Guid.NewGuid().ToString("N");
                accessTokens[accessToken] = DateTime.UtcNow.AddHours(1);
                var answer = new JsonObject { ["access_token"] = accessToken, ["token_type"] = "Bearer", ["expires_in"] = 3600 };
                if (newRefreshToken != null)
                    answer["refresh_token"] = newRefreshToken;
                if (form.ContainsKey("scope"))
                    answer["scope"] = form["scope"];
                return Json(200, answer);
            }
        }

        private bool Authorized(Request r)
        {
            var header = r.Header("Authorization");
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return false;
            var token = header[7..].Trim();
            if (accessTokens.TryGetValue(token, out var expiry) && expiry > DateTime.UtcNow)
                return true;
            lock (dataLock)
                return Array("oauth", "accessTokens").Any(t => (string)t == token);
        }
        #endregion

        #region Contacts
        private Response Cockpit(Request r)
        {
            var number = r.Query.GetValueOrDefault("number");
            lock (dataLock)
            {
                var contact = Array("cockpit").FirstOrDefault(c => (c["numbers"] as JsonArray ?? new JsonArray()).Any(n => SameNumber(n, number)));
                if (contact == null)
                    return Json(200, new JsonObject { ["success"] = false, ["data"] = null });
                return Json(200, new JsonObject
                {
                    ["success"] = true,
                    ["data"] = new JsonObject
                    {
                        ["kontakt"] = new JsonObject { ["vorname"] = contact["vorname"]?.DeepClone(), ["nachname"] = contact["nachname"]?.DeepClone(), ["firma"] = contact["firma"]?.DeepClone() },
                        ["link"] = contact["link"]?.DeepClone()
                    }
                });
            }
        }

        private Response Dynamics(Request r, string entitySet)
        {
            var select = r.Query.GetValueOrDefault("$select")?.Split(',', StringSplitOptions.RemoveEmptyEntries);
            var skip = int.TryParse(r.Query.GetValueOrDefault("$skiptoken"), out var s) ? s : 0;
            lock (dataLock)
            {
                var pageSize = (int?)Section("dynamics", "pageSize") ?? 5000;
                var records = Array("dynamics", entitySet);
                var page = records.Skip(skip).Take(pageSize).Select(record =>
                {
                    var row = new JsonObject();
                    foreach (var (name, value) in record.AsObject())
                        if (select == null || select.Contains(name))
                            row[name] = value?.DeepClone();
                    return (JsonNode)row;
                }).ToArray();
                var root = $"{r.Scheme}://{r.Host}{r.Path[..r.Path.IndexOf("/api/data/v9.0/")]}/api/data/v9.0/";
                var answer = new JsonObject { ["@odata.context"] = root + "$metadata#" + entitySet, ["value"] = new JsonArray(page) };
                if (skip + pageSize < records.Count)
                    answer["@odata.nextLink"] = $"{root}{entitySet}?$select={string.Join(",", select ?? System.Array.Empty<string>())}&$skiptoken={skip + pageSize}";
                return Json(200, answer);
            }
        }

        private Response BusinessCentral(Request r, string environment, string entitySet)
        {
            var company = r.Query.GetValueOrDefault("company");
            lock (dataLock)
            {
                if (Section("businessCentral", environment, company ?? "") is not JsonObject companyData)
                    return Error(404, "BadRequest_NotFound", $"Company '{company}' does not exist in environment '{environment}'.");
                return Json(200, new JsonObject
                {
                    ["@odata.context"] = $"https://api.businesscentral.dynamics.com/v2.0/{environment}/api/v2.0/$metadata#{entitySet}",
                    ["value"] = (companyData[entitySet] ?? new JsonArray()).DeepClone()
                });
            }
        }

        private Response Mobimed(Request r)
        {
            var number = r.Query.GetValueOrDefault("number");
            lock (dataLock)
            {
                var contact = Array("mobimed").FirstOrDefault(c => SameNumber(c["phoneMobile"], number) || SameNumber(c["phonePersonal"], number) || SameNumber(c["phoneBusiness"], number));
                return Json(200, new JsonObject { ["contact"] = contact?.DeepClone() });
            }
        }
        #endregion

        #region Zoom
        private JsonArray Meetings()
        {
            if (data["zoom"] is not JsonObject zoom)
                data["zoom"] = zoom = new JsonObject();
            if (zoom["meetings"] is not JsonArray meetings)
                zoom["meetings"] = meetings = new JsonArray();
            return meetings;
        }

        private Response LiveMeetings(Request r)
        {
            lock (dataLock)
            {
                var type = r.Query.GetValueOrDefault("type") ?? "scheduled";
                var list = Meetings().Where(m => type != "live" || (string)m["status"] == "started").Select(m => m.DeepClone()).ToArray();
                return Json(200, new JsonObject { ["page_size"] = 30, ["total_records"] = list.Length, ["meetings"] = new JsonArray(list) });
            }
        }

        private Response CreateMeeting(Request r)
        {
            if (JsonNode.Parse(r.Body) is not JsonObject meeting)
                return Error(400, "300", "Request body is no meeting.");
            lock (dataLock)
            {
                var id = Meetings().Select(m => (long?)m["id"] ?? 0).DefaultIfEmpty(80000000000).Max() + 1;
                meeting["id"] = id;
                meeting["uuid"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                meeting["host_id"] = "me";
                meeting["topic"] ??= "Zoom Meeting";
                meeting["status"] = "waiting";
                meeting["created_at"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                meeting["start_url"] = $"https://zoom.us/s/{id}?zak=" + Guid.NewGuid().ToString("N");
                meeting["join_url"] = $"https://zoom.us/j/{id}";
                Meetings().Add(meeting);
                Save();
                return Json(201, meeting.DeepClone());
            }
        }

        private Response SetMeetingStatus(string id, string status, string startKey)
        {
            lock (dataLock)
            {
                var meeting = Meetings().FirstOrDefault(m => ((long?)m["id"])?.ToString() == id);
                if (meeting == null)
                    return Error(404, "3001", "Meeting does not exist.");
                if (status == "started" && !((string)meeting["start_url"] ?? "").EndsWith("?zak=" + startKey))
                    return Error(401, "124", "Invalid start key.");
                meeting["status"] = status;
                Save();
                return status == "started" ? new Response(200, "<html><body>Meeting started.</body></html>") { ContentType = "text/html" } : new Response(204, "");
            }
        }
        #endregion

        #region Graph presence
        private JsonObject PresenceNode()
        {
            if (data["graph"] is not JsonObject graph)
                data["graph"] = graph = new JsonObject();
            if (graph["presence"] is not JsonObject presence)
                graph["presence"] = presence = new JsonObject { ["availability"] = "Offline", ["activity"] = "Offline" };
            return presence;
        }

        private Response Presence()
        {
            lock (dataLock)
            {
                var presence = (JsonObject)PresenceNode().DeepClone();
                presence["id"] = "me";
                return Json(200, presence);
            }
        }

        private Response SetPresence(Request r)
        {
            var body = JsonNode.Parse(r.Body);
            var availability = (string)body?["availability"];
            if (string.IsNullOrEmpty((string)body?["sessionId"]) || !SettableAvailabilities.Contains(availability))
                return Error(400, "BadRequest", "sessionId and a settable availability are required.");
            lock (dataLock)
            {
                PresenceNode()["availability"] = availability;
                PresenceNode()["activity"] = (string)body["activity"] ?? availability;
                Save();
            }
            return new Response(200, "");
        }

        private Response SetStatusMessage(Request r)
        {
            if (JsonNode.Parse(r.Body)?["statusMessage"] is not JsonObject statusMessage)
                return Error(400, "BadRequest", "statusMessage is required.");
            lock (dataLock)
            {
                PresenceNode()["statusMessage"] = statusMessage.DeepClone();
                Save();
            }
            return new Response(200, "");
        }
        #endregion
    }
}
