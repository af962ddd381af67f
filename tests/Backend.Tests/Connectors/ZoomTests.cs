using System.Text.Json.Nodes;
using Velrovo.UniConnect.Zoom;
using Xunit;

namespace Backend.Tests.Connectors;

[Collection("Connectors")]
public class ZoomTests
{
    private const string Meetings = "https://zoom.us/v2/users/me/meetings";

    private static JsonArray AllMeetings() => (JsonArray)Cloud.Call(HttpMethod.Get, Meetings)["meetings"];

    [Fact]
    public void Zoom_call_creates_an_instant_meeting_opens_its_start_address_and_the_poll_reports_it_gone()
    {
        using var zoom = new ZoomConnector(new ZoomCredentials("zoom-app", "secret", "rt-zoom"));
        var states = new List<bool>();
        string joinUrl = null, refreshToken = null;
        zoom.MeetingState += (s, e) => { lock (states) states.Add(e.Item); };
        zoom.MeetingStarted += (s, e) => joinUrl = e.Item;
        zoom.RefreshTokenChanged += (s, e) => refreshToken = e.Item;

        // The first poll runs without an access token, is refused and refreshes the token.
        zoom.StartCheckThread();
        Assert.True(Wait.For(() => refreshToken != null));
        // A click while the poll is still pending is dropped, so it is repeated until one is taken.
        Assert.True(Wait.For(() => { if (joinUrl == null) { zoom.StartZoomCall(); Thread.Sleep(200); } return joinUrl != null; }));

        var meeting = AllMeetings().Last();
        Assert.Equal(1, (int)meeting["type"]);
        Assert.Equal((string)meeting["join_url"], joinUrl);
        Assert.True(Wait.For(() => Cloud.Opened.Contains((string)meeting["start_url"])));
        Assert.Equal([true], states);

        // Nobody started it from its start address, so the next poll (10 s later) finds it not live.
        Assert.True(Wait.For(() => states.Count == 2, 20));
        Assert.False(states[1]);
    }

    [Fact]
    public void Zoom_call_joins_the_live_instant_meeting_instead_of_creating_one()
    {
        var live = Cloud.Call(HttpMethod.Post, Meetings, "{\"type\":1,\"topic\":\"Daily\",\"pmi\":4155550123}");
        using (var client = new HttpClient()) client.GetAsync((string)live["start_url"]).Result.EnsureSuccessStatusCode();
        try
        {
            using var zoom = new ZoomConnector(new ZoomCredentials("zoom-app", "secret", "rt-zoom"));
            var live_ = new ManualResetEventSlim();
            string joinUrl = null;
            zoom.MeetingState += (s, e) => { if (e.Item) live_.Set(); };
            zoom.MeetingStarted += (s, e) => joinUrl = e.Item;
            zoom.StartCheckThread();
            Assert.True(live_.Wait(15000));
            var count = AllMeetings().Count;
            var opened = Cloud.Opened.Length;

            Assert.True(Wait.For(() => { if (joinUrl == null) { zoom.StartZoomCall(); Thread.Sleep(200); } return joinUrl != null; }));
            Assert.Equal((string)live["join_url"], joinUrl);
            Assert.Equal(count, AllMeetings().Count);
            Assert.Equal(opened, Cloud.Opened.Length);
        }
        finally
        {
            Cloud.Call(HttpMethod.Put, $"https://zoom.us/v2/meetings/{live["id"]}/status", "{\"action\":\"end\"}");
        }
    }

    [Fact]
    public void Zoom_with_a_refused_refresh_token_asks_for_login_and_continues_with_the_code_it_gets()
    {
        using var zoom = new ZoomConnector(new ZoomCredentials("zoom-app", "secret", "rt-revoked"));
        var loginRequired = new ManualResetEventSlim();
        string refreshToken = null;
        zoom.LoginRequired += (s, e) => loginRequired.Set();
        zoom.RefreshTokenChanged += (s, e) => refreshToken = e.Item;
        zoom.StartCheckThread();
        Assert.True(loginRequired.Wait(15000));
        Assert.StartsWith("https://zoom.us/oauth/authorize?response_type=code&client_id=zoom-app", zoom.AuthenticateUri);

        // The sign-in window hands back the code; the waiting poll then goes on with the new token,
        // and once it is through, a call is taken.
        string joinUrl = null;
        zoom.MeetingStarted += (s, e) => joinUrl = e.Item;
        zoom.SetAccessCode("code-zoom");
        Assert.True(Wait.For(() => refreshToken != null));
        Assert.StartsWith("rt-", refreshToken);
        Assert.True(Wait.For(() => { if (joinUrl == null) { zoom.StartZoomCall(); Thread.Sleep(200); } return joinUrl != null; }));

        // A sign-in window closed without a code ends the waiting poll, so the next call asks again.
        using var closed = new ZoomConnector(new ZoomCredentials("zoom-app", "secret", "rt-revoked"));
        int logins = 0;
        closed.LoginRequired += (s, e) => Interlocked.Increment(ref logins);
        closed.StartCheckThread();
        Assert.True(Wait.For(() => logins == 1));
        closed.SetAccessCode("");
        Assert.True(Wait.For(() => { closed.StartZoomCall(); Thread.Sleep(200); return logins >= 2; }));
    }
}
