using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.DataLayer;
using Velrovo.IXNERO.Resources;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Web;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer;

public class LoginFinishedEventArgs : EventArgs
{
    public bool Success { get; }

    public LoginFinishedEventArgs(bool success)
    {
        Success = success;
    }
}

/// <summary>
/// The user's provisioning and everything that hangs on it: the phone-system server connection,
/// the SIP, chat and LDAP accounts, and the services the windows reach through it. A new identity
/// is empty until Login fetches its provisioning; the stored, active one is ProvisionedIdentity.
/// </summary>
public partial class Identity : BindableBase, IDisposable, IErrorLogProvider, IMyselfPerson
{
    /// <summary>
    /// Where the phone-system server hands out the provisioning of a user.
    /// </summary>
    private const string PROVISIONING_URL_MASK = "https://{0}/provisioning";
    private const int CROWN_LOGIN_TIMEOUT_MILLIS = 30000;

    private static readonly object provisioningLock = new();
    private static Identity provisionedIdentity;

    private readonly List<IAccount> accounts = [];
    private XElement provisioningXml;
    private CrownApiManager crownApi;
    private string username = "";
    private string serverName = "";
    private string hotDeskingId = "";
    private bool isConnecting;
    private bool disposed;

    public event EventHandler<LoginFinishedEventArgs> LoginFinished;

    public Identity()
    {
        UserSettings = new UserSettings();
    }

    private Identity(PROVISIONING provisioning) : this()
    {
        SetProvisioning(provisioning);
    }

    /// <summary>
    /// The identity of the stored, active provisioning; null before the first login.
    /// </summary>
    public static Identity ProvisionedIdentity
    {
        get
        {
            lock (provisioningLock)
            {
                if (provisionedIdentity == null)
                {
                    var stored = PROVISIONING.SelectBy(AppDb.Instance.DB).FirstOrDefault();
                    if (stored != null)
                    {
                        provisionedIdentity = new Identity(stored);
                    }
                }
                return provisionedIdentity;
            }
        }
    }

    public PROVISIONING Provisioning { get; private set; }

    public IUserSettings UserSettings { get; }

    /// <summary>
    /// The phone-system server connection of the current login; null while logged out.
    /// </summary>
    public ICrownAPIManager CrownApi => crownApi;

    public IReadOnlyList<IAccount> Accounts
    {
        get
        {
            lock (accounts)
            {
                return accounts.ToList();
            }
        }
    }

    internal SipAccount SipAccount => Accounts.OfType<SipAccount>().FirstOrDefault();

    internal XmppAccount XmppAccount => Accounts.OfType<XmppAccount>().FirstOrDefault();

    public string Username
    {
        get => username;
        set
        {
            username = value ?? "";
            OnPropertyChanged(nameof(Username));
        }
    }

    /// <summary>
    /// The phone-system server; a name without a dot is completed with the branding's postfix at
    /// login.
    /// </summary>
    public string ServerName
    {
        get => serverName;
        set
        {
            serverName = value ?? "";
            OnPropertyChanged(nameof(ServerName));
        }
    }

    public string HotDeskingId
    {
        get => hotDeskingId;
        set
        {
            hotDeskingId = value ?? "";
            OnPropertyChanged(nameof(HotDeskingId));
        }
    }

    public bool IsConnecting
    {
        get => isConnecting;
        set
        {
            isConnecting = value;
            OnPropertyChanged(nameof(IsConnecting));
        }
    }

    public bool IsLoggedIn { get; private set; }

    public bool IsOperatorMode => Settings.Instance.GetBool(SettingNames.IS_OPERATOR_MODE, false);

    public bool IsVisibleMode => Settings.Instance.GetBool(SettingNames.IS_VISIBLE_MODE, false);

    public long? CrownId => Provisioning?.PERSONID;

    #region IErrorLogProvider

    public string Email => (string)provisioningXml?.Element("email") ?? "";

    public string BrandingErrorMailTo => Brandings.ErrorMailAddress;

    public string PhoneNumber => AccountRow(AccountBase.TYPE_SIP)?.PHONENUMBER ?? "";

    public string SipUsername => AccountRow(AccountBase.TYPE_SIP)?.USERNAME ?? "";

    public string JID
    {
        get
        {
            var xmpp = AccountRow(AccountBase.TYPE_XMPP);
            return xmpp == null ? "" : xmpp.USERNAME + "@" + xmpp.SERVER;
        }
    }

    /// <summary>
    /// The SIP engine's own log, read part by part; null when no engine runs.
    /// </summary>
    public byte[] GetClientLog()
    {
        if (!SIP.Available)
        {
            return null;
        }
        var log = new List<byte>();
        int parts = SIP.InitiateGetClientLog();
        for (int part = 0; part < parts; part++)
        {
            log.AddRange(SIP.GetClientLogPart(part));
        }
        SIP.EndGetClientLog();
        return log.ToArray();
    }

