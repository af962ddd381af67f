// Replacement for the SIP user agent behind pjsua2 (pjsua): registration with digest authentication,
// INVITE/ACK/BYE/CANCEL, provisional responses, re-INVITE for hold, REFER, INFO for DTMF.
// Callbacks run on one worker thread, as the native library runs them on its own thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace pjsua2
{
    internal sealed class SipStack : IDisposable
    {
        internal static SipStack Current;

        internal readonly object Sync = new();
        private readonly BlockingCollection<Action> queue = new();
        private readonly Thread worker;
        internal SipTransport Transport;
        internal string UserAgent = "";
        internal readonly Dictionary<int, Account> Accounts = new();
        internal readonly Dictionary<int, Dialog> Dialogs = new();
        private readonly Dictionary<string, Action<SipMessage, List<Action>>> clientTsx = new();
        private int nextAccountId, nextCallId;

        internal static readonly (string Name, int Pt, uint Clock, uint SdpClock, int Channels)[] Codecs =
        {
            ("PCMU", 0, 8000, 8000, 1), ("PCMA", 8, 8000, 8000, 1), ("G722", 9, 16000, 8000, 1), ("opus", 111, 48000, 48000, 2), ("G729", 18, 8000, 8000, 1),
        };
        internal readonly Dictionary<string, int> CodecPriority = new(StringComparer.OrdinalIgnoreCase) { ["PCMU"] = 130, ["PCMA"] = 129, ["G722"] = 128, ["opus"] = 127, ["G729"] = 0 };

        public SipStack()
        {
            worker = new Thread(() =>
            {
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try { action(); } catch (Exception ex) { Console.Error.WriteLine("pjsua2: " + ex); }
                }
            }) { IsBackground = true, Name = "pjsua2-worker" };
            worker.Start();
        }

        internal void Post(Action action)
        {
            if (!queue.IsAddingCompleted) queue.Add(action);
        }

        /// <summary>Changes state under the lock, then raises the collected callbacks outside it.</summary>
        internal void Run(Action<List<Action>> body)
        {
            var callbacks = new List<Action>();
            lock (Sync) body(callbacks);
            if (Thread.CurrentThread == worker)
                foreach (var c in callbacks) c();
            else
                foreach (var c in callbacks) Post(c);
        }

        internal T Read<T>(Func<T> read)
        {
            lock (Sync) return read();
        }

        internal int NewAccountId() => nextAccountId++;

        internal int NewCallId() => nextCallId++;

        internal void Received(SipMessage m, Peer peer) => Post(() => Run(cbs => Handle(m, peer, cbs)));

        // ---------------------------------------------------------------- sending

        internal Peer RouteFor(Account acc, string targetUri)
        {
            string via = acc.Config.sipConfig.proxies.Count > 0 ? acc.Config.sipConfig.proxies[0] : targetUri;
            var (host, port, transport) = SipMessage.Target(via);
            return Transport.Resolve(host, port, transport);
        }

        internal string LocalHost(Peer peer) => SipTransport.LocalAddressFor(peer.Remote);

        internal string ContactFor(Account acc, Peer peer)
        {
            string user = SipMessage.User(acc.Config.idUri);
            return $"<sip:{user}@{LocalHost(peer)}:{Transport.LocalPort(peer.Transport)}{(peer.Transport == "UDP" ? "" : ";transport=" + peer.Transport.ToLowerInvariant())}>";
        }

        internal SipMessage NewRequest(string method, string uri, Peer peer, string from, string to, string callId, int cseq)
        {
            var m = new SipMessage { StartLine = $"{method} {uri} SIP/2.0" };
            m.Add("Via", $"SIP/2.0/{peer.Transport} {LocalHost(peer)}:{Transport.LocalPort(peer.Transport)};rport;branch={SipMessage.NewBranch()}");
            m.Add("Max-Forwards", "70").Add("From", from).Add("To", to).Add("Call-ID", callId).Add("CSeq", $"{cseq} {method}");
            if (UserAgent.Length > 0) m.Add("User-Agent", UserAgent);
            return m;
        }

        /// <summary>Sends a request; responses to it go to the handler (within the lock).</summary>
        internal void SendRequest(SipMessage request, Peer peer, Action<SipMessage, List<Action>> onResponse)
        {
            string branch = SipMessage.Param(request["Via"], "branch");
            if (onResponse != null && request.Method != "ACK") clientTsx[branch] = onResponse;
            Transport.Send(request, peer);
        }

        internal SipMessage Response(SipMessage request, int code, string reason, string toTag = null)
        {
            var r = new SipMessage { StartLine = $"SIP/2.0 {code} {reason}" };
            foreach (var via in request.All("Via")) r.Add("Via", via);
            string to = request["To"];
            if (toTag != null && SipMessage.Param(to, "tag") == null) to += ";tag=" + toTag;
            r.Add("From", request["From"]).Add("To", to).Add("Call-ID", request.CallId).Add("CSeq", request["CSeq"]);
            if (UserAgent.Length > 0) r.Add("User-Agent", UserAgent);
            return r;
        }

        internal void Reply(SipMessage request, Peer peer, int code, string reason, string toTag = null) => Transport.Send(Response(request, code, reason, toTag), peer);

        // ---------------------------------------------------------------- digest authentication

        internal static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));

        /// <summary>Answers a 401/407 challenge with the account's credentials for its realm; null when none fit.</summary>
        internal static (string Header, string Value) Authorize(Account acc, SipMessage challenge, string method, string uri)
        {
            bool proxy = challenge.Status == 407;
            string header = challenge[proxy ? "Proxy-Authenticate" : "WWW-Authenticate"];
            if (header == null || !header.TrimStart().StartsWith("Digest", StringComparison.OrdinalIgnoreCase)) return default;
            var p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in SplitParams(header.TrimStart().Substring(6)))
            {
                var kv = part.Split('=', 2);
                if (kv.Length == 2) p[kv[0].Trim()] = kv[1].Trim().Trim('"');
            }
            p.TryGetValue("realm", out var realm);
            var cred = acc.Config.sipConfig.authCreds.FirstOrDefault(c => c.realm == realm) ?? acc.Config.sipConfig.authCreds.FirstOrDefault(c => c.realm == "*");
            if (cred == null || !p.TryGetValue("nonce", out var nonce)) return default;
            string ha1 = Md5($"{cred.username}:{realm}:{cred.data}");
            string ha2 = Md5($"{method}:{uri}");
            var sb = new StringBuilder($"Digest username=\"{cred.username}\", realm=\"{realm}\", nonce=\"{nonce}\", uri=\"{uri}\", algorithm=MD5");
            if (p.TryGetValue("qop", out var qop) && qop.Split(',').Any(q => q.Trim() == "auth"))
            {
                string cnonce = SipMessage.NewTag();
                sb.Append($", response=\"{Md5($"{ha1}:{nonce}:00000001:{cnonce}:auth:{ha2}")}\", qop=auth, nc=00000001, cnonce=\"{cnonce}\"");
            }
            else
            {
                sb.Append($", response=\"{Md5($"{ha1}:{nonce}:{ha2}")}\"");
            }
            if (p.TryGetValue("opaque", out var opaque)) sb.Append($", opaque=\"{opaque}\"");
            return (proxy ? "Proxy-Authorization" : "Authorization", sb.ToString());
        }

        private static IEnumerable<string> SplitParams(string s)
        {
            var sb = new StringBuilder();
            bool quoted = false;
            foreach (char ch in s)
            {
                if (ch == '"') quoted = !quoted;
                if (ch == ',' && !quoted) { yield return sb.ToString(); sb.Clear(); } else sb.Append(ch);
            }
            if (sb.Length > 0) yield return sb.ToString();
        }

        // ---------------------------------------------------------------- receiving

        private void Handle(SipMessage m, Peer peer, List<Action> cbs)
        {
            if (!m.IsRequest)
            {
                string branch = SipMessage.Param(m["Via"], "branch") ?? "";
                if (clientTsx.TryGetValue(branch, out var handler))
                {
                    if (m.Status >= 200) clientTsx.Remove(branch);
                    handler(m, cbs);
                }
                return;
            }

            var dialog = Dialogs.Values.FirstOrDefault(d => d.Matches(m));
            switch (m.Method)
            {
                case "INVITE" when dialog == null:
                    IncomingInvite(m, peer, cbs);
                    break;
                case "CANCEL":
                    var cancelled = Dialogs.Values.FirstOrDefault(d => d.Uas && d.CallIdValue == m.CallId && d.State < pjsip_inv_state.PJSIP_INV_STATE_CONNECTING);
                    Reply(m, peer, cancelled == null ? 481 : 200, cancelled == null ? "Call/Transaction Does Not Exist" : "OK");
                    cancelled?.RemoteCancel(m, peer, cbs);
                    break;
                case "ACK" when dialog == null:
                    break;
                case "OPTIONS":
                    Reply(m, peer, 200, "OK");
                    break;
                default:
                    if (dialog == null) Reply(m, peer, 481, "Call/Transaction Does Not Exist");
                    else dialog.InDialogRequest(m, peer, cbs);
                    break;
            }
        }

        private void IncomingInvite(SipMessage invite, Peer peer, List<Action> cbs)
        {
            string user = SipMessage.User(invite.RequestUri);
            string toUser = SipMessage.User(SipMessage.Uri(invite["To"]));
            var acc = Accounts.Values.FirstOrDefault(a => SipMessage.User(a.Config.idUri) == user)
                ?? Accounts.Values.FirstOrDefault(a => SipMessage.User(a.Config.idUri) == toUser)
                ?? Accounts.Values.FirstOrDefault();
            if (acc == null)
            {
                Reply(invite, peer, 480, "Temporarily Unavailable");
                return;
            }
            Reply(invite, peer, 100, "Trying");
            var d = new Dialog(this, acc, NewCallId()) { Uas = true, Invite = invite, InvitePeer = peer, CallIdValue = invite.CallId };
            d.LocalTag = SipMessage.NewTag();
            d.LocalUri = SipMessage.WithoutParams(invite["To"]);
            d.RemoteUri = SipMessage.WithoutParams(invite["From"]);
            d.RemoteTag = SipMessage.Param(invite["From"], "tag");
            d.RemoteTarget = SipMessage.Uri(invite["Contact"] ?? invite["From"]);
            d.RemoteSdp = invite.Body;
            d.State = pjsip_inv_state.PJSIP_INV_STATE_INCOMING;
            Dialogs[d.Id] = d;
            var prm = new OnIncomingCallParam { callId = d.Id, rdata = Rx(invite, peer) };
            cbs.Add(() => acc.onIncomingCall(prm));
        }

        internal static SipRxData Rx(SipMessage m, Peer peer) => new() { wholeMsg = m.ToString(), srcAddress = peer?.Remote?.ToString() ?? "", info = m.IsRequest ? $"Request msg {m.Method}/cseq={m.CSeqNumber}" : $"Response msg {m.Status}/{m.CSeqMethod}/cseq={m.CSeqNumber}" };

        internal static SipTxData Tx(SipMessage m, Peer peer) => new() { wholeMsg = m.ToString(), dstAddress = peer?.Remote?.ToString() ?? "" };

        public void Dispose()
        {
            queue.CompleteAdding();
            Transport?.Dispose();
        }
    }

    // -------------------------------------------------------------------- registration

    public partial class Account
    {
        internal AccountConfig Config;
        internal int Id = -1;
        internal SipStack Stack;
        private string regCallId, regFromTag;
        private int regCSeq;
        private Timer regTimer;
        private bool regFailedBefore;

        /// <summary>Sends REGISTER (expires 0 to unregister) and handles challenge, success and failure.</summary>
        internal void SendRegister(bool register, List<Action> cbs)
        {
            if (string.IsNullOrEmpty(Config.regConfig.registrarUri)) return;
            regCallId ??= Guid.NewGuid().ToString("N");
            regFromTag ??= SipMessage.NewTag();
            var peer = Stack.RouteFor(this, Config.regConfig.registrarUri);
            string uri = Config.regConfig.registrarUri;
            SipMessage Build((string Header, string Value) auth)
            {
                var m = Stack.NewRequest("REGISTER", uri, peer, $"<{Config.idUri}>;tag={regFromTag}", $"<{Config.idUri}>", regCallId, ++regCSeq);
                m.Add("Contact", Stack.ContactFor(this, peer)).Add("Expires", (register ? Config.regConfig.timeoutSec : 0).ToString());
                foreach (var h in Config.regConfig.headers) m[h.hName] = h.hValue;
                if (auth.Header != null) m.Add(auth.Header, auth.Value);
                return m;
            }
            bool authTried = false;
            void OnResponse(SipMessage r, List<Action> callbacks)
            {
                if (r.Status < 200 || Id < 0) return;
                if ((r.Status == 401 || r.Status == 407) && !authTried)
                {
                    var auth = SipStack.Authorize(this, r, "REGISTER", uri);
                    if (auth.Header != null)
                    {
                        authTried = true;
                        Stack.SendRequest(Build(auth), peer, OnResponse);
                        return;
                    }
                }
                int expiration = 0;
                if (r.Status / 100 == 2 && register)
                {
                    string exp = SipMessage.Param(r["Contact"], "expires") ?? r["Expires"];
                    expiration = int.TryParse(exp, out var e) ? e : (int)Config.regConfig.timeoutSec;
                    Schedule(Math.Max(1, expiration - 5), true);
                    regFailedBefore = false;
                }
                else if (r.Status / 100 != 2 && register)
                {
                    uint retry = !regFailedBefore && Config.regConfig.firstRetryIntervalSec > 0 ? Config.regConfig.firstRetryIntervalSec : Config.regConfig.retryIntervalSec;
                    regFailedBefore = true;
                    if (retry > 0) Schedule((int)retry, true);
                }
                var prm = new OnRegStateParam { status = r.Status / 100 == 2 ? 0 : 171000 + r.Status, code = (pjsip_status_code)r.Status, reason = r.Reason, rdata = SipStack.Rx(r, peer), expiration = expiration };
                callbacks.Add(() => onRegState(prm));
            }
            try
            {
                Stack.SendRequest(Build(default), peer, OnResponse);
            }
            catch (Exception ex)
            {
                // Transport failure: reported like the native stack does, with 503.
                var prm = new OnRegStateParam { status = 120000 + 111, code = pjsip_status_code.PJSIP_SC_SERVICE_UNAVAILABLE, reason = ex.Message };
                cbs.Add(() => onRegState(prm));
                if (register && Config.regConfig.retryIntervalSec > 0) Schedule((int)Config.regConfig.retryIntervalSec, true);
            }
        }

        private void Schedule(int seconds, bool register)
        {
            regTimer?.Dispose();
            regTimer = new Timer(_ => Stack.Post(() => Stack.Run(cbs => { if (Id >= 0) SendRegister(register, cbs); })), null, seconds * 1000L, Timeout.Infinite);
        }

        internal void StopRegistration()
        {
            regTimer?.Dispose();
            regTimer = null;
        }
    }
}
