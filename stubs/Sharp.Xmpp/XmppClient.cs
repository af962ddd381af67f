// Replacement for Sharp.Xmpp's XmppClient (the library is not served by NuGet). Speaks XMPP
// (RFC 6120/6121) over plain TCP: SASL PLAIN, resource binding, roster and roster pushes,
// presence, messages, chat states (XEP-0085), carbons (XEP-0280), user activity events
// (XEP-0108 via PEP) and the message archive (XEP-0313) with result set paging (XEP-0059).
// Zoom meeting invitations and their answers travel as messages carrying an element of this
// replacement's own namespace (the library's wire format is not known here). AldeBex session
// invitations and file transfer have no counterpart on a standard server: no-ops.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Sharp.Xmpp.Core;
using Sharp.Xmpp.Extensions;
using Sharp.Xmpp.Im;
using ErrorEventArgs = Sharp.Xmpp.Core.ErrorEventArgs;

namespace Sharp.Xmpp.Client
{
    public class XmppClient : IDisposable
    {
        private const string NsClient = "jabber:client";
        private const string NsStream = "http://etherx.jabber.org/streams";
        private const string NsSasl = "urn:ietf:params:xml:ns:xmpp-sasl";
        private const string NsBind = "urn:ietf:params:xml:ns:xmpp-bind";
        private const string NsRoster = "jabber:iq:roster";
        private const string NsCarbons = "urn:xmpp:carbons:2";
        private const string NsForward = "urn:xmpp:forward:0";
        private const string NsChatStates = "http://jabber.org/protocol/chatstates";
        private const string NsMam = "urn:xmpp:mam:2";
        private const string NsRsm = "http://jabber.org/protocol/rsm";
        private const string NsActivity = "http://jabber.org/protocol/activity";
        private const string NsPubSubEvent = "http://jabber.org/protocol/pubsub#event";
        private const string NsDiscoInfo = "http://jabber.org/protocol/disco#info";
        private const string NsCaps = "http://jabber.org/protocol/caps";
        private const string NsZoom = "urn:sharp-xmpp-replacement:zoom-invitation";

        private readonly string _hostname;
        private readonly int _port;
        private readonly object _writeLock = new();
        private readonly ConcurrentDictionary<string, TaskCompletionSource<XmlElement>> _pendingIqs = new();
        private readonly ConcurrentDictionary<string, List<Im.Message>> _archiveQueries = new();
        private readonly BlockingCollection<XmlElement> _dispatchQueue = new();
        private TcpClient _tcp;
        private Stream _stream;
        private XmlReader _reader;
        private XmlElement _features;
        private string _resource;
        private Jid _jid;
        private int _idCounter;
        private volatile bool _disposed;

        public XmppClient(string hostname, int port = 5222)
        {
            _hostname = hostname ?? throw new ArgumentNullException(nameof(hostname));
            _port = port;
        }

        /// <summary>Timeout for requests to the server in milliseconds, -1 for none.</summary>
        public int DefaultTimeOut { get; set; } = -1;

        public bool Connected { get; private set; }

        /// <summary>The full JID bound to this session.</summary>
        public Jid Jid => _jid;

        public SubscriptionRequest SubscriptionRequest { get; set; }

        public FileTransferRequest FileTransferRequest { get; set; }

        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<UnsubscribedEventArgs> Unsubscribed;
        public event EventHandler<StatusEventArgs> StatusChanged;
        public event EventHandler<RosterUpdatedEventArgs> RosterUpdated;
        public event EventHandler<ChatStateChangedEventArgs> ChatStateChanged;
        public event EventHandler<ActivityChangedEventArgs> ActivityChanged;
        public event EventHandler<SessionInvitationEventArgs> aldeBexInvitation;
        public event EventHandler<ZoomInvitationEventArgs> ZoomInvitation;
        public event EventHandler<MessageEventArgs> Message;
        public event EventHandler<FileTransferProgressEventArgs> FileTransferProgress;
        public event EventHandler<FileTransferAbortedEventArgs> FileTransferAborted;

        /// <summary>Opens the TCP connection and the XML stream; Authenticate then logs in and binds resource.</summary>
        public void Connect(string resource = null)
        {
            _resource = resource;
            _tcp = new TcpClient();
            _tcp.Connect(_hostname, _port);
            _stream = _tcp.GetStream();
            OpenStream();
            Connected = true;
        }

