// Replacement for the invite sessions behind pjsua2 calls: one SIP dialog with its offer/answer state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace pjsua2
{
    internal sealed class MediaLine
    {
        public pjmedia_type Type;
        public pjsua_call_media_status Status;
        public string Codec = "";
        public uint Clock;
        public int Pt;
    }

    internal sealed class Dialog
    {
        private readonly SipStack s;
        public readonly Account Acc;
        public readonly int Id;
        public Call Owner;
        public bool Uas;
        public SipMessage Invite;
        public Peer InvitePeer;
        public string CallIdValue, LocalTag, RemoteTag, LocalUri, RemoteUri, RemoteTarget;
        public pjsip_inv_state State;
        public pjsip_status_code LastCode;
        public string LastReason = "";
        public string RemoteSdp = "";
        public readonly List<MediaLine> Media = new();
        public AudioMedia Audio;
        public bool StreamCreated;
        private Peer peer;
        private int localCSeq, sdpVersion;
        private bool localHold;
        private readonly int mediaPort;

        public Dialog(SipStack stack, Account acc, int id)
        {
            s = stack;
            Acc = acc;
            Id = id;
            mediaPort = (int)(acc.Config.mediaConfig.transportConfig.port == 0 ? 4000 : acc.Config.mediaConfig.transportConfig.port) + 2 * id;
        }

        public bool Matches(SipMessage m)
        {
            if (m.CallId != CallIdValue || State == pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED) return false;
            string toTag = SipMessage.Param(m["To"], "tag");
            return toTag == LocalTag || (Uas && toTag == null && m.Method == "INVITE" && m.CSeqNumber == Invite.CSeqNumber);
        }

        private Peer PeerForDialog => peer ??= Uas ? InvitePeer : s.RouteFor(Acc, RemoteTarget);

        private string Contact => s.ContactFor(Acc, PeerForDialog);

        private void SetState(pjsip_inv_state state, List<Action> cbs, SipMessage tx = null, SipMessage rx = null)
        {
            State = state;
            var prm = new OnCallStateParam();
            if (tx != null) prm.e.body.txMsg.tdata = SipStack.Tx(tx, PeerForDialog);
            if (rx != null) prm.e.body.rxMsg.rdata = SipStack.Rx(rx, PeerForDialog);
            cbs.Add(() => Owner?.onCallState(prm));
            if (state == pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED) EndMedia(cbs);
        }

        private void Tsx(string method, int code, SipMessage rx, List<Action> cbs)
        {
            var prm = new OnCallTsxStateParam();
            prm.e.body.tsxState.tsx.method = method;
            prm.e.body.tsxState.tsx.statusCode = code;
            if (rx != null) prm.e.body.tsxState.src.rdata = SipStack.Rx(rx, PeerForDialog);
            cbs.Add(() => Owner?.onCallTsxState(prm));
        }

        private SipMessage NewInDialog(string method)
        {
            string to = RemoteTag == null ? RemoteUri : $"{RemoteUri};tag={RemoteTag}";
            var m = s.NewRequest(method, RemoteTarget, PeerForDialog, $"{LocalUri};tag={LocalTag}", to, CallIdValue, method == "ACK" || method == "CANCEL" ? localCSeq : ++localCSeq);
            return m;
        }

        private static void AddHeaders(SipMessage m, CallOpParam prm)
        {
            foreach (var h in prm?.txOption.headers ?? new SipHeaderVector()) m[h.hName] = h.hValue;
        }

        // ------------------------------------------------------------ outgoing call

        public void MakeCall(string dstUri, CallOpParam prm, List<Action> cbs)
        {
            CallIdValue = Guid.NewGuid().ToString("N");
            LocalTag = SipMessage.NewTag();
            LocalUri = $"<{Acc.Config.idUri}>";
            RemoteUri = $"<{dstUri}>";
            RemoteTarget = dstUri;
            bool video = prm.opt.videoCount > 0;
            var invite = NewInDialog("INVITE");
            invite.Add("Contact", Contact).Add("Allow", "INVITE, ACK, BYE, CANCEL, OPTIONS, INFO, REFER, NOTIFY");
            AddHeaders(invite, prm);
            invite.Add("Content-Type", "application/sdp");
            invite.Body = Offer(video);
            Invite = invite;
            s.SendRequest(invite, PeerForDialog, OnInviteResponse);
            SetState(pjsip_inv_state.PJSIP_INV_STATE_CALLING, cbs, tx: invite);
        }

        private bool inviteAuthTried;

        private void OnInviteResponse(SipMessage r, List<Action> cbs)
        {
            Tsx("INVITE", r.Status, r, cbs);
            if (r.Status == 100) return;
            if (r.Status >= 300) SendAck(r, nonSuccess: true);
            if (State == pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED)
            {
                if (r.Status / 100 == 2) { RemoteTag = SipMessage.Param(r["To"], "tag"); SendAck(r, false); s.SendRequest(NewInDialog("BYE"), PeerForDialog, null); }
                return;
            }
            if ((r.Status == 401 || r.Status == 407) && !inviteAuthTried)
            {
                var auth = SipStack.Authorize(Acc, r, "INVITE", Invite.RequestUri);
                if (auth.Header != null)
                {
                    inviteAuthTried = true;
                    var again = NewInDialog("INVITE");
                    foreach (var h in Invite.Headers.Where(h => !new[] { "Via", "CSeq", "Authorization", "Proxy-Authorization" }.Contains(h.Key))) again[h.Key] = null;
                    foreach (var h in Invite.Headers.Where(h => !new[] { "Via", "CSeq", "Max-Forwards", "From", "To", "Call-ID", "User-Agent" }.Contains(h.Key))) again.Add(h.Key, h.Value);
                    again.Add(auth.Header, auth.Value);
                    again.Body = Invite.Body;
                    Invite = again;
                    s.SendRequest(again, PeerForDialog, OnInviteResponse);
                    return;
                }
            }
            LastCode = (pjsip_status_code)r.Status;
            LastReason = r.Reason;
            if (r.Status < 200)
            {
                RemoteTag = SipMessage.Param(r["To"], "tag") ?? RemoteTag;
                SetState(pjsip_inv_state.PJSIP_INV_STATE_EARLY, cbs, rx: r);
            }
            else if (r.Status < 300)
            {
                RemoteTag = SipMessage.Param(r["To"], "tag");
                if (r["Contact"] != null) RemoteTarget = SipMessage.Uri(r["Contact"]);
                SendAck(r, nonSuccess: false);
                RemoteSdp = r.Body;
                Negotiate(Invite.Body, RemoteSdp, weOffered: true, cbs);
                SetState(pjsip_inv_state.PJSIP_INV_STATE_CONFIRMED, cbs, rx: r);
            }
            else
            {
                SetState(pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED, cbs, rx: r);
            }
        }

        private void SendAck(SipMessage response, bool nonSuccess)
        {
            SipMessage ack;
            if (nonSuccess)
            {
                // ACK of a failed INVITE belongs to the INVITE transaction: same Via branch and request URI.
                ack = new SipMessage { StartLine = $"ACK {Invite.RequestUri} SIP/2.0" };
                ack.Add("Via", Invite["Via"]).Add("Max-Forwards", "70").Add("From", Invite["From"]).Add("To", response["To"]).Add("Call-ID", CallIdValue).Add("CSeq", $"{response.CSeqNumber} ACK");
            }
            else
            {
                ack = NewInDialog("ACK");
                ack["CSeq"] = $"{response.CSeqNumber} ACK";
            }
            s.SendRequest(ack, PeerForDialog, null);
        }

        // ------------------------------------------------------------ incoming call

        private string pendingOffer;

        public void Answer(CallOpParam prm, List<Action> cbs)
        {
            int code = (int)prm.statusCode == 0 ? 200 : (int)prm.statusCode;
            if (!Uas || State >= pjsip_inv_state.PJSIP_INV_STATE_CONNECTING) throw new Error("answer: call is not an unanswered incoming call");
            var resp = s.Response(Invite, code, ReasonOf(code), LocalTag);
            if (code > 100 && code < 300) resp.Add("Contact", Contact);
            AddHeaders(resp, prm);
            LastCode = (pjsip_status_code)code;
            LastReason = ReasonOf(code);
            if (code / 100 == 2)
            {
                resp.Add("Content-Type", "application/sdp");
                if (string.IsNullOrEmpty(RemoteSdp))
                {
                    resp.Body = pendingOffer = Offer(prm.opt.videoCount > 0);
                }
                else
                {
                    resp.Body = AnswerSdp(RemoteSdp);
                    Negotiate(resp.Body, RemoteSdp, weOffered: false, cbs);
                }
            }
            s.Transport.Send(resp, InvitePeer);
            if (code == 100) return;
            SetState(code < 200 ? pjsip_inv_state.PJSIP_INV_STATE_EARLY : code < 300 ? pjsip_inv_state.PJSIP_INV_STATE_CONNECTING : pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED, cbs, tx: resp);
        }

        public void RemoteCancel(SipMessage cancel, Peer from, List<Action> cbs)
        {
            s.Reply(Invite, InvitePeer, 487, "Request Terminated", LocalTag);
            LastCode = pjsip_status_code.PJSIP_SC_REQUEST_TERMINATED;
            LastReason = "Request Terminated";
            Tsx("CANCEL", 200, cancel, cbs);
            SetState(pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED, cbs, rx: cancel);
        }

        public void InDialogRequest(SipMessage m, Peer from, List<Action> cbs)
        {
            switch (m.Method)
            {
                case "INVITE" when SipMessage.Param(m["To"], "tag") == null:
                    return; // retransmission of the initial INVITE
                case "INVITE":
                    var resp = s.Response(m, 200, "OK");
                    resp.Add("Contact", Contact).Add("Content-Type", "application/sdp");
                    if (m["Contact"] != null) RemoteTarget = SipMessage.Uri(m["Contact"]);
                    RemoteSdp = m.Body;
                    resp.Body = AnswerSdp(RemoteSdp);
                    s.Transport.Send(resp, from);
                    Tsx("INVITE", 200, m, cbs);
                    Negotiate(resp.Body, RemoteSdp, weOffered: false, cbs);
                    return;
                case "ACK":
                    if (pendingOffer != null && m.Body.Length > 0)
                    {
                        RemoteSdp = m.Body;
                        Negotiate(pendingOffer, RemoteSdp, weOffered: true, cbs);
                        pendingOffer = null;
                    }
                    if (State == pjsip_inv_state.PJSIP_INV_STATE_CONNECTING) SetState(pjsip_inv_state.PJSIP_INV_STATE_CONFIRMED, cbs, rx: m);
                    return;
                case "BYE":
                    s.Reply(m, from, 200, "OK");
                    Tsx("BYE", 200, m, cbs);
                    LastCode = pjsip_status_code.PJSIP_SC_OK;
                    LastReason = "Normal call clearing";
                    SetState(pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED, cbs, rx: m);
                    return;
                case "INFO":
                case "NOTIFY":
                case "UPDATE":
                    s.Reply(m, from, 200, "OK");
                    Tsx(m.Method, 200, m, cbs);
                    return;
                default:
                    s.Reply(m, from, 501, "Not Implemented");
                    Tsx(m.Method, 501, m, cbs);
                    return;
            }
        }

        // ------------------------------------------------------------ operations on a call

        public void Hangup(CallOpParam prm, List<Action> cbs)
        {
            if (State == pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED || State == pjsip_inv_state.PJSIP_INV_STATE_NULL) return;
            if (Uas && State < pjsip_inv_state.PJSIP_INV_STATE_CONNECTING)
            {
                int code = (int)prm.statusCode >= 300 ? (int)prm.statusCode : 603;
                var resp = s.Response(Invite, code, ReasonOf(code), LocalTag);
                AddHeaders(resp, prm);
                s.Transport.Send(resp, InvitePeer);
                LastCode = (pjsip_status_code)code;
                LastReason = ReasonOf(code);
                SetState(pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED, cbs, tx: resp);
            }
            else if (!Uas && State < pjsip_inv_state.PJSIP_INV_STATE_CONNECTING)
            {
                // CANCEL belongs to the INVITE transaction: same Via branch and CSeq number.
                var cancel = new SipMessage { StartLine = $"CANCEL {Invite.RequestUri} SIP/2.0" };
                cancel.Add("Via", Invite["Via"]).Add("Max-Forwards", "70").Add("From", Invite["From"]).Add("To", Invite["To"]).Add("Call-ID", CallIdValue).Add("CSeq", $"{Invite.CSeqNumber} CANCEL");
                s.SendRequest(cancel, PeerForDialog, null);
                LastCode = pjsip_status_code.PJSIP_SC_REQUEST_TERMINATED;
                LastReason = "Request Terminated";
                SetState(pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED, cbs, tx: cancel);
            }
            else
            {
                var bye = NewInDialog("BYE");
                AddHeaders(bye, prm);
                s.SendRequest(bye, PeerForDialog, (r, c) => Tsx("BYE", r.Status, r, c));
                SetState(pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED, cbs, tx: bye);
            }
        }

        /// <summary>Sends a re-INVITE: hold offers sendonly, unhold (flag PJSUA_CALL_UNHOLD) sendrecv.</summary>
        public void Reinvite(CallOpParam prm, bool hold, List<Action> cbs)
        {
            if (State != pjsip_inv_state.PJSIP_INV_STATE_CONFIRMED) throw new Error("re-INVITE needs a confirmed call");
            if (hold) localHold = true;
            else if ((prm.opt.flag & (uint)pjsua_call_flag.PJSUA_CALL_UNHOLD) != 0) localHold = false;
            var invite = NewInDialog("INVITE");
            invite.Add("Contact", Contact);
            AddHeaders(invite, prm);
            invite.Add("Content-Type", "application/sdp");
            invite.Body = Offer(prm.opt.videoCount > 0 && Media.Any(l => l.Type == pjmedia_type.PJMEDIA_TYPE_VIDEO));
            s.SendRequest(invite, PeerForDialog, (r, c) =>
            {
                Tsx("INVITE", r.Status, r, c);
                if (r.Status < 200) return;
                if (r.Status < 300)
                {
                    SendAck(r, nonSuccess: false);
                    RemoteSdp = r.Body;
                    Negotiate(invite.Body, RemoteSdp, weOffered: true, c);
                }
                else
                {
                    SendAck(r, nonSuccess: true);
                }
            });
        }

        public void Transfer(string dest, CallOpParam prm, List<Action> cbs)
        {
            var refer = NewInDialog("REFER");
            refer.Add("Contact", Contact).Add("Refer-To", $"<{dest}>").Add("Referred-By", LocalUri);
            AddHeaders(refer, prm);
            s.SendRequest(refer, PeerForDialog, (r, c) => Tsx("REFER", r.Status, r, c));
        }

        public void Dtmf(string digits, List<Action> cbs)
        {
            if (State != pjsip_inv_state.PJSIP_INV_STATE_CONFIRMED) throw new Error("DTMF needs a confirmed call");
            foreach (char digit in digits)
            {
                var info = NewInDialog("INFO");
                info.Add("Contact", Contact).Add("Content-Type", "application/dtmf-relay");
                info.Body = $"Signal={digit}\r\nDuration=160\r\n";
                s.SendRequest(info, PeerForDialog, (r, c) => Tsx("INFO", r.Status, r, c));
            }
        }

        // ------------------------------------------------------------ SDP offer/answer

        private string LocalIp => s.LocalHost(PeerForDialog);

        private string SdpHead() => $"v=0\r\no=- {3900000000u + (uint)Id} {++sdpVersion} IN IP4 {LocalIp}\r\ns=pjmedia\r\nc=IN IP4 {LocalIp}\r\nt=0 0\r\n";

        private IEnumerable<(string Name, int Pt, uint Clock, uint SdpClock, int Channels)> Enabled =>
            SipStack.Codecs.Where(c => s.CodecPriority.GetValueOrDefault(c.Name) > 0).OrderByDescending(c => s.CodecPriority[c.Name]);

        private string Offer(bool video)
        {
            var sb = new StringBuilder(SdpHead());
            var codecs = Enabled.ToList();
            sb.Append($"m=audio {mediaPort} RTP/AVP {string.Join(" ", codecs.Select(c => c.Pt))} 101\r\n");
            foreach (var c in codecs) sb.Append($"a=rtpmap:{c.Pt} {c.Name}/{c.SdpClock}{(c.Channels > 1 ? "/" + c.Channels : "")}\r\n");
            sb.Append("a=rtpmap:101 telephone-event/8000\r\na=fmtp:101 0-16\r\n").Append(localHold ? "a=sendonly\r\n" : "a=sendrecv\r\n");
            if (video) sb.Append($"m=video {mediaPort + 2} RTP/AVP 97\r\na=rtpmap:97 H264/90000\r\na=sendrecv\r\n");
            return sb.ToString();
        }

        private string AnswerSdp(string offer)
        {
            var sb = new StringBuilder(SdpHead());
            foreach (var section in Sections(offer))
            {
                string dir = Direction(section, offer);
                var codec = section.Type == "audio" ? Choose(section) : null;
                if (codec == null)
                {
                    sb.Append($"m={section.Type} 0 {section.Proto} {string.Join(" ", section.Pts)}\r\n");
                    continue;
                }
                var tel = section.Rtpmap.FirstOrDefault(r => r.Value.StartsWith("telephone-event", StringComparison.OrdinalIgnoreCase));
                sb.Append($"m=audio {mediaPort} {section.Proto} {codec.Value.Pt}{(tel.Value != null ? " " + tel.Key : "")}\r\n");
                sb.Append($"a=rtpmap:{codec.Value.Pt} {codec.Value.Name}\r\n");
                if (tel.Value != null) sb.Append($"a=rtpmap:{tel.Key} {tel.Value}\r\n");
                string answerDir = localHold ? (dir == "recvonly" || dir == "inactive" ? "inactive" : "sendonly")
                    : dir switch { "sendonly" => "recvonly", "recvonly" => "sendonly", "inactive" => "inactive", _ => "sendrecv" };
                sb.Append($"a={answerDir}\r\n");
            }
            return sb.ToString();
        }

        private (int Pt, string Name)? Choose(Section section)
        {
            foreach (var pt in section.Pts)
            {
                string name = section.Rtpmap.TryGetValue(pt, out var map) ? map : SipStack.Codecs.FirstOrDefault(c => c.Pt.ToString() == pt).Name is { } n ? $"{n}/8000" : null;
                if (name == null) continue;
                var codec = Enabled.FirstOrDefault(c => name.Split('/')[0].Equals(c.Name, StringComparison.OrdinalIgnoreCase));
                if (codec.Name != null) return (int.Parse(pt), name);
            }
            return null;
        }

        private void Negotiate(string local, string remote, bool weOffered, List<Action> cbs)
        {
            var localSections = Sections(local);
            var remoteSections = Sections(remote);
            var before = Media.Select(l => l.Status).ToList();
            Media.Clear();
            for (int i = 0; i < localSections.Count; i++)
            {
                var l = localSections[i];
                var r = i < remoteSections.Count ? remoteSections[i] : null;
                var line = new MediaLine { Type = l.Type == "audio" ? pjmedia_type.PJMEDIA_TYPE_AUDIO : l.Type == "video" ? pjmedia_type.PJMEDIA_TYPE_VIDEO : pjmedia_type.PJMEDIA_TYPE_UNKNOWN };
                if (r == null || l.Port == 0 || r.Port == 0) line.Status = pjsua_call_media_status.PJSUA_CALL_MEDIA_NONE;
                else if (localHold) line.Status = pjsua_call_media_status.PJSUA_CALL_MEDIA_LOCAL_HOLD;
                else if (Direction(r, remote) is "sendonly" or "inactive") line.Status = pjsua_call_media_status.PJSUA_CALL_MEDIA_REMOTE_HOLD;
                else line.Status = pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE;
                if (line.Type == pjmedia_type.PJMEDIA_TYPE_AUDIO && line.Status != pjsua_call_media_status.PJSUA_CALL_MEDIA_NONE)
                {
                    var answer = weOffered ? r : l;
                    string pt = answer.Pts.FirstOrDefault() ?? "0";
                    string map = answer.Rtpmap.TryGetValue(pt, out var m) ? m : SipStack.Codecs.FirstOrDefault(c => c.Pt.ToString() == pt).Name + "/8000";
                    var codec = SipStack.Codecs.FirstOrDefault(c => c.Name.Equals(map.Split('/')[0], StringComparison.OrdinalIgnoreCase));
                    line.Codec = codec.Name ?? map.Split('/')[0];
                    line.Clock = codec.Name != null ? codec.Clock : 8000;
                    line.Pt = int.TryParse(pt, out var p) ? p : 0;
                }
                Media.Add(line);
            }
            bool audioUp = Media.Any(l => l.Type == pjmedia_type.PJMEDIA_TYPE_AUDIO && l.Status != pjsua_call_media_status.PJSUA_CALL_MEDIA_NONE);
            if (audioUp && !StreamCreated)
            {
                StreamCreated = true;
                Audio ??= new AudioMedia();
                cbs.Add(() => Owner?.onStreamCreated(new OnStreamCreatedParam()));
            }
            cbs.Add(() => Owner?.onCallMediaState(new OnCallMediaStateParam()));
        }

        private void EndMedia(List<Action> cbs)
        {
            foreach (var l in Media) l.Status = pjsua_call_media_status.PJSUA_CALL_MEDIA_NONE;
            Audio?.DisconnectAll();
            if (StreamCreated)
            {
                StreamCreated = false;
                cbs.Add(() => Owner?.onStreamDestroyed(new OnStreamDestroyedParam()));
            }
        }

        private sealed class Section
        {
            public string Type, Proto = "RTP/AVP";
            public int Port;
            public List<string> Pts = new();
            public Dictionary<string, string> Rtpmap = new();
            public string Dir;
            public bool NullAddress;
        }

        private static List<Section> Sections(string sdp)
        {
            var list = new List<Section>();
            Section cur = null;
            foreach (var raw in (sdp ?? "").Split('\n'))
            {
                string line = raw.Trim();
                if (line.StartsWith("m="))
                {
                    var f = line.Substring(2).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    cur = new Section { Type = f[0], Port = int.Parse(f[1].Split('/')[0]), Proto = f[2], Pts = f.Skip(3).ToList() };
                    list.Add(cur);
                }
                else if (cur != null && line.StartsWith("a=rtpmap:"))
                {
                    var f = line.Substring(9).Split(' ', 2);
                    cur.Rtpmap[f[0]] = f.Length > 1 ? f[1] : "";
                }
                else if (cur != null && line is "a=sendonly" or "a=recvonly" or "a=inactive" or "a=sendrecv")
                {
                    cur.Dir = line.Substring(2);
                }
                else if (cur != null && line.StartsWith("c=") && line.EndsWith(" 0.0.0.0"))
                {
                    cur.NullAddress = true;
                }
            }
            return list;
        }

        private static string Direction(Section section, string sdp)
        {
            if (section.NullAddress) return "inactive";
            if (section.Dir != null) return section.Dir;
            string head = sdp.Split("m=")[0];
            foreach (var d in new[] { "sendonly", "recvonly", "inactive" })
                if (head.Contains("a=" + d)) return d;
            return head.Contains("c=IN IP4 0.0.0.0") ? "inactive" : "sendrecv";
        }

        internal static string ReasonOf(int code) => code switch
        {
            100 => "Trying", 180 => "Ringing", 181 => "Call Is Being Forwarded", 182 => "Queued", 183 => "Session Progress",
            200 => "OK", 202 => "Accepted", 404 => "Not Found", 480 => "Temporarily Unavailable", 486 => "Busy Here",
            487 => "Request Terminated", 488 => "Not Acceptable Here", 500 => "Server Internal Error", 603 => "Decline", _ => "Status " + code,
        };

        public string Dump(bool withMedia, string indent)
        {
            var sb = new StringBuilder($"Call {Id} {(Uas ? "incoming" : "outgoing")} {State} {LastCode} ({LastReason})\n");
            sb.Append($"{indent}From: {LocalUri};tag={LocalTag}\n{indent}To: {RemoteUri}{(RemoteTag == null ? "" : ";tag=" + RemoteTag)}\n{indent}Call-ID: {CallIdValue}\n");
            if (withMedia)
            {
                for (int i = 0; i < Media.Count; i++)
                    sb.Append($"{indent}#{i} {Media[i].Type} {Media[i].Status} {Media[i].Codec}@{Media[i].Clock}Hz\n");
                sb.Append($"{indent}SRTP status: Not active\n");
            }
            return sb.ToString();
        }
    }
}
