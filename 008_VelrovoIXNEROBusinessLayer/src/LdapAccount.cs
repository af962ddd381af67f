using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.DataLayer;
using Velrovo.UniConnect.SearchEngine.ADEngine;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// The directory account: its server holds the LDAP path that the directory search engine
/// searches, where the settings enable LDAP search.
/// </summary>
public class LdapAccount : AccountBase
{
    public LdapAccount(Identity identity, ACCOUNT account) : base(identity, account)
    {
    }

    public override void Login()
    {
        if (!Settings.Instance.GetBool(SettingNames.SearchEngine.SEARCH_USE_LDAP, false))
        {
            return;
        }
        CommunicationControl.Add("Ldap", () => new ADEngine(DbAccount.SERVER));
        IsConnected = true;
        OnConnectionStateChanged(new ConnectionStateEventArgs(true));
    }

    public override void Logout()
    {
        if (IsConnected)
        {
            IsConnected = false;
            OnConnectionStateChanged(new ConnectionStateEventArgs(false));
        }
    }

    public override void UpdatePassword(string newPassword)
    {
        Password = newPassword;
        Logout();
        Login();
    }
}
