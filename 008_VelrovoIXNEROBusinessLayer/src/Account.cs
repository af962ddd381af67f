/*
 * Wraps one ACCOUNT database row in an account object shared by the SIP, XMPP and LDAP subclasses,
 * which supply login, logout and password changes. Create picks the subclass from the row's type
 * id, and the constructor ties the row to the identity's provisioning id. Each settable property
 * writes into the row and then calls SaveToDb. SaveToDb persists only rows that already have a
 * positive ACCOUNTID, so new rows reach the database through InsertFromProvisioning. The
 * connection flags raise property-change notifications, and the ConnectionStateChanged event is
 * raised only via the protected OnConnectionStateChanged.
 */
using System;
using System.Linq;
using Velrovo.IXNERO.DataLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Platform.Data;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Cockpit;
using Velrovo.UniConnect.Crown;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.BusinessLayer;

public delegate void ConnectionStateChangedHandler(IAccount sender, ConnectionStateEventArgs e);

public abstract class AccountBase : BindableBase, IAccount
{
    public const int TYPE_SIP = 1;
    public const int TYPE_XMPP = 2;
    public const int TYPE_LDAP = 3;

    public event ConnectionStateChangedHandler ConnectionStateChanged;

    private bool isConnected;
    private bool connecting;
    private bool disposedValue;

    public abstract void Login();
    public abstract void Logout();
    public abstract void UpdatePassword(string newPassword);

    internal static IAccount Create(Identity identity, ACCOUNT account)
    {
        switch (account.ACCOUNT_TYPEID)
        {
            case TYPE_SIP:
                return new SipAccount(identity, account);
            case TYPE_XMPP:
                return new XmppAccount(identity, account);
            case TYPE_LDAP:
                return new LdapAccount(identity, account);
            default:
                // Any type id other than the three constants is treated as bad stored data, and
                // the message names both the type id and ACCOUNTID.
                throw new InvalidOperationException(
                    $"{App.GetCurrentMethod()} failed: Invalid Account Type {account.ACCOUNT_TYPEID} found in database: Accountid={account.ACCOUNTID};");
        }
    }
    
    protected AccountBase(Identity identity, ACCOUNT dbAccount=null)
    {
        Identity = identity;
        // A missing row is replaced by a fresh ACCOUNT. In both cases the provisioning id is
        // overwritten with the identity's.
        DbAccount = dbAccount ?? new ACCOUNT();
        DbAccount.PROVISIONINGID = identity.Provisioning.PROVISIONINGID;
    }

    public Identity Identity { get; private set; }
    protected ACCOUNT DbAccount { get; set; }
    
    public int Id => DbAccount.ACCOUNTID;
    /// <summary>
    /// A zero or negative id counts as not yet stored.
    /// </summary>
    public bool ExistsInDb => DbAccount.ACCOUNTID > 0;
    
    private void CheckAlias()
    {
        // Whitespace-only aliases are replaced as well, e.g. USERNAME "u1" and SERVER "srv" give
        // "u1@srv".
        if (string.IsNullOrWhiteSpace(DbAccount.ALIAS))
        {
            DbAccount.ALIAS = DbAccount.USERNAME + "@" + DbAccount.SERVER;
        }
    }

    public void SaveToDb()
    {
        // Rows not yet stored are skipped without error, so setters on a new account change only
        // memory until InsertFromProvisioning runs.
        if (ExistsInDb)
        {
            CheckAlias();
            DbAccount.MODIFIED = DateTime.UtcNow;
            DbAccount.Update(AppDb.Instance.DB);
        }
    }

    internal void InsertFromProvisioning()
    {
        // Finds a stored row with the same account type and provisioning id, so repeated
        // provisioning reuses that row instead of adding another.
        ACCOUNT existing = ACCOUNT.SelectBy(AppDb.Instance.DB,
                                            accountTypeId:DbAccount.ACCOUNT_TYPEID,
                                            provisioningId:Identity.Provisioning.PROVISIONINGID).FirstOrDefault();
        // e.g. a match with ACCOUNTID 7 gives this row id 7, and it is then updated; with no match
        // the current id is kept.
        DbAccount.ACCOUNTID = existing?.ACCOUNTID ?? DbAccount.ACCOUNTID;
        CheckAlias();
        DbAccount.PROVISIONINGID = Identity.Provisioning.PROVISIONINGID;
        DbAccount.PROVISIONED = 1;
        if (ExistsInDb)
        {
            if (existing != null)
            {
                // Keeps the original creation time when a matched row is overwritten.
                DbAccount.CREATED = existing.CREATED;
            }
            SaveToDb();
        }
        else
        {
            // Reached only when there is no match and the current id is not positive.
            DbAccount.CREATED = DateTime.UtcNow;
            DbAccount.Insert(AppDb.Instance.DB);
        }
    }

    public string Alias
    {
        get => DbAccount.ALIAS;
        set
        {
            DbAccount.ALIAS = value;
            SaveToDb();
        }
    }

    public string Username
    {
        get => DbAccount.USERNAME;
        set
        {
            DbAccount.USERNAME = value;
            SaveToDb();
        }
    }

    public string Password
    {
        get => DbAccount.PASSWORD;
        set
        {
            DbAccount.PASSWORD = value;
            SaveToDb();
        }
    }

    public string Server
    {
        // Reads REALM, while the setter writes the same value to both REALM and SERVER, the latter
        // used by CheckAlias.
        get => DbAccount.REALM;
        set
        {
            DbAccount.REALM = value;
            DbAccount.SERVER = value;
            SaveToDb();
        }
    }

    public int Port
    {
        get => DbAccount.PORT;
        set
        {
            DbAccount.PORT = value;
            SaveToDb();
        }
    }

    public bool IsAutoConnect
    {
        // Stored as an int flag, and only 1 reads as true.
        get => DbAccount.AUTOCONNECT == 1;
        set
        {
            DbAccount.AUTOCONNECT = value ? 1 : 0;
            SaveToDb();
        }
    }

    protected virtual void OnConnectionStateChanged(ConnectionStateEventArgs e)
    {
        Log.Debug("Raising event \"ConnectionStateChanged\".", tag: Tag.Presence);
        // With no subscribers this does nothing.
        ConnectionStateChanged?.Invoke(this, e);
    }

    public bool IsConnected
    {
        get => isConnected;
        protected set
        {
            isConnected = value;
            OnPropertyChanged(nameof(IsConnected));
        }
    }

    public bool IsConnecting
    {
        get => connecting;
        protected set
        {
            connecting = value;
            OnPropertyChanged(nameof(IsConnecting));
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            // Only marks the object disposed, so repeated calls do nothing. Derived overrides can
            // add cleanup.
            disposedValue = true;
        }
    }
    public void Dispose()
    {
        // Ändere diesen Code nicht. Fügen Sie Bereinigungscode in der Methode "Dispose(bool disposing)" ein.
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
