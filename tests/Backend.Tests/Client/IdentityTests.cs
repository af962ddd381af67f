using Backend.Tests.Crown;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.DataLayer;
using Velrovo.UniConnect.Pjsip;
using Xunit;

namespace Backend.Tests.Client;

/// <summary>
/// The business layer's core as App.xaml.cs and the login screen drive it.
/// </summary>
[Collection("Client")]
public class IdentityTests(CrownTrust trust)
{
    private static IEnumerable<PROVISIONING> Provisionings => PROVISIONING.SelectBy(AppDb.Instance.DB);
    private static IEnumerable<ACCOUNT> AccountRows => ACCOUNT.SelectBy(AppDb.Instance.DB);

    [Fact]
    public void LoginStoresProvisioningAndLogsEveryAccountIn_WrongPasswordStoresNothing()
    {
        using var s = ClientSession.Started(trust);
        var refused = s.NewIdentity();
        Assert.False(s.Login(refused, "wrong"));
        Assert.Empty(Provisionings);
        Assert.Null(Identity.ProvisionedIdentity);

        var identity = s.NewIdentity();
        Assert.True(s.Login(identity, ClientSession.Password));
        var stored = Assert.Single(Provisionings);
        Assert.Equal((s.Server, "desk-7", 1), (stored.SERVER, stored.HOTDESKINGID, stored.PERSONID));
        Assert.Contains("<crown>", stored.LASTXML);
        Assert.Equal(new[] { 1, 2, 3 }, AccountRows.Select(a => a.ACCOUNT_TYPEID).Order());
        Assert.True(Settings.Instance.IsLockedValue("EnableChat"));
        Assert.True(identity.UserSettings.AllowRedirect);
        Assert.Same(identity, Identity.ProvisionedIdentity);
        Assert.True(identity.CrownApi.IsAPIUpAndRunning);
        Assert.All(identity.Accounts.Where(a => a is not LdapAccount), a => Assert.True(a.IsConnected, a.GetType().Name));
        Assert.True(identity.IsXmppOnline);
        Assert.Equal(("201", "anna@localhost"), (identity.PhoneNumber, identity.JID));
    }
}