    #endregion

    private ACCOUNT AccountRow(int accountType)
    {
        return Provisioning == null ? null : ACCOUNT.SelectBy(AppDb.Instance.DB, accountTypeId: accountType, provisioningId: Provisioning.PROVISIONINGID).FirstOrDefault();
    }

    private void SetProvisioning(PROVISIONING provisioning)
    {
        Provisioning = provisioning;
        provisioningXml = XElement.Parse(provisioning.LASTXML);
        Username = provisioning.ALIAS;
        ServerName = provisioning.SERVER;
        HotDeskingId = provisioning.HOTDESKINGID;
    }

    /// <summary>
    /// Fetches the provisioning with the user name, server and hot-desking id set on this identity
    /// and the password (or a provisioning link's token), stores it and logs in. LoginFinished
    /// tells the result; a refused login stores nothing.
    /// </summary>
    public void Login(string passwordOrToken)
    {
        IsConnecting = true;
        var server = ServerName.Contains('.') ? ServerName : ServerName + Brandings.ServerPostFix;
        Log.Info($"Requesting provisioning: server=\"{server}\"; user=\"{Username}\"; hotdeskingId=\"{HotDeskingId}\";", tag: Tag.Connection);
        var request = XmlWebRequest.Post(string.Format(PROVISIONING_URL_MASK, server), new Dictionary<string, string>
        {
            ["username"] = Username,
            ["password"] = passwordOrToken ?? "",
            ["hotdeskingid"] = HotDeskingId,
        });
        request.Finished += (s, e) =>
        {
            if (!e.Item.Success)
            {
                Log.Warn($"Provisioning refused: code={e.Item.HttpResultCode};", tag: Tag.Connection, exception: e.Item.Exception);
                IsConnecting = false;
                OnLoginFinished(false);
                return;
            }
            try
            {
                Provision(server, e.Item.Content);
                var crown = provisioningXml.Element("crown");
                StartSession((string)crown?.Element("loginname"), (string)crown?.Element("password"));
            }
            catch (Exception ex)
            {
                Log.Error("Error applying provisioning.", tag: Tag.Connection, exception: ex);
                IsConnecting = false;
                OnLoginFinished(false);
            }
        };
        request.RunParallel();
    }

    /// <summary>
    /// Logs in from the stored provisioning without asking; the phone-system server connection is
    /// built from its stored configuration.
    /// </summary>
    public void AutoLogin()
    {
        if (Provisioning == null || IsLoggedIn)
        {
            return;
        }
        IsConnecting = true;
        ThreadPool.QueueUserWorkItem(_ =>
        {
            try
            {
                var crown = provisioningXml.Element("crown");
                bool configured = Settings.Instance.GetProtectedSettingSlim(SettingNames.CrownAPI.CROWNAPI_CONFIG64, "") != "";
                StartSession(configured ? "" : (string)crown?.Element("loginname"), configured ? "" : (string)crown?.Element("password"));
            }
            catch (Exception ex)
            {
                Log.Error("Error logging in from the stored provisioning.", tag: Tag.Connection, exception: ex);
                IsConnecting = false;
                OnLoginFinished(false);
            }
        });
    }

    /// <summary>
    /// Stores the provisioning (over the one this identity had), its server settings and its
    /// accounts, and makes this the provisioned identity.
    /// </summary>
    private void Provision(string server, string xml)
    {
        var root = XElement.Parse(xml);
        var provisioning = Provisioning ?? new PROVISIONING { UUID = Guid.NewGuid().ToString(), CREATED = DateTime.UtcNow };
        provisioning.SERVER = server;
        provisioning.LASTXML = xml;
        provisioning.CHECKSUM = Checksum(xml);
        provisioning.ALIAS = Username;
        provisioning.HOTDESKINGID = HotDeskingId;
        provisioning.PERSONID = (int?)root.Element("personId");
        provisioning.MODIFIED = DateTime.UtcNow;
        // A row deleted since (a reset before a link's login) is stored anew.
        if (provisioning.PROVISIONINGID <= 0 || provisioning.Update(AppDb.Instance.DB).SuccessOrThrow().RowsAffected == 0)
        {
            provisioning.Insert(AppDb.Instance.DB).SuccessOrThrow();
        }
        SetProvisioning(provisioning);

        foreach (var setting in root.Elements("setting"))
        {
            Settings.Instance.SetServerValue((string)setting.Attribute("name"), setting.Value);
        }
        Settings.Instance.ReloadSettings();

        foreach (var entry in root.Elements("account"))
        {
            var account = (AccountBase)AccountBase.Create(this, new ACCOUNT
            {
                ACCOUNT_TYPEID = (int)entry.Attribute("type"),
                ALIAS = (string)entry.Element("alias") ?? "",
                USERNAME = (string)entry.Element("username") ?? "",
                PASSWORD = (string)entry.Element("password") ?? "",
                SERVER = (string)entry.Element("server") ?? "",
                REALM = (string)entry.Element("realm") ?? (string)entry.Element("server") ?? "",
                PORT = (int?)entry.Element("port") ?? 0,
                TRANSPORT_TYPEID = (int?)entry.Element("transport") ?? 1,
                PHONENUMBER = (string)entry.Element("phoneNumber") ?? "",
                VOICEBOXNUMBER = (string)entry.Element("voiceboxNumber") ?? "",
                AUTOCONNECT = 1,
            });
            account.InsertFromProvisioning();
        }

        lock (provisioningLock)
        {
            provisionedIdentity = this;
        }
    }

