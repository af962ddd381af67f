using System.Globalization;
using Velrovo.UniConnect.Cockpit;
using Velrovo.UniConnect.Crm;
using Velrovo.UniConnect.Mobimed;
using Velrovo.UniConnect.Salesforce;
using Velrovo.UniConnect.SearchEngine;
using Xunit;

namespace Backend.Tests.Connectors;

[Collection("Connectors")]
public class CrmTests
{
    private static CockpitConnector Cockpit(string refreshToken = "rt-cockpit") =>
        new(new CockpitCredentials(Cloud.Url + "/cockpit", "t1", "cockpit-app", "api://cockpit/.default", refreshToken));

    private static CrmConnector Dynamics() => new(new CrmCredentials { TenantId = "t1", ClientId = "crm-app", RefreshToken = "rt-crm", DynamicsUrl = Cloud.Url + "/org" });

    private static CrmConnector BusinessCentral(string refreshToken = "rt-crm") =>
        new(new CrmCredentials { TenantId = "t1", ClientId = "crm-app", RefreshToken = refreshToken, Environment = "Production", CompanyName = "CRONUS AG" });

    /// <summary>Registers the look-up connectors as the program does and waits until all report ready.</summary>
    private static (SearchManager, CockpitConnector, CrmConnector, CrmConnector) Register()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var manager = SearchManager.Instance;
        manager.SetCountryCode("DE");
        var engines = (Cockpit(), Dynamics(), BusinessCentral(), new MobimedConnector(new MobimedCredentials { BearerToken = "mobimed-key", Url = Cloud.Url + "/mobimed" }));
        var ready = new ManualResetEventSlim();
        manager.ReadyToSearch += (s, e) => ready.Set();
        manager.AddEngine(engines.Item1);
        manager.AddEngine(engines.Item2);
        manager.AddEngine(engines.Item3);
        manager.AddEngine(engines.Item4);
        manager.InitializeEngines();
        Assert.True(ready.Wait(20000));
        return (manager, engines.Item1, engines.Item2, engines.Item3);
    }

    [Fact]
    public void Caller_numbers_resolve_through_each_registered_lookup_connector_with_the_record_link()
    {
        var (manager, _, _, _) = Register();
        try
        {
            var anna = manager.ResolveNumber("030 1234567", "call-1");
            Assert.Equal(("Anna", "Berg", "Berg GmbH", "NV-Cockpit"), (anna.FirstName, anna.LastName, anna.CompanyName, anna.SearchEngineName));
            Assert.Contains("<NV>: https://cockpit.example/kontakt/17", anna.ContactSources);

            var carl = manager.ResolveNumber("0171 5550101", "call-2");
            Assert.Equal(("Carl", "Dorn", "Contoso AG", "Dynamics365"), (carl.FirstName, carl.LastName, carl.CompanyName, carl.SearchEngineName));
            Assert.Contains($"<crm>: {Cloud.Url}/org/main.aspx?pagetype=entityrecord&etn=contact&id=c-1", carl.ContactSources);
            var contoso = manager.ResolveNumber("030 5550100", "call-3");
            Assert.Equal(("", "Contoso AG"), (contoso.LastName, contoso.CompanyName));

            var vera = manager.ResolveNumber("0160 5550201", "call-4");
            Assert.Equal(("Vera", "Vogt", "BusinessCentral"), (vera.FirstName, vera.LastName, vera.SearchEngineName));
            Assert.Contains("<crm>: https://businesscentral.dynamics.com/t1/Production?company=CRONUS AG&page=26&filter='No.' IS '20000'", vera.ContactSources);

            var mia = manager.ResolveNumber("040 5550300", "call-5");
            Assert.Equal(("Mia", "Moser", "Mobimed"), (mia.FirstName, mia.LastName, mia.SearchEngineName));
            Assert.Contains("<Mobimed>: https://mobimed.example/p/7", mia.ContactSources);
            Assert.Contains("<MobimedId>:m-7", mia.ContactSources);

            Assert.Null(manager.ResolveNumber("030 9999999", "call-6"));

            // Cockpit trades its refresh token for a new access token before every look-up.
            Cloud.Server.ExpireAccessTokens();
            Assert.Equal("Anna", manager.ResolveNumber("+49 30 1234567", "call-7").FirstName);
        }
        finally
        {
            manager.UnloadEngines();
        }
    }

    [Fact]
    public void Contacts_are_found_by_name_through_the_crm_connectors()
    {
        var (manager, _, _, _) = Register();
        try
        {
            var contoso = manager.Search("contoso").ToList();
            Assert.Equal(["  Contoso AG", "Carl Dorn Contoso AG"], contoso.Select(r => $"{r.FirstName} {r.LastName} {r.CompanyName}").OrderBy(n => n));
            var carl = contoso.Single(r => r.FirstName == "Carl");
            Assert.Equal("+491715550101", carl.PhoneNumber);
            Assert.Equal(["<mobile>: +491715550101", "<phone>: +49305550100", "<mail>: info@contoso.example", $"<crm>: {Cloud.Url}/org/main.aspx?pagetype=entityrecord&etn=contact&id=c-1"], carl.ContactSources);

            var fabrikam = manager.Search("fabrikam").Single();
            Assert.Equal(("", "Fabrikam Ltd", "Fabrikam Ltd", "+49895550200"), (fabrikam.FirstName, fabrikam.LastName, fabrikam.CompanyName, fabrikam.PhoneNumber));
            Assert.Equal("<crm>: https://businesscentral.dynamics.com/t1/Production?company=CRONUS AG&page=21&filter='No.' IS '10000'", fabrikam.ContactSources.Last());
            Assert.Empty(manager.Search("nonumber"));
        }
        finally
        {
            manager.UnloadEngines();
        }
    }

    [Fact]
    public void The_found_record_is_handed_to_the_browser()
    {
        var (manager, cockpit, dynamics, _) = Register();
        try
        {
            var carl = manager.ResolveNumber("0171 5550101", "call-1");
            dynamics.OpenRecord(carl.ContactSources.Single(s => s.StartsWith("<crm>: ")));
            cockpit.OpenRecord("<NV>: https://cockpit.example/kontakt/17");
            // Cockpit opens web addresses only.
            cockpit.OpenRecord("<NV>: file:///etc/passwd");

            Assert.True(Wait.For(() => Cloud.Opened.Contains("https://cockpit.example/kontakt/17")));
            Assert.Contains($"{Cloud.Url}/org/main.aspx?pagetype=entityrecord&etn=contact&id=c-1", Cloud.Opened);
            Thread.Sleep(300);
            Assert.DoesNotContain(Cloud.Opened, o => o.StartsWith("file:"));
        }
        finally
        {
            manager.UnloadEngines();
        }
    }

    [Fact]
    public void A_refused_refresh_token_asks_for_login_and_the_code_from_the_sign_in_window_restores_lookups()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        using var cockpit = Cockpit("rt-revoked");
        var loginRequired = new ManualResetEventSlim();
        var ready = new ManualResetEventSlim();
        string refreshToken = null;
        cockpit.LoginRequired += (s, e) => loginRequired.Set();
        cockpit.EngineReady += (s, e) => ready.Set();
        cockpit.RefreshTokenChanged += (s, e) => refreshToken = e.Item;
        var tags = new List<string>();

        Assert.Null(cockpit.ResolveNumber("+49301234567", "call-1", null, ref tags));
        Assert.True(loginRequired.IsSet);
        Assert.Contains("client_id=cockpit-app&response_type=code", cockpit.AuthenticateUri);

        // A code the server refuses asks for login again.
        loginRequired.Reset();
        cockpit.SetAccessCode("code-unknown");
        Assert.True(loginRequired.Wait(10000));

        cockpit.SetAccessCode("code-cockpit");
        Assert.True(ready.Wait(10000));
        Assert.StartsWith("rt-", refreshToken);
        Assert.Equal("Anna", cockpit.ResolveNumber("+49301234567", "call-2", null, ref tags).FirstName);

        using var crm = BusinessCentral("rt-revoked");
        var crmLogin = new ManualResetEventSlim();
        var crmReady = new ManualResetEventSlim();
        crm.LoginRequired += (s, e) => crmLogin.Set();
        crm.EngineReady += (s, e) => crmReady.Set();
        crm.Initialize();
        // The pass without a client still ends and reports ready, after asking for login.
        Assert.True(crmReady.Wait(10000));
        Assert.True(crmLogin.IsSet);
    }

    [Fact]
    public void Salesforce_renews_its_token_or_asks_for_login()
    {
        using var salesforce = new SalesforceConnector(new SalesforceCredentials("sf-app", "sf-secret", "rt-sf"));
        string refreshToken = null;
        var ready = new ManualResetEventSlim();
        salesforce.RefreshTokenChanged += (s, e) => refreshToken = e.Item;
        salesforce.EngineReady += (s, e) => ready.Set();
        salesforce.Initialize();
        Assert.True(Wait.For(() => refreshToken != null));
        Assert.True(ready.Wait(10000));

        using var refused = new SalesforceConnector(new SalesforceCredentials("sf-app", "sf-secret", "rt-revoked"));
        var loginRequired = new ManualResetEventSlim();
        refused.LoginRequired += (s, e) => loginRequired.Set();
        refused.Initialize();
        Assert.True(loginRequired.Wait(10000));
    }

    [Fact]
    public void A_mobimed_answer_that_is_not_json_ends_the_lookup_without_a_contact()
    {
        var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        free.Start();
        int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using var api = new System.Net.HttpListener();
        api.Prefixes.Add($"http://127.0.0.1:{port}/");
        api.Start();
        _ = api.GetContextAsync().ContinueWith(t =>
        {
            t.Result.Response.OutputStream.Write("<html>Wartung</html>"u8);
            t.Result.Response.Close();
        });
        using var mobimed = new MobimedConnector(new MobimedCredentials { BearerToken = "mobimed-key", Url = $"http://127.0.0.1:{port}" });
        var tags = new List<string>();
        SearchResult found = new();
        var lookup = new Thread(() => found = mobimed.ResolveNumber("+49405550300", "call-1", null, ref tags));
        lookup.Start();
        Assert.True(lookup.Join(10000));
        Assert.Null(found);
    }
}
