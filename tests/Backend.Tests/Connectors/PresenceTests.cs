using System.Text;
using System.Text.Json.Nodes;
using Microsoft.Lync.Model;
using Velrovo.IXNERO.Skype;
using Velrovo.UniConnect.Teams;
using Xunit;

namespace Backend.Tests.Connectors;

[Collection("Connectors")]
public class PresenceTests
{
    private static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    /// <summary>The token cache a past interactive sign-in leaves behind (MSAL's v3 file format).</summary>
    private static string SignedInCache(string accessToken)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        const string uid = "u1", tid = "t1", client = "<CLIENT_ID>", env = "login.microsoftonline.com";
        var idToken = B64("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B64($"{{\"aud\":\"{client}\",\"iss\":\"https://{env}/{tid}/v2.0\",\"tid\":\"{tid}\",\"oid\":\"{uid}\",\"preferred_username\":\"user@example.test\",\"name\":\"Test User\",\"exp\":{now + 3600}}}") + ".";
        var common = new JsonObject { ["home_account_id"] = $"{uid}.{tid}", ["environment"] = env };
        JsonObject With(params (string, JsonNode)[] values) { var o = (JsonObject)common.DeepClone(); foreach (var (k, v) in values) o[k] = v; return o; }
        return new JsonObject
        {
            ["Account"] = new JsonObject { ["a"] = With(("realm", tid), ("local_account_id", uid), ("username", "user@example.test"), ("authority_type", "MSSTS"), ("client_info", B64($"{{\"uid\":\"{uid}\",\"utid\":\"{tid}\"}}"))) },
            ["IdToken"] = new JsonObject { ["i"] = With(("credential_type", "IdToken"), ("client_id", client), ("realm", tid), ("secret", idToken)) },
            ["AccessToken"] = new JsonObject { ["t"] = With(("credential_type", "AccessToken"), ("client_id", client), ("realm", tid), ("secret", accessToken), ("target", "user.read presence.readwrite"),
                ("cached_at", now.ToString()), ("expires_on", (now + 3600).ToString()), ("extended_expires_on", (now + 3600).ToString())) },
            ["RefreshToken"] = new JsonObject { ["r"] = With(("credential_type", "RefreshToken"), ("client_id", client), ("secret", "rt-teams")) },
        }.ToJsonString();
    }

    [Fact]
    public async Task Teams_presence_and_status_message_are_read_and_set()
    {
        var graph = "https://graph.microsoft.com/v1.0/me/presence";
        Cloud.Call(HttpMethod.Post, graph + "/setPresence", "{\"sessionId\":\"s\",\"availability\":\"Busy\",\"activity\":\"InACall\"}");
        var cache = Path.Combine(Cloud.Folder, "teams.cache");
        File.WriteAllText(cache, SignedInCache("at-teams"));
        using var teams = new TeamsConnector(cache);
        var changed = new List<Presence>();
        teams.PresenceChanged += (s, p) => { lock (changed) changed.Add(p); };

        teams.Connect();
        Assert.True(Wait.For(() => changed.Count > 0));
        Assert.Equal(("Busy", "InACall"), (changed[0].Availability, changed[0].Activity));

        await teams.SetPresence(new Presence { Availability = "Away", Activity = "Away" });
        await teams.SetStatusMessage(new StatusMessage { Message = new ItemBody { Content = "Back at 3", ContentType = "text" } });
        var presence = Cloud.Call(HttpMethod.Get, graph);
        Assert.Equal("Away", (string)presence["availability"]);
        Assert.Equal("Back at 3", (string)presence["statusMessage"]["message"]["content"]);

        // The poll reads back the presence set here without reporting it as a change.
        Thread.Sleep(1500);
        Assert.Single(changed);
    }

    [Fact]
    public void Teams_without_a_signed_in_account_asks_for_login()
    {
        using var teams = new TeamsConnector(Path.Combine(Cloud.Folder, "empty.cache"));
        var loginRequired = new ManualResetEventSlim();
        teams.LoginRequired += (s, e) => loginRequired.Set();
        teams.Connect();
        Assert.True(loginRequired.Wait(10000));
    }

    [Fact]
    public void Skype_presence_is_published_to_the_running_client()
    {
        SkypeIntegration.Instance.SetSkypePresence(SkypePresence.DoNotDisturb, "In a meeting");
        var self = LyncClient.GetClient(false).Self;
        Assert.True(Wait.For(() => self.Published.ContainsKey(PublishableContactInformationType.PersonalNote)));
        Assert.Equal(SkypePresence.DoNotDisturb, self.Published[PublishableContactInformationType.Availability]);
        Assert.Equal("In a meeting", self.Published[PublishableContactInformationType.PersonalNote]);
    }
}
