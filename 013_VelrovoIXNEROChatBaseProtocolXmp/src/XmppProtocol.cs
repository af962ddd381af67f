/*
 * Implements the program's protocol interface over XMPP. Connect builds a fresh client, wires its
 * events, connects and authenticates, then creates the presence, message and invitation managers
 * that share that client. Incoming client events are translated into protocol-neutral event
 * arguments and published on the event aggregator, and repeated group chat copies of the user's
 * own messages are thinned out on the way. Connect, Disconnect and Dispose replace or drop the
 * client under one lock, while the other members read the client field without it and do nothing
 * or return null when it is unset.
 */
namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp;

using Events.EventArgs;

using Events;

using Mappers;

using Models;

using Platform.Logging;

using Extensions;

using Sharp.Xmpp;
using Sharp.Xmpp.Client;
using Sharp.Xmpp.Core;
using Sharp.Xmpp.Extensions;
using Sharp.Xmpp.Im;

using UniConnect.Logging;

using ErrorEventArgs = Sharp.Xmpp.Core.ErrorEventArgs;

public class XmppProtocol : IProtocol
{
  private readonly Velrovo.IXNERO.Events.IEventAggregator _eventAggregator;

  private XmppProtocolConnectParameter? _connectParameter;
  /// <summary>
  /// Holds the parameters the current client was subscribed with, so teardown removes exactly the
  /// handlers that were added.
  /// </summary>
  private XmppProtocolConnectParameter? _lastConnectionParams;
  private readonly object _lock = new();

  private string? _myJid;
  /// <summary>
  /// The last body of a group chat message from the user's own JID, and how many further identical
  /// copies XmppClient_Message should drop.
  /// </summary>
  private string? _lastBody = "";
  private XmppClient? _xmppClient;

  private int _skipCount;

  public XmppProtocol(ChatBase.Data.IChatRepository chatRepository, Velrovo.IXNERO.Events.IEventAggregator eventAggregator)
  {
    _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
    ChatRepository = chatRepository ?? throw new ArgumentNullException(nameof(chatRepository));
  }

  public IPresenceManager PresenceManager { get; private set; }

  public IMessageManager? MessageManager { get; private set; }

  public IExternalAppCallManager? ExternalAppCallManager { get; private set; }

  public string? ConnectionId { get; private set; }

  public ChatBase.Data.IChatRepository ChatRepository { get; }

  public bool IsConnected => _xmppClient?.Connected ?? false;

  public DefaultEstablishedConnectionResult? Connect(IConnectParameters connectParameters)
  {
    ArgumentNullException.ThrowIfNull(connectParameters, nameof(connectParameters));

    if (connectParameters is not XmppProtocolConnectParameter parameter)
    {
      throw new ArgumentException(
        "connectParameters is not convertible to XmppProtocolConnectParameter type");
    }

    _connectParameter = parameter;

    // Everything that replaces the client runs under _lock, so a concurrent Disconnect cannot
    // dispose a client halfway through setup.
    lock (_lock)
    {
      // Always Init a new Client to make sure no Events are registered
      DisposeXmppClient();

      _lastConnectionParams = parameter;
      _myJid = ConnectionId = (parameter.Username + "@" + parameter.Hostname).ToLower();

      _xmppClient = new XmppClient(parameter.Hostname, parameter.Port);
      SubscribeToClientEvents(_xmppClient, _lastConnectionParams.SuppressMessaging);

      _xmppClient.DefaultTimeOut = 10000;

      // Connect opens the stream with the given resource before Authenticate logs in; an exception
      // from either leaves Connect before the managers below are replaced.
      _xmppClient.Connect(parameter.Resource);
      _xmppClient.Authenticate(parameter.Username, parameter.Password);

      if (!_lastConnectionParams.SuppressMessaging)
      {
        // Message carbons are requested only when messaging is enabled, and any exception from
        // that request is ignored so the connection still completes.
        try
        {
          _xmppClient.EnableMessageCarbons();
        }
        catch
        {
        }
      }

      // Each factory reads _xmppClient when its manager first needs the client and caches that
      // instance; a later Connect creates new managers instead of updating these.
      PresenceManager = new XmppPresenceManager(new Lazy<XmppClient>(() => _xmppClient!));
      MessageManager = new XmppMessageManager(new Lazy<XmppClient>(() => _xmppClient!));
      ExternalAppCallManager = new XmppExternalAppCallManager(new Lazy<XmppClient>(() => _xmppClient!));
    }

    // The returned state always reports Available, whatever the server sent.
    return new DefaultEstablishedConnectionResult
    {
      ConnectionUid = _myJid,
      State = new XmppStatus(new Status(Availability.Available))
    };
  }

