using System.Collections.Generic;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.DataLayer;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip;
using Velrovo.UniConnect.Pjsip.Common;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// The telephony account: registers at the SIP server through the engine 004 chooses (local,
/// Citrix remote or CTI), which is created and started with the first account.
/// </summary>
public class SipAccount : AccountBase
{
    /// <summary>
    /// How long a login waits for the registration.
    /// </summary>
    private const int REGISTRATION_TIMEOUT_MILLIS = 5000;

    public SipAccount(Identity identity, ACCOUNT account) : base(identity, account)
    {
    }

    /// <summary>
    /// The engine's account while logged in; its calls and call events are the identity's.
    /// </summary>
    public ISipAccount Sip { get; private set; }

    public string VoiceBoxNumber => DbAccount.VOICEBOXNUMBER;

    public override void Login()
    {
        IsConnecting = true;
        if (!SIP.Available)
        {
            // CTI mode needs both the permission and the user's choice.
            bool isCti = Identity.UserSettings.AllowCti && Identity.UserSettings.SetCtiMode;
            SIP.Create(suppressCitrix: !Settings.Instance.GetBool(SettingNames.CHECK_CITRIX, true), isCti: isCti);
        }
        if (!SIP.IsRunning)
        {
            SIP.Start(Identity.UserSettings.EnableSipDetailLogging);
            AudioDeviceManager.Instance.ApplyMicrophoneAndEcho();
        }
        var accountParams = new Dictionary<string, object>
        {
            [AccountConfigParamName.Username] = DbAccount.USERNAME,
            [AccountConfigParamName.Realm] = DbAccount.REALM,
            [AccountConfigParamName.Host] = DbAccount.SERVER,
            [AccountConfigParamName.Password] = DbAccount.PASSWORD,
            [AccountConfigParamName.Transport] = TRANSPORT_TYPE.SelectPrimary(AppDb.Instance.DB, DbAccount.TRANSPORT_TYPEID).NAME,
        };
        Identity.AddCallManager(accountParams);
        Log.Info($"Logging in SIP account: user=\"{DbAccount.USERNAME}\"; realm=\"{DbAccount.REALM}\"; mode={SIP.RuntimeMode};", tag: Tag.Connection);
        Sip = SIP.CreateAccount(accountParams, REGISTRATION_TIMEOUT_MILLIS);
        Sip.AccountStateChanged += Sip_AccountStateChanged;
        IsConnecting = false;
        SetConnected(Sip.IsConnected);
    }

    private void Sip_AccountStateChanged(object sender, AccountStateEventArgs e)
    {
        Log.Info($"SIP registration state: connected={e.IsConnected}; status={e.Status} {e.StatusCode};", tag: Tag.Connection);
        SetConnected(e.IsConnected);
    }

    private void SetConnected(bool connected)
    {
        if (connected != IsConnected)
        {
            IsConnected = connected;
            OnConnectionStateChanged(new ConnectionStateEventArgs(connected));
        }
    }

    public override void Logout()
    {
        if (Sip != null)
        {
            Sip.AccountStateChanged -= Sip_AccountStateChanged;
            SIP.DestroyAccount(Sip);
            Sip = null;
        }
        SetConnected(false);
    }

    public override void UpdatePassword(string newPassword)
    {
        Password = newPassword;
        Logout();
        Login();
    }
}
