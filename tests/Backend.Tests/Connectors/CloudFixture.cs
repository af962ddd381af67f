using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using CloudServices;
using Xunit;

namespace Backend.Tests.Connectors;

[CollectionDefinition("Connectors", DisableParallelization = true)]
public class ConnectorsCollection : ICollectionFixture<CloudFixture> { }

public sealed class CloudFixture : IDisposable
{
    public CloudFixture() => _ = Cloud.Server;

    public void Dispose() => Cloud.Stop();
}

/// <summary>
/// One stand-in of the outside services for the whole test run: settings-read URLs point at
/// 127.0.0.1 directly; fixed host names reach it through the default proxies, with its test
/// authority trusted in the user's root store. A stand-in browser (xdg-open on PATH) records the
/// addresses the connectors hand to the shell.
/// </summary>
public static class Cloud
{
    private static readonly JsonObject Data = (JsonObject)JsonNode.Parse("""
    {
      "oauth": { "refreshTokens": ["rt-cockpit", "rt-crm", "rt-zoom", "rt-sf"], "codes": ["code-zoom", "code-cockpit"], "accessTokens": ["at-static", "at-teams", "mobimed-key"] },
      "cockpit": [ { "numbers": ["+49301234567"], "vorname": "Anna", "nachname": "Berg", "firma": "Berg GmbH",
                     "link": { "label": "Akte", "url": "https://cockpit.example/kontakt/17" } } ],
      "dynamics": { "pageSize": 1,
        "accounts": [ { "accountid": "a-1", "name": "Contoso AG", "telephone1": "+49 30 5550100", "emailaddress1": "info@contoso.example" } ],
        "contacts": [ { "contactid": "c-1", "_parentcustomerid_value": "a-1", "firstname": "Carl", "lastname": "Dorn", "mobilephone": "+49 171 5550101" },
                      { "contactid": "c-2", "firstname": "Nora", "lastname": "Nonumber" } ] },
      "businessCentral": { "Production": { "CRONUS AG": {
        "customers": [ { "number": "10000", "displayName": "Fabrikam Ltd", "phoneNumber": "+49 89 5550200", "email": "fab@example.test" } ],
        "vendors": [ { "number": "20000", "displayName": "Vendor One", "givenName": "Vera", "surname": "Vogt", "mobilePhone": "+49 160 5550201" } ],
        "employees": [ { "number": "E1", "displayName": "Nobody" } ] } } },
      "mobimed": [ { "id": "m-7", "firstName": "Mia", "lastName": "Moser", "phoneBusiness": "+49 40 5550300", "url": "https://mobimed.example/p/7" } ],
      "zoom": { "meetings": [] },
      "graph": { "presence": { "availability": "Busy", "activity": "InACall" } }
    }
    """);

    public static readonly string Folder = Directory.CreateTempSubdirectory("connectors").FullName;
    private static readonly string opened = Path.Combine(Folder, "opened.txt");
    public static readonly CloudServer Server = Start();
    public static string Url => $"http://127.0.0.1:{Server.Port}";

    private static CloudServer Start()
    {
        File.WriteAllText(Path.Combine(Folder, "data.json"), Data.ToJsonString());
        var server = new CloudServer(Path.Combine(Folder, "data.json"));
        server.Start();
        WebRequest.DefaultWebProxy = HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{server.Port}", true);
        RootStore.Trust(server.Authority);
        var bin = Directory.CreateDirectory(Path.Combine(Folder, "bin")).FullName;
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" >> '{opened}'\n");
        File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), (UnixFileMode)0b111_101_101);
        Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        return server;
    }

    public static void Stop()
    {
        Server.Dispose();
        RootStore.Trust(Server.Authority, false);
        Directory.Delete(Folder, true);
    }

    /// <summary>The addresses handed to the browser so far.</summary>
    public static string[] Opened => File.Exists(opened) ? File.ReadAllLines(opened) : [];

    /// <summary>Calls the stand-in with a token it knows, as a test's own look at its state.</summary>
    public static JsonNode Call(HttpMethod method, string url, string json = null)
    {
        using var client = new HttpClient();
        var request = new HttpRequestMessage(method, url);
        request.Headers.Authorization = new("Bearer", "at-static");
        if (json != null) request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
        var body = client.Send(request).EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        return body.Length == 0 ? null : JsonNode.Parse(body);
    }
}

/// <summary>
/// Lets this user trust a test authority, or no longer: the CurrentUser Root store, which .NET on
/// Linux consults when it checks a chain.
/// </summary>
public static class RootStore
{
    public static void Trust(X509Certificate2 authority, bool trust = true)
    {
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        if (trust) store.Add(authority); else store.Remove(authority);
    }
}

public static class Wait
{
    public static bool For(Func<bool> condition, int seconds = 15)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition() && DateTime.Now < end) Thread.Sleep(50);
        return condition();
    }
}