    private static long Checksum(string xml)
    {
        var hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(xml));
        return BitConverter.ToInt64(hash, 0);
    }

    /// <summary>
    /// Connects to the phone-system server (signing up when a login name is given), then logs in
    /// each stored account of the provisioning, and reports the login as finished.
    /// </summary>
    private void StartSession(string crownLoginName, string crownPassword)
    {
        crownApi = new CrownApiManager();
        using (var crownLoggedIn = new ManualResetEventSlim())
        {
            EventHandler finished = (s, e) => crownLoggedIn.Set();
            crownApi.LoginFinished += finished;
            crownApi.StartCrownAPI(Provisioning.SERVER, crownLoginName ?? "", crownPassword ?? "", HotDeskingId,
                Settings.Instance.GetBool(SettingNames.CrownAPI.ENABLE_API_LOGGING, false));
            crownLoggedIn.Wait(CROWN_LOGIN_TIMEOUT_MILLIS);
            crownApi.LoginFinished -= finished;
        }
        Log.Info($"Phone-system server connection: up={crownApi.IsAPIUpAndRunning};", tag: Tag.Connection);
        if (crownApi.IsAPIUpAndRunning)
        {
            StartCrownServices();
        }

        foreach (var row in ACCOUNT.SelectBy(AppDb.Instance.DB, provisioningId: Provisioning.PROVISIONINGID))
        {
            var account = AccountBase.Create(this, row);
            lock (accounts)
            {
                accounts.Add(account);
            }
            try
            {
                account.Login();
            }
            catch (Exception ex)
            {
                Log.Error($"Error logging in account: id={row.ACCOUNTID}; type={row.ACCOUNT_TYPEID};", tag: Tag.Connection, exception: ex);
            }
        }
        StartCallServices();

        IsLoggedIn = true;
        IsConnecting = false;
        OnLoginFinished(true);
    }

    /// <summary>
    /// Undoes Login: the services, the accounts and the phone-system server connection stop.
    /// </summary>
    public void Logout()
    {
        if (!IsLoggedIn && crownApi == null)
        {
            return;
        }
        Log.Info("Logging out.", tag: Tag.Connection);
        StopCallServices();
        StopCrownServices();
        foreach (var account in Accounts)
        {
            try
            {
                account.Logout();
                account.Dispose();
            }
            catch (Exception ex)
            {
                Log.Error($"Error logging out account: id={account.Id};", tag: Tag.Connection, exception: ex);
            }
        }
        lock (accounts)
        {
            accounts.Clear();
        }
        crownApi?.StopCrownAPI();
        crownApi = null;
        IsLoggedIn = false;
    }

    /// <summary>
    /// Forgets the provisioned identity (logging it out) and the settings its server set, so that
    /// this identity can be provisioned anew.
    /// </summary>
    public void ResetProvisioning()
    {
        Identity previous;
        lock (provisioningLock)
        {
            previous = provisionedIdentity;
            provisionedIdentity = null;
        }
        if (previous != null && previous != this)
        {
            previous.Logout();
        }
        Settings.Instance.ResetServerSettings();
        Settings.Instance.ReloadSettings();
    }

    public void SendProblemReport(string callId, string comment)
    {
        crownApi?.SendProblemReport(callId, comment);
    }

    partial void StartCrownServices();
    partial void StopCrownServices();
    partial void StartCallServices();
    partial void StopCallServices();

    protected virtual void OnLoginFinished(bool success)
    {
        Log.Info($"Login finished: success={success};", tag: Tag.Connection);
        LoginFinished?.Invoke(this, new LoginFinishedEventArgs(success));
    }

    public void Dispose()
    {
        if (!disposed)
        {
            disposed = true;
            Logout();
        }
    }
}
