using System;
using System.Linq;
using System.Windows;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.ChatBase;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Data.Mappers;
using Velrovo.IXNERO.ChatBase.UI;
using Velrovo.IXNERO.Events;
using Velrovo.IXNERO.UI.Controls;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using static Velrovo.IXNERO.Resources.Const;
using ChatServices = Velrovo.IXNERO.ChatBase.Abstractions.Services;
using LogTag = Velrovo.UniConnect.Logging.Tag;

namespace Velrovo.IXNERO.UI;

/// <summary>
/// What a main window (identity window or operator screen) joins to its identity beyond its own
/// views: the ringing screen for every call that rings in, the chat windows (014's UI over the
/// chat core) from when the chat account is first online, and the controls' static events (call,
/// chat, forwarding, notes, favourites, connectors, Outlook contacts), which act on the identity of
/// the main window created last.
/// </summary>
public sealed class ClientJoins : IDisposable
{
    private static ClientJoins current;

    private readonly Identity identity;
    private readonly MenuViewModel menu;
    private readonly Func<SystemTray> systemTray;
    private readonly Window owner;
    private readonly AvatarCache<string> avatarCache = new();
    private XmppAccount xmppAccount;
    private bool disposed;

    static ClientJoins()
    {
        CallHistoryContact.CallClicked += (s, e) => current?.Call(e.Item.DataContext as IPerson, false);
        CallHistoryContact.VideoClicked += (s, e) => current?.Call(e.Item.DataContext as IPerson, true);
        CallHistoryContact.ChatClicked += (s, e) => current?.Chat(e.Item.DataContext as IPerson);
        CallHistoryContact.CallReminderClicked += (s, e) => current?.ToggleCallReminder(e.Item);
        CallHistoryContact.CrmClick += (s, e) => current?.OpenSource(e.Item, Strings.Crm.CRM_TAG);
        CallHistoryContact.CockpitClick += (s, e) => current?.OpenSource(e.Item, Strings.NV.NV_TAG);
        CallHistoryContact.ZohoClick += (s, e) => current?.OpenSource(e.Item, Strings.Zoho.ZOHO_TAG);
        CallHistoryContact.MobimedClick += (s, e) => current?.OpenSource(e.Item, Strings.Mobimed.MOBIMED_TAG);
        CallHistoryContact.EditNotesClick += (s, e) => current?.OpenCallNotes(e.Item);
        CallHistoryContact.SendNotesClick += (s, e) => current?.OpenCallNotes(e.Item);
        CallHistoryContact.ManualFavouriteClicked += (s, e) => current?.OpenManualFavourite(e.Item);
        CallHistoryContact.SetForwardClicked += (s, e) => current?.menu.OpenSetForward(e.Item);
        CallHistoryContact.CreateOutlookContactClicked += (s, e) => current?.identity.CreateOutlookContact(e.Item.DataContext as IPerson);
        SearchResultItem.CallClicked += (s, e) => current?.Call(e.Item.DataContext as IPerson, false);
        SearchResultItem.VideoClicked += (s, e) => current?.Call(e.Item.DataContext as IPerson, true);
        SearchResultItem.ChatClicked += (s, e) => current?.Chat(e.Item.DataContext as IPerson);
        SearchResultItem.AldebexClicked += (s, e) => current?.InviteScreenSharing(e.Item.DataContext as IPerson);
        SearchResultItem.SetForwardClicked += (s, e) => current?.menu.OpenSetForward(e.Item);
        CallHistoryItem.MakeCall += (s, e) => current?.CallBack(s as CallHistoryItem);
    }

    public ClientJoins(Identity identity, MenuViewModel menu, Func<SystemTray> systemTray, Window owner)
    {
        this.identity = identity;
        this.menu = menu;
        this.systemTray = systemTray;
        this.owner = owner;
        current = this;
        identity.IncomingCall += Identity_IncomingCall;
        identity.LoginFinished += Identity_LoginFinished;
        owner.Closed += (s, e) => Dispose();
        if (identity.IsLoggedIn)
        {
            JoinChatAccount();
        }
    }

    #region ringing screen