        /// <summary>
        /// SASL PLAIN login, resource binding, then the roster and the initial presence are sent as a
        /// client session starts. Throws AuthenticationException when the server refuses the login.
        /// </summary>
        public void Authenticate(string username, string password)
        {
            if (!Connected) throw new InvalidOperationException("Not connected.");
            var mechanisms = _features?["mechanisms", NsSasl];
            if (mechanisms == null || !mechanisms.ChildNodes.Cast<XmlNode>().Any(m => m.InnerText == "PLAIN"))
                throw new AuthenticationException("The server offers no SASL PLAIN login.");

            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + username + "\0" + password));
            Send($"<auth xmlns='{NsSasl}' mechanism='PLAIN'>{credentials}</auth>");
            var answer = ReadElement();
            if (answer.LocalName != "success")
            {
                Dispose();
                throw new AuthenticationException("Authentication failed: " + answer.OuterXml);
            }

            OpenStream();
            var bind = $"<bind xmlns='{NsBind}'>" +
                       (string.IsNullOrEmpty(_resource) ? "" : $"<resource>{SecurityElement.Escape(_resource)}</resource>") + "</bind>";
            Send($"<iq type='set' id='bind_1'>{bind}</iq>");
            var bound = ReadElement();
            if (bound.GetAttribute("type") != "result")
                throw new XmppException("Resource binding failed.", bound);
            _jid = new Jid(bound["bind", NsBind]["jid", NsBind].InnerText);

            new Thread(ReadLoop) { IsBackground = true, Name = "XMPP reader" }.Start();
            new Thread(DispatchLoop) { IsBackground = true, Name = "XMPP dispatcher" }.Start();