  public void Disconnect()
  {
    Log.Debug("Disconnecting chat.", tag: Tag.Chat);
    lock (_lock)
    {
      DisposeXmppClient();
    }
  }

  /// <summary>
  /// Returns null before the first Connect or after Disconnect; otherwise fetches the roster and
  /// maps it to the generic model.
  /// </summary>
  public Abstractions.Models.IRoster? GetRoster()
  {
    if (_xmppClient == null)
    {
      return null;
    }

    var roster = _xmppClient.GetRoster();
    return roster.MapToGenericRoster();
  }


  public string? GetResource()
  {
    // Throws NullReferenceException if Connect was never called; after Disconnect it still returns
    // the last resource.
    return _connectParameter!.Resource;
  }

  public void SetChatState(IEnumerable<string> to, Abstractions.Models.ChatState state)
  {
    if (_xmppClient == null)
    {
      return;
    }

    // Null or empty receivers are skipped, and each remaining one gets its own chat state
    // notification.
    foreach (var receiver in to)
    {
      if (!string.IsNullOrEmpty(receiver))
      {
        _xmppClient.SetChatState(new Jid(receiver), state.MapToXmppState());
      }
    }
  }


  /// <summary>
  /// Like the three methods below, this does nothing while no client exists and builds the Jid with
  /// its constructor.
  /// </summary>
  public void AnswerAldeBexInvitation(string id, int sessionId, bool accept = true)
  {
    _xmppClient?.AnswerAldeBexInvitation(new Jid(id), sessionId, accept);
  }

  public void InviteToAldeBexSession(string id, int sessionId)
  {
    _xmppClient?.InviteToAldeBexSession(new Jid(id), sessionId);
  }

  public void InviteToZoomInstantMeeting(string id, string url)
  {
    _xmppClient?.InviteToZoomInstantMeeting(new Jid(id), url);
  }

  public void AnswerZoomInvitation(string id, string url, bool accept = true)
  {
    _xmppClient?.AnswerZoomInvitation(new Jid(id), url, accept);
  }

  public void Dispose()
  {
    // Disconnect disposes the client first; the managers are then dropped, so they are unusable
    // until a new Connect.
    Disconnect();
    MessageManager = null!;
    PresenceManager = null!;
    ExternalAppCallManager = null;
  }

  private void DisposeXmppClient()
  {
    if (_xmppClient == null)
    {
      return;
    }

    // During Connect this runs before _lastConnectionParams is replaced, so the flag still belongs
    // to the old client and the message and file handlers are removed only if they were added.
    UnsubscribeFromClientEvents(_xmppClient, _lastConnectionParams!.SuppressMessaging);

    // Exceptions from Dispose are swallowed so the field below is still cleared.
    try
    {
      _xmppClient.Dispose();
    }
    catch (Exception)
    {
    }

    _xmppClient = null;
  }

