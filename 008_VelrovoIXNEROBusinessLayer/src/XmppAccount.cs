using System.IO;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.ChatBase;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Mappers;
using Velrovo.IXNERO.DataLayer;
using Velrovo.IXNERO.Events;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// The chat account: starts the chat core (once a process) over XMPP with the account's JID,
/// password, server and port, where the settings allow chat.
/// </summary>
public class XmppAccount : AccountBase
{
    public XmppAccount(Identity identity, ACCOUNT account) : base(identity, account)
    {
    }

    /// <summary>
    /// The chat core's connection; null before the first login.
    /// </summary>
    public IChatManageService Chat { get; private set; }

    public string Jid => DbAccount.USERNAME + "@" + DbAccount.SERVER;

    /// <summary>
    /// The XMPP resource of this client, with the hot-desking id where one is set.
    /// </summary>
    public string Resource => string.IsNullOrEmpty(Identity.HotDeskingId) ? Properties.Resources.XMPPResourceName : $"{Properties.Resources.XMPPResourceName}-{Identity.HotDeskingId}";

    public override void Login()
    {
        if (!Identity.UserSettings.IsChatEnabled)
        {
            Log.Info("Chat is disabled; the XMPP account stays offline.", tag: Tag.Connection);
            return;
        }
        IsConnecting = true;
        // The chat core is one per process: only the first login builds it.
        if (CoreBootstrapper.Container == null)
        {
            var crypt = new DataCrypt();
            var events = new EventAggregator();
            var repository = new ChatRepository(Path.Combine(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME, string.Format(FilesAndFolders.CHATDB_FILENAME, DbAccount.USERNAME)), crypt);
            CoreBootstrapper.Bootstrap(() => events, () => new XmppProtocol(repository, events), () => crypt, () => repository, new XmppMessageMapper(crypt));
        }
        Chat = CoreBootstrapper.Container.GetInstance<IChatManageService>();
        Log.Info($"Logging in XMPP account: jid=\"{Jid}\"; port={DbAccount.PORT};", tag: Tag.Connection);
        Chat.Connect(new XmppProtocolConnectParameter(DbAccount.SERVER, DbAccount.PORT, DbAccount.USERNAME, DbAccount.PASSWORD, Resource, false));
        IsConnecting = false;
        IsConnected = Chat.IsConnected;
        OnConnectionStateChanged(new ConnectionStateEventArgs(IsConnected));
    }

    public override void Logout()
    {
        if (Chat != null && Chat.IsConnected)
        {
            Chat.Disconnect();
        }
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