    private void Identity_IncomingCall(object sender, ItemEventArgs<IPhoneCall> e)
    {
        var call = e.Item;
        owner.Dispatcher.BeginInvoke(new Action(() =>
        {
            // A call that stopped ringing before this ran gets no screen.
            if (!call.IsRinging)
            {
                return;
            }
            try
            {
                var screen = new RingingScreen(call, identity.ActiveCallManager, avatarCache,
                    (phoneCall, member) => phoneCall.Forward(member.InternalNumber),
                    OpenCallForward,
                    person => OpenSource(person, Strings.Crm.CRM_TAG),
                    person => OpenSource(person, Strings.NV.NV_TAG),
                    person => OpenSource(person, Strings.Zoho.ZOHO_TAG),
                    person => OpenSource(person, Strings.Mobimed.MOBIMED_TAG),
                    menu, systemTray());
                if (call.IsRinging)
                {
                    screen.Show();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Could not open the ringing screen.", tag: LogTag.UICall, exception: ex);
            }
        }));
    }

    /// <summary>
    /// Forwarding a ringing call to a number typed in the forwarding window.
    /// </summary>
    private void OpenCallForward(IPhoneCall call)
    {
        var viewModel = new SetForwardViewModel(new CallForwarding(call));
        var window = new SetForwardWindow { DataContext = viewModel };
        viewModel.SaveForward += (s, e) => window.Close();
        call.Terminated += (s, e) => window.Dispatcher.BeginInvoke(new Action(window.Close));
        window.Show();
    }

    /// <summary>
    /// The forwarding window's target for one call: forwarding it is forwarding the call. A
    /// single call has no standing forwarding to reset.
    /// </summary>
    private sealed class CallForwarding(IPhoneCall call) : ISetForward
    {
        public void ForwardPerson(string Number) => call.Forward(Number);

        public void ResetForward()
        {
        }
    }

    #endregion

    #region chat windows

    private void Identity_LoginFinished(object sender, LoginFinishedEventArgs e)
    {
        if (e.Success)
        {
            owner.Dispatcher.BeginInvoke(new Action(JoinChatAccount));
        }
    }

    /// <summary>
    /// Follows the chat account of the current login: its windows start when it is first online
    /// and are not stopped when it goes offline (014's UI has one container per process, which
    /// cannot be started again once destroyed).
    /// </summary>
    private void JoinChatAccount()
    {
        if (disposed)
        {
            return;
        }
        var account = identity.Accounts.OfType<XmppAccount>().FirstOrDefault();
        if (account != xmppAccount)
        {
            if (xmppAccount != null)
            {
                xmppAccount.ConnectionStateChanged -= XmppAccount_ConnectionStateChanged;
            }
            xmppAccount = account;
            if (xmppAccount != null)
            {
                xmppAccount.ConnectionStateChanged += XmppAccount_ConnectionStateChanged;
            }
        }
        if (identity.IsXmppOnline)
        {
            StartChatWindows();
        }
    }

    private void XmppAccount_ConnectionStateChanged(IAccount sender, ConnectionStateEventArgs e)
    {
        if (e.IsConnected)
        {
            owner.Dispatcher.BeginInvoke(new Action(StartChatWindows));
        }
    }

    /// <summary>
    /// Starts 014's chat UI over the chat core's services, once; the chat setting is checked by
    /// the chat account, which stays offline without it.
    /// </summary>
    private void StartChatWindows()
    {
        var core = CoreBootstrapper.Container;
        if (disposed || core == null || UIBootstrapper.Container != null)
        {
            return;
        }
        Log.Info("Starting the chat windows.", tag: LogTag.Chat);
        UIBootstrapper.Bootstrap(
            () => core.GetInstance<IEventAggregator>(),
            () => core.GetInstance<IChatRepository>(),
            () => core.GetInstance<ChatServices.ISessionService>(),
            () => core.GetInstance<ChatServices.IPresenceService>(),
            core.GetInstance<ChatServices.IRosterService>(),
            core.GetInstance<IDataCrypt>(),
            core.GetInstance<IMessageMapper>(),
            CoreBootstrapper.ExternalDelegates,
            // An element of its own: it hosts the chat overview's view model and gives the chat
            // windows this UI thread; the main window keeps its DataContext.
            new FrameworkElement());
    }

    #endregion

    #region control events

    private void Call(IPerson person, bool video)
    {
        var number = person?.DisplayLine2;
        if (!string.IsNullOrEmpty(number))
        {
            identity.InitiateCall(number, video);
        }
    }

    private void CallBack(CallHistoryItem item)
    {
        switch (item?.DataContext)
        {
            case ICallHistoryEntry entry:
                Call(entry.RemotePerson, false);
                break;
            case OperatorCallHistoryItemViewModel operatorEntry:
                operatorEntry.CallCommand.Execute(null);
                break;
        }
    }

    private void Chat(IPerson person) => identity.OpenChat(person?.JID);

    private void InviteScreenSharing(IPerson person) => identity.InviteToScreenSharingSession(person?.JID);

    private void ToggleCallReminder(IPerson person)
    {
        if (person?.CrownId is not long id)
        {
            return;
        }
        if (identity.HasCallReminder(id))
            identity.RemoveCallReminder(id);
        else
            identity.SetCallReminder(id);
    }

    /// <summary>
    /// Opens the contact's record in the connector whose tag its contact source starts with.
    /// </summary>
    private void OpenSource(IPerson person, string tag)
    {
        var source = person?.ContactSources?.FirstOrDefault(c => c.StartsWith(tag));
        if (source == null)
        {
            return;
        }
        identity.OpenCrm(source);
    }

    private void OpenCallNotes(ICallHistoryEntry entry)
    {
        new CallNotesWindow(new CallNotesViewModel(identity, entry)).Show();
    }

    private void OpenManualFavourite(IPerson person)
    {
        var viewModel = new ManualFavouriteViewModel(person, identity.TeamService);
        var window = new ManualFavourite { DataContext = viewModel };
        viewModel.RequestClose += (s, e) => window.Close();
        window.Show();
    }

    #endregion

    public void Dispose()
    {
        if (disposed)
        {
            return;
        }
        disposed = true;
        identity.IncomingCall -= Identity_IncomingCall;
        identity.LoginFinished -= Identity_LoginFinished;
        if (xmppAccount != null)
        {
            xmppAccount.ConnectionStateChanged -= XmppAccount_ConnectionStateChanged;
        }
        if (current == this)
        {
            current = null;
        }
    }
}