  private void SubscribeToClientEvents(XmppClient client, bool suppressMessaging)
  {
    ArgumentNullException.ThrowIfNull(client, nameof(client));

    client.Error += XmppClient_Error;
    client.SubscriptionRequest += XmppClient_SubscriptionRequest;
    client.Unsubscribed += XmppClient_Unsubscribed;
    client.StatusChanged += XmppClient_StatusChanged;
    client.RosterUpdated += XmppClient_RosterUpdated;
    client.ChatStateChanged += XmppClient_ChatStateChanged;
    client.ActivityChanged += XmppClient_ActivityChanged;
    client.aldeBexInvitation += XmppClient_AldeBexInvitation;
    client.ZoomInvitation += XmppClient_ZoomInvitation;

    // Message and file transfer handlers are attached only when messaging is not suppressed;
    // UnsubscribeFromClientEvents mirrors this with the same flag.
    if (!suppressMessaging)
    {
      client.Message += XmppClient_Message;
      client.FileTransferRequest += XmppClient_FileTransferRequest;
      client.FileTransferProgress += XmppClient_FileTransferProgress;
      client.FileTransferAborted += XmppClient_FileTransferAborted;
    }
  }

  private void UnsubscribeFromClientEvents(XmppClient client, bool suppressMessaging)
  {
    ArgumentNullException.ThrowIfNull(client, nameof(client));

    client.Error -= XmppClient_Error;
    client.SubscriptionRequest -= XmppClient_SubscriptionRequest;
    client.Unsubscribed -= XmppClient_Unsubscribed;
    client.StatusChanged -= XmppClient_StatusChanged;
    client.RosterUpdated -= XmppClient_RosterUpdated;
    client.ChatStateChanged -= XmppClient_ChatStateChanged;
    client.ActivityChanged -= XmppClient_ActivityChanged;
    client.aldeBexInvitation -= XmppClient_AldeBexInvitation;
    client.ZoomInvitation -= XmppClient_ZoomInvitation;


    if (!suppressMessaging)
    {
      client.Message -= XmppClient_Message;
      client.FileTransferRequest -= XmppClient_FileTransferRequest;
      client.FileTransferProgress -= XmppClient_FileTransferProgress;
      client.FileTransferAborted -= XmppClient_FileTransferAborted;
    }
  }

  private void XmppClient_Message(object? sender, MessageEventArgs e)
  {
    Log.Debug($"Received chat message. Sender=\"{e.Jid}\";", tag: Tag.Chat);
    // Repeated group chat messages from the user's own bare JID are thinned out. For a group of 3
    // members the first copy is published and _skipCount becomes 2. The next two copies with the
    // same body are dropped, and a fourth is published again and restarts the count. A different
    // body is always published and resets the count.
    if (!string.IsNullOrWhiteSpace(e.Message.GetGroupChatId()) && e.Message.From.GetBareJid() == ConnectionId)
    {
      if (--_skipCount >= 0 && _lastBody == e.Message.Body)
      {
        return;
      }

      _lastBody = e.Message.Body;
      _skipCount = e.Message.GetGroupMembers().Count() - 1;
    }


    _eventAggregator.GetEvent<MessageReceivedByProtocol>().Publish(new MessageReceivedByProtocolEventArgs
    {
      Id = e.Jid.ToString(),
      Message = XmppMessageMapper.MapToXmppMessage(e.Message),
      IsForwarded = e.IsForwarded
    });
  }

  private string XmppClient_FileTransferRequest(FileTransfer transfer)
  {
    // Returns null for every request.
    return null!;
  }

  private void XmppClient_FileTransferProgress(object sender, FileTransferProgressEventArgs e)
  {
  }

  private void XmppClient_FileTransferAborted(object sender, FileTransferAbortedEventArgs e)
  {
  }

  private void XmppClient_ZoomInvitation(object? sender, ZoomInvitationEventArgs e)
  {
    // Invitation states other than the three known ones are reported as Requested.
    var chatInvitationState = e.InvitationState switch
    {
      InvitationState.Invited => ChatInvitationState.Requested,
      InvitationState.Declined => ChatInvitationState.Declined,
      InvitationState.Accepted => ChatInvitationState.Accepted,
      _ => ChatInvitationState.Requested
    };


    _eventAggregator.GetEvent<ZoomInvitationByProtocol>().Publish(new ChatSessionInvitationEventArgs(
      e.Jid.GetBareJid().ToString(),
      e.Url,
      chatInvitationState
    ));
  }

