// Replacement for the pjsua2 classes Account and Call: the application subclasses them and receives the
// stack's callbacks through their virtual methods.
using System;
using System.Linq;

namespace pjsua2
{
    /// <summary>Thrown by the stack for failed operations (pjsua2's Error).</summary>
    public class Error : Exception
    {
        public Error(string reason) : base(reason) { info = reason; }
        public string info { get; }
    }

    public partial class Account : IDisposable
    {
        public Account() { }

        public void create(AccountConfig acc_cfg, bool make_default = false)
        {
            Stack = SipStack.Current ?? throw new Error("create: library not started");
            Config = acc_cfg;
            Stack.Run(cbs =>
            {
                Id = Stack.NewAccountId();
                Stack.Accounts[Id] = this;
                if (Config.regConfig.registerOnAdd) SendRegister(true, cbs);
            });
        }

        public void modify(AccountConfig acc_cfg)
        {
            Stack.Run(cbs =>
            {
                Config = acc_cfg;
                SendRegister(true, cbs);
            });
        }

        public bool isValid() => Stack != null && Stack.Read(() => Id >= 0 && Stack.Accounts.ContainsKey(Id));

        public int getId() => Id;

        public void setRegistration(bool renew)
        {
            if (!isValid()) throw new Error("setRegistration: invalid account");
            Stack.Run(cbs =>
            {
                if (!renew) StopRegistration();
                SendRegister(renew, cbs);
            });
        }

        public virtual void onRegState(OnRegStateParam prm) { }

        public virtual void onIncomingCall(OnIncomingCallParam prm) { }

        public void shutdown()
        {
            if (Stack == null || Id < 0) return;
            Stack.Run(cbs =>
            {
                StopRegistration();
                Stack.Accounts.Remove(Id);
                Id = -1;
            });
        }

        protected virtual void Dispose(bool disposing) => shutdown();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class Call : IDisposable
    {
        private readonly Account account;
        private readonly SipStack stack;
        private int id;

        public Call(Account acc, int call_id = -1)
        {
            account = acc;
            stack = acc.Stack ?? SipStack.Current;
            id = call_id;
            if (id >= 0) stack.Run(_ => { if (stack.Dialogs.TryGetValue(id, out var d)) d.Owner = this; });
        }

        private Dialog Dialog => id >= 0 && stack.Dialogs.TryGetValue(id, out var d) ? d : throw new Error("Call has no session");

        private void Do(Action<Dialog, System.Collections.Generic.List<Action>> op) => stack.Run(cbs => op(Dialog, cbs));

        public int getId() => id;

        public CallInfo getInfo() => stack.Read(() =>
        {
            var d = Dialog;
            var info = new CallInfo
            {
                id = id, state = d.State, stateText = d.State.ToString().Substring(17), lastStatusCode = d.LastCode, lastReason = d.LastReason,
                localUri = d.LocalUri ?? "", remoteUri = d.RemoteUri ?? "", remoteContact = d.RemoteTarget ?? "", callIdString = d.CallIdValue ?? "",
            };
            for (int i = 0; i < d.Media.Count; i++) info.media.Add(new CallMediaInfo { index = (uint)i, type = d.Media[i].Type, status = d.Media[i].Status });
            return info;
        });

        public bool hasMedia() => stack.Read(() => id >= 0 && stack.Dialogs.TryGetValue(id, out var d) && d.StreamCreated);

        public Media getMedia(uint med_idx) => stack.Read<Media>(() =>
        {
            var d = Dialog;
            return med_idx < d.Media.Count && d.Media[(int)med_idx].Type == pjmedia_type.PJMEDIA_TYPE_AUDIO && d.Media[(int)med_idx].Status != pjsua_call_media_status.PJSUA_CALL_MEDIA_NONE ? d.Audio : null;
        });

        public StreamInfo getStreamInfo(uint med_idx) => stack.Read(() =>
        {
            var line = Dialog.Media.ElementAtOrDefault((int)med_idx) ?? throw new Error("getStreamInfo: no such media");
            return new StreamInfo { codecName = line.Codec, codecClockRate = line.Clock };
        });

        /// <summary>No RTP flows through this stand-in, so the statistics stay at zero.</summary>
        public StreamStat getStreamStat(uint med_idx) => stack.Read(() => Dialog.Media.ElementAtOrDefault((int)med_idx) != null ? new StreamStat() : throw new Error("getStreamStat: no such media"));

        public string dump(bool withMedia, string indent) => stack.Read(() => Dialog.Dump(withMedia, indent));

        public void makeCall(string dst_uri, CallOpParam prm)
        {
            if (id >= 0) throw new Error("makeCall: call already has a session");
            stack.Run(cbs =>
            {
                id = stack.NewCallId();
                var d = new Dialog(stack, account, id) { Owner = this };
                stack.Dialogs[id] = d;
                d.MakeCall(dst_uri, prm, cbs);
            });
        }

        public void answer(CallOpParam prm) => Do((d, cbs) => d.Answer(prm, cbs));

        public void hangup(CallOpParam prm) => Do((d, cbs) => d.Hangup(prm, cbs));

        public void setHold(CallOpParam prm) => Do((d, cbs) => d.Reinvite(prm, true, cbs));

        public void reinvite(CallOpParam prm) => Do((d, cbs) => d.Reinvite(prm, false, cbs));

        public void xfer(string dest, CallOpParam prm) => Do((d, cbs) => d.Transfer(dest, prm, cbs));

        public void dialDtmf(string digits) => Do((d, cbs) => d.Dtmf(digits, cbs));

        public virtual void onCallState(OnCallStateParam prm) { }
        public virtual void onCallTsxState(OnCallTsxStateParam prm) { }
        public virtual void onCallMediaState(OnCallMediaStateParam prm) { }
        public virtual void onCallMediaEvent(OnCallMediaEventParam prm) { }
        public virtual void onStreamCreated(OnStreamCreatedParam prm) { }
        public virtual void onStreamDestroyed(OnStreamDestroyedParam prm) { }

        /// <summary>Like the native binding, a call that is still up is hung up when its object goes.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (id < 0) return;
            stack.Run(cbs =>
            {
                if (!stack.Dialogs.TryGetValue(id, out var d)) return;
                d.Owner = null;
                d.Hangup(new CallOpParam(), cbs);
                stack.Dialogs.Remove(id);
            });
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
