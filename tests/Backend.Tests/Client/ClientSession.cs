using System.Globalization;
using System.Xml.Linq;
using Backend.Tests.Chat;
using Backend.Tests.Crown;
using Backend.Tests.Data;
using Backend.Tests.Sip;
using Velrovo.IXNERO.BusinessLayer;
using Xunit;

namespace Backend.Tests.Client;

/// <summary>
/// The business layer is one per process (app database, settings, SIP engine, chat core), so its
/// tests run one at a time, after the parallel ones.
/// </summary>
[CollectionDefinition("Client", DisableParallelization = true)]
public class ClientCollection : ICollectionFixture<CrownTrust> { }

/// <summary>
/// The stand-ins a logged-in client talks to: the phone-system server with its provisioning
/// service, prosody for chat and sipp for SIP (both for user anna), and an identity logged in
/// through Login as the login screen does it, from a clean app database.
/// </summary>
internal sealed class ClientSession : IDisposable
{
    public const string User = "anna", Password = "anna-secret", HotDeskingId = "desk-7";

    public ProsodyServer Prosody { get; } = new("anna", "ben", "carla");
    public CrownServer.CrownServer Crown { get; }
    public Sipp Sipp { get; }
    public Identity Identity { get; private set; }
    public string Server => "127.0.0.1:" + Crown.Port;

    private ClientSession(CrownTrust trust, string sippOnInvite, string sippAfterRegister, IDictionary<string, string> settings)
    {
        _ = TestConfigHome.Folder;
        // The client runs in a culture with a region (numbers are read in it), on every thread.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
        Reset();
        var data = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "crown-data.xml"));
        var provisioning = data.Root!.Elements("user").Single(u => (string?)u.Attribute("loginName") == User).Element("provisioning")!;
        provisioning.Elements("account").Single(a => (string?)a.Attribute("type") == "2").SetElementValue("port", Prosody.Port);
        foreach (var (name, value) in settings ?? new Dictionary<string, string>())
            provisioning.Add(new XElement("setting", new XAttribute("name", name), value));
        var file = Path.Combine(Prosody.Folder, "crown-data.xml");
        data.Save(file);
        Crown = new CrownServer.CrownServer(0, file, trust.Certificate);
        Sipp = new Sipp(User, sippOnInvite, sippAfterRegister);
    }

    /// <summary>Forgets the previous session's provisioning, as a provisioning link does.</summary>
    public static void Reset()
    {
        Identity.ProvisionedIdentity?.Dispose();
        new Identity().ResetProvisioning();
        DBCleaner.Instance.ResetAll();
    }

    /// <summary>The stand-ins, without logging in.</summary>
    public static ClientSession Started(CrownTrust trust, string sippOnInvite = "", string sippAfterRegister = "", IDictionary<string, string>? settings = null) =>
        new(trust, sippOnInvite, sippAfterRegister, settings!);

    public static ClientSession LoggedIn(CrownTrust trust, string sippOnInvite = "", string sippAfterRegister = "", IDictionary<string, string>? settings = null)
    {
        var session = Started(trust, sippOnInvite, sippAfterRegister, settings);
        Assert.True(session.Login(session.NewIdentity(), Password), "login failed");
        return session;
    }

    public Identity NewIdentity() => new() { Username = User, ServerName = Server, HotDeskingId = HotDeskingId };

    /// <summary>Logs the identity in and waits for LoginFinished; returns its Success.</summary>
    public bool Login(Identity identity, string passwordOrToken) => Await(identity, () => identity.Login(passwordOrToken));

    /// <summary>Runs a login start and waits for the identity's LoginFinished.</summary>
    public bool Await(Identity identity, Action start)
    {
        var done = new TaskCompletionSource<bool>();
        EventHandler<LoginFinishedEventArgs> handler = (s, e) => done.TrySetResult(e.Success);
        identity.LoginFinished += handler;
        start();
        Assert.True(done.Task.Wait(60000), "login did not finish");
        identity.LoginFinished -= handler;
        Identity = identity;
        return done.Task.Result;
    }

    public void Dispose()
    {
        Identity?.Dispose();
        Sipp.Dispose();
        Crown.Dispose();
        Prosody.Dispose();
    }
}