            GetRoster();
            SendPresence(Availability.Available, null);
        }

        public void EnableMessageCarbons() => Request("set", $"<enable xmlns='{NsCarbons}'/>");

        public Roster GetRoster()
        {
            var result = Request("get", $"<query xmlns='{NsRoster}'/>");
            var items = result["query", NsRoster]?.ChildNodes.OfType<XmlElement>().Select(ParseRosterItem) ?? [];
            return new Roster(items);
        }

        public void SetStatus(Availability availability, string message = null) => SendPresence(availability, message);

        public void SetChatState(Jid jid, ChatState state)
        {
            Send($"<message to='{Esc(jid.ToString())}' type='chat' id='{NextId()}'>" +
                 $"<{StateName(state)} xmlns='{NsChatStates}'/><no-store xmlns='urn:xmpp:hints'/></message>");
        }

        public void SendMessage(Im.Message message)
        {
            ArgumentNullException.ThrowIfNull(message);
            if (message.Id == null) message.Id = NextId();
            Send(message.Data.OuterXml);
        }

        /// <summary>Queries the own message archive (XEP-0313) for one page between start and end.</summary>
        public async Task<XmppPage<Im.Message>> GetArchivedMessages(XmppPageRequest pageRequest, Jid with = null,
            DateTimeOffset? start = null, DateTimeOffset? end = null)
        {
            ArgumentNullException.ThrowIfNull(pageRequest);
            var queryId = NextId();
            var form = new StringBuilder($"<x xmlns='jabber:x:data' type='submit'><field var='FORM_TYPE' type='hidden'><value>{NsMam}</value></field>");
            if (with != null) form.Append($"<field var='with'><value>{Esc(with.ToString())}</value></field>");
            if (start != null) form.Append($"<field var='start'><value>{Stamp(start.Value)}</value></field>");
            if (end != null) form.Append($"<field var='end'><value>{Stamp(end.Value)}</value></field>");
            form.Append("</x>");
            var rsm = $"<set xmlns='{NsRsm}'><max>{pageRequest.Max}</max>" +
                      (pageRequest.After == null ? "" : $"<after>{Esc(pageRequest.After)}</after>") + "</set>";

            var messages = new List<Im.Message>();
            _archiveQueries[queryId] = messages;
            try
            {
                var fin = (await RequestAsync("set", $"<query xmlns='{NsMam}' queryid='{queryId}'>{form}{rsm}</query>"))["fin", NsMam];
                var last = fin?["set", NsRsm]?["last", NsRsm]?.InnerText;
                lock (messages) return new XmppPage<Im.Message>(messages.ToList(), pageRequest, last);
            }
            finally
            {
                _archiveQueries.TryRemove(queryId, out _);
            }
        }

        public void InviteToAldeBexSession(Jid jid, int sessionId)
        {
        }

        public void AnswerAldeBexInvitation(Jid jid, int sessionId, bool accept = true)
        {
        }

        /// <summary>Sends the contact the link of a running meeting; it raises ZoomInvitation there.</summary>
        public void InviteToZoomInstantMeeting(Jid jid, string url) => SendZoomInvitation(jid, url, InvitationState.Invited);

        /// <summary>Tells the inviting contact whether the invitation was taken.</summary>
        public void AnswerZoomInvitation(Jid jid, string url, bool accept = true) =>
            SendZoomInvitation(jid, url, accept ? InvitationState.Accepted : InvitationState.Declined);

        private void SendZoomInvitation(Jid jid, string url, InvitationState state)
        {
            ArgumentNullException.ThrowIfNull(jid);
            Send($"<message to='{Esc(jid.ToString())}' type='normal' id='{NextId()}'>" +
                 $"<invitation xmlns='{NsZoom}' url='{Esc(url ?? "")}' state='{state.ToString().ToLowerInvariant()}'/>" +
                 "<no-store xmlns='urn:xmpp:hints'/></message>");
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Connected = false;
            try
            {
                Send("</stream:stream>");
            }
            catch (Exception)
            {
                // the connection may already be gone
            }

            _tcp?.Dispose();
            _dispatchQueue.CompleteAdding();
            foreach (var pending in _pendingIqs.Values) pending.TrySetException(new IOException("Connection closed."));
        }

        private void OpenStream()
        {
            Send($"<?xml version='1.0'?><stream:stream to='{Esc(_hostname)}' version='1.0' xmlns='{NsClient}' xmlns:stream='{NsStream}'>");
            _reader = XmlReader.Create(_stream, new XmlReaderSettings { IgnoreWhitespace = true, DtdProcessing = DtdProcessing.Prohibit, CloseInput = false });
            _reader.ReadToFollowing("stream", NsStream);
            _features = ReadElement();
        }

        private XmlElement ReadElement()
        {
            while (_reader.Read())
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    var node = ReadSubtree();
                    if (node.LocalName == "error" && node.NamespaceURI == NsStream)
                        throw new XmppException("Stream error: " + node.FirstChild?.LocalName, node);
                    return node;
                }

                if (_reader.NodeType == XmlNodeType.EndElement) break;
            }

            throw new IOException("The server closed the stream.");
        }

        /// <summary>
        /// Builds the element the reader is on without reading past its end tag (XmlDocument.ReadNode
        /// would wait for the next stanza).
        /// </summary>
        private XmlElement ReadSubtree()
        {
            var document = new XmlDocument();
            XmlElement root = null;
            var open = new Stack<XmlElement>();
            do
            {
                switch (_reader.NodeType)
                {
                    case XmlNodeType.Element:
                        var element = document.CreateElement(_reader.Prefix, _reader.LocalName, _reader.NamespaceURI);
                        var empty = _reader.IsEmptyElement;
                        while (_reader.MoveToNextAttribute())
                        {
                            if (_reader.NamespaceURI != "http://www.w3.org/2000/xmlns/")
                                element.SetAttributeNode(_reader.LocalName, _reader.NamespaceURI).Value = _reader.Value;
                        }

                        if (open.Count == 0) root = element;
                        else open.Peek().AppendChild(element);
                        if (!empty) open.Push(element);
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                    case XmlNodeType.SignificantWhitespace:
                        open.Peek().AppendChild(document.CreateTextNode(_reader.Value));
                        break;
                    case XmlNodeType.EndElement:
                        open.Pop();
                        break;
                }
            } while (open.Count > 0 && _reader.Read());

            return root;
        }

        private void ReadLoop()
        {
            try
            {
                while (!_disposed)
                {
                    var stanza = ReadElement();
                    if (stanza.LocalName == "iq" && stanza.GetAttribute("type") is "result" or "error"
                        && _pendingIqs.TryRemove(stanza.GetAttribute("id"), out var waiting))
                    {
                        waiting.TrySetResult(stanza);
                    }
                    else if (!CollectArchiveResult(stanza))
                    {
                        _dispatchQueue.Add(stanza);
                    }
                }
            }
            catch (Exception e)
            {
                if (_disposed) return;
                Connected = false;
                foreach (var pending in _pendingIqs.Values) pending.TrySetException(e);
                Error?.Invoke(this, new ErrorEventArgs(e));
            }
        }

        private void DispatchLoop()
        {
            foreach (var stanza in _dispatchQueue.GetConsumingEnumerable())
            {
                try
                {
                    switch (stanza.LocalName)
                    {
                        case "message": OnMessage(stanza); break;
                        case "presence": OnPresence(stanza); break;
                        case "iq": OnIq(stanza); break;
                    }
                }
                catch (Exception e)
                {
                    Error?.Invoke(this, new ErrorEventArgs(e));
                }
            }
        }

        private bool CollectArchiveResult(XmlElement stanza)
        {
            var result = stanza.LocalName == "message" ? stanza["result", NsMam] : null;
            if (result == null || !_archiveQueries.TryGetValue(result.GetAttribute("queryid"), out var messages)) return false;
            var forwarded = result["forwarded", NsForward];
            var inner = forwarded?["message", NsClient];
            if (inner != null)
            {
                var message = new Im.Message(inner);
                var stamp = forwarded["delay", "urn:xmpp:delay"]?.GetAttribute("stamp");
                if (!string.IsNullOrEmpty(stamp)) message.Timestamp = Im.Message.ParseStamp(stamp);
                lock (messages) messages.Add(message);
            }

            return true;
        }

        private void OnMessage(XmlElement stanza)
        {
            if (stanza.GetAttribute("type") == "error") return;
            var from = stanza.HasAttribute("from") ? new Jid(stanza.GetAttribute("from")) : _jid.GetBareJid();

            // Carbon copies are only accepted from the own account.
            var carbon = stanza["received", NsCarbons] ?? stanza["sent", NsCarbons];
            if (carbon != null)
            {
                if (from != _jid.GetBareJid()) return;
                var inner = carbon["forwarded", NsForward]?["message", NsClient];
                if (inner?["body"] != null)
                {
                    var copy = new Im.Message(inner);
                    Message?.Invoke(this, new MessageEventArgs(copy.From ?? _jid, copy, true));
                }

                return;
            }

            var items = stanza["event", NsPubSubEvent]?["items", NsPubSubEvent];
            if (items?.GetAttribute("node") == NsActivity)
            {
                OnActivity(from, items);
                return;
            }

            var invitation = stanza["invitation", NsZoom];
            if (invitation != null)
            {
                if (Enum.TryParse<InvitationState>(invitation.GetAttribute("state"), true, out var invitationState))
                    ZoomInvitation?.Invoke(this, new ZoomInvitationEventArgs(from, invitation.GetAttribute("url"), invitationState));
                return;
            }

            var state = stanza.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.NamespaceURI == NsChatStates);
            if (state != null && Enum.TryParse<ChatState>(state.LocalName, true, out var chatState))
                ChatStateChanged?.Invoke(this, new ChatStateChangedEventArgs(from, chatState));

            if (stanza["body"] != null || stanza["subject"] != null)
                Message?.Invoke(this, new MessageEventArgs(from, new Im.Message(stanza)));
        }

        private void OnActivity(Jid from, XmlElement items)
        {
            var activity = items["item", NsPubSubEvent]?["activity", NsActivity];
            var general = activity?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName != "text");
            var specific = general?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            ActivityChanged?.Invoke(this, new ActivityChangedEventArgs(from,
                general?.LocalName == "talking" ? GeneralActivity.Talking : GeneralActivity.Undefined,
                specific?.LocalName == "on_the_phone" ? SpecificActivity.OnThePhone : SpecificActivity.Other,
                activity?["text", NsActivity]?.InnerText));
        }

        private void OnPresence(XmlElement stanza)
        {
            var from = new Jid(stanza.GetAttribute("from"));
            switch (stanza.GetAttribute("type"))
            {
                case "":
                case "unavailable":
                    var availability = stanza.GetAttribute("type") == "unavailable"
                        ? Availability.Unavailable
                        : stanza["show"]?.InnerText switch
                        {
                            "away" => Availability.Away,
                            "chat" => Availability.Chat,
                            "dnd" => Availability.Dnd,
                            "xa" => Availability.Xa,
                            _ => Availability.Available
                        };
                    sbyte.TryParse(stanza["priority"]?.InnerText, out var priority);
                    StatusChanged?.Invoke(this, new StatusEventArgs(from, new Status(availability, stanza["status"]?.InnerText, priority)));
                    break;
                case "subscribe":
                    var approved = SubscriptionRequest?.Invoke(from) ?? false;
                    Send($"<presence to='{Esc(from.GetBareJid().ToString())}' type='{(approved ? "subscribed" : "unsubscribed")}'/>");
                    break;
                case "unsubscribed":
                    Unsubscribed?.Invoke(this, new UnsubscribedEventArgs(from));
                    break;
            }
        }

        private void OnIq(XmlElement iq)
        {
            var type = iq.GetAttribute("type");
            if (type != "get" && type != "set") return;
            var query = iq.FirstChild as XmlElement;
            var id = Esc(iq.GetAttribute("id"));
            var to = iq.HasAttribute("from") ? $" to='{Esc(iq.GetAttribute("from"))}'" : "";

            // Roster pushes are only accepted from the own account (RFC 6121 2.1.6).
            if (type == "set" && query?.NamespaceURI == NsRoster && (!iq.HasAttribute("from") || new Jid(iq.GetAttribute("from")) == _jid.GetBareJid()))
            {
                Send($"<iq type='result' id='{id}'/>");
                foreach (var item in query.ChildNodes.OfType<XmlElement>())
                    RosterUpdated?.Invoke(this, new RosterUpdatedEventArgs(ParseRosterItem(item), item.GetAttribute("subscription") == "remove"));
            }
            else if (type == "get" && query?.LocalName == "ping")
            {
                Send($"<iq type='result' id='{id}'{to}/>");
            }
            else if (type == "get" && query?.NamespaceURI == NsDiscoInfo)
            {
                Send($"<iq type='result' id='{id}'{to}><query xmlns='{NsDiscoInfo}'{NodeAttr(query)}>{DiscoInfo()}</query></iq>");
            }
            else
            {
                Send($"<iq type='error' id='{id}'{to}><error type='cancel'><service-unavailable xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error></iq>");
            }
        }

        private void SendPresence(Availability availability, string message)
        {
            var status = message == null ? "" : $"<status>{SecurityElement.Escape(message)}</status>";
            if (availability == Availability.Unavailable)
            {
                Send($"<presence type='unavailable'>{status}</presence>");
                return;
            }

            var show = availability == Availability.Available ? "" : $"<show>{availability.ToString().ToLowerInvariant()}</show>";
            // Entity capabilities (XEP-0115) tell the server to send user activity events (+notify).
            var caps = $"<c xmlns='{NsCaps}' hash='sha-1' node='sharp.xmpp' ver='{CapsVersion()}'/>";
            Send($"<presence>{show}{status}{caps}</presence>");
        }

        private static readonly string[] Features = [NsCaps, NsChatStates, NsDiscoInfo, NsActivity, NsActivity + "+notify", "urn:xmpp:ping"];

        private static string DiscoInfo() =>
            "<identity category='client' type='pc' name='Sharp.Xmpp'/>" + string.Concat(Features.Select(f => $"<feature var='{f}'/>"));

        private static string CapsVersion()
        {
            var s = "client/pc//Sharp.Xmpp<" + string.Concat(Features.OrderBy(f => f, StringComparer.Ordinal).Select(f => f + "<"));
            return Convert.ToBase64String(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(s)));
        }

        private static string NodeAttr(XmlElement query) =>
            query.HasAttribute("node") ? $" node='{Esc(query.GetAttribute("node"))}'" : "";

        private XmlElement Request(string type, string payload)
        {
            return RequestAsync(type, payload).GetAwaiter().GetResult();
        }

        private async Task<XmlElement> RequestAsync(string type, string payload)
        {
            var id = NextId();
            var waiting = new TaskCompletionSource<XmlElement>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pendingIqs[id] = waiting;
            Send($"<iq type='{type}' id='{id}'>{payload}</iq>");
            var done = await Task.WhenAny(waiting.Task, Task.Delay(DefaultTimeOut));
            if (done != waiting.Task)
            {
                _pendingIqs.TryRemove(id, out _);
                throw new TimeoutException("The server did not answer in time.");
            }

            var response = await waiting.Task;
            if (response.GetAttribute("type") == "error")
                throw new XmppException("The server answered with an error.", response);
            return response;
        }

        private void Send(string xml)
        {
            var bytes = Encoding.UTF8.GetBytes(xml);
            lock (_writeLock)
            {
                if (_stream == null) throw new InvalidOperationException("Not connected.");
                _stream.Write(bytes, 0, bytes.Length);
                _stream.Flush();
            }
        }

        private RosterItem ParseRosterItem(XmlElement item)
        {
            var state = item.GetAttribute("subscription") switch
            {
                "to" => SubscriptionState.To,
                "from" => SubscriptionState.From,
                "both" => SubscriptionState.Both,
                _ => SubscriptionState.None
            };
            return new RosterItem(new Jid(item.GetAttribute("jid")), item.GetAttribute("name"), state, item.GetAttribute("ask") == "subscribe");
        }

        private string NextId() => "sx" + Interlocked.Increment(ref _idCounter) + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private static string StateName(ChatState state) => state.ToString().ToLowerInvariant();

        private static string Stamp(DateTimeOffset time) => time.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");

        private static string Esc(string s) => SecurityElement.Escape(s);
    }

    /// <summary>The server answered a request with an error or closed the stream.</summary>
    public class XmppException(string message, XmlElement element = null) : Exception(message + (element == null ? "" : " " + element.OuterXml))
    {
    }
}