  private void XmppClient_AldeBexInvitation(object? sender, SessionInvitationEventArgs e)
  {
    // Same state mapping as the URL invitation handler above, carrying the session id instead of
    // the URL.
    var chatInvitationState = e.InvitationState switch
    {
      InvitationState.Invited => ChatInvitationState.Requested,
      InvitationState.Declined => ChatInvitationState.Declined,
      InvitationState.Accepted => ChatInvitationState.Accepted,
      _ => ChatInvitationState.Requested
    };

    _eventAggregator.GetEvent<AldeBexInvitationByProtocol>().Publish(new ChatSessionInvitationEventArgs(
      e.Jid.GetBareJid().ToString(),
      e.SessionId,
      chatInvitationState
    ));
  }

  private void XmppClient_ActivityChanged(object? sender, ActivityChangedEventArgs e)
  {
    Log.Debug($"Activity changed: {e.Jid} is {e.Activity} - {e.Specific}", tag: Tag.Chat);
    // The raw XMPP arguments travel along in ProtocolSpecificArgs, which
    // XmppPresenceManager.IsSpecificOnThePhone later unwraps.
    _eventAggregator.GetEvent<ActivityChangedByProtocol>().Publish(new ActivityChangedByProtocolEventArgs
    {
      Id = e.Jid.GetJid(),
      ProtocolSpecificArgs = e
    });
  }

  private void XmppClient_ChatStateChanged(object? sender, ChatStateChangedEventArgs e)
  {
    // Lowercases the JID and cuts off any resource, so "User@Host/Desk" becomes "user@host".
    var externalId = e.Jid.ToString().ToLower();
    externalId = externalId.Contains(
      '/')
      ? externalId.Substring(0, externalId.IndexOf('/', StringComparison.Ordinal))
      : externalId;


    _eventAggregator.GetEvent<ChatStateChangedByProtocol>().Publish(new ChatStateChangedByProtocolEventArgs
    {
      ExternalId = externalId,
      State = e.ChatState.MapToGenericState()
    });
  }

  private void XmppClient_RosterUpdated(object? sender, RosterUpdatedEventArgs e)
  {
    _eventAggregator.GetEvent<RosterUpdatedByProtocol>().Publish(new RosterUpdatedByProtocolEventArgs
    {
      IsRemoved = e.Removed,
      Item = e.Item.MapToGenericRosterItem()
    });
  }

  private void XmppClient_StatusChanged(object? sender, StatusEventArgs e)
  {
    Log.Debug($"Client_StatusChanged: jid={e.Jid}; availability={e.Status.Availability}", tag: Tag.Chat);
    // The resource is also passed on separately, together with the raw arguments for
    // protocol-specific checks.
    _eventAggregator.GetEvent<StatusChangedByProtocol>().Publish(new StatusChangedByProtocolEventArgs
    {
      Id = e.Jid.GetJid(),
      ProtocolSpecificArgs = e,
      Resource = e.Jid.Resource,
      Status = e.Status.MapToGenericStatus()
    });
  }

  private void XmppClient_Unsubscribed(object? sender, UnsubscribedEventArgs e)
  {
  }

  private bool XmppClient_SubscriptionRequest(Jid @from)
  {
    // Answers false to every subscription request.
    return false;
  }

  private void XmppClient_Error(object? sender, ErrorEventArgs e)
  {
    // Library errors are only logged; nothing is published and the connection is left as it is.
    Log.Error("Error in XMPP-Library", tag: Tag.Chat, exception: e.Exception);
  }
}

/// <summary>
/// Carries everything Connect needs; the values are set once in the constructor and only read
/// afterwards.
/// </summary>
public class XmppProtocolConnectParameter : IConnectParameters
{
  public XmppProtocolConnectParameter(string hostname, int port, string username, string password, string resource,
    bool suppressMessaging)
  {
    Hostname = hostname;
    Port = port;
    Username = username;
    Password = password;
    Resource = resource;
    SuppressMessaging = suppressMessaging;
  }

  public string Hostname { get; private set; }
  public int Port { get; private set; }
  public string Username { get; private set; }
  public string Password { get; private set; }
  public string Resource { get; private set; }
  public bool SuppressMessaging { get; }
}
