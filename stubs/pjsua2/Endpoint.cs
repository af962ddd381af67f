// Replacement for pjsua2's Endpoint: library life cycle, transports, thread registration, codecs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace pjsua2
{
    public class Endpoint : IDisposable
    {
        private static Endpoint current;
        private static readonly ThreadLocal<bool> registered = new();
        private readonly AudDevManager audio = new();
        private readonly VidDevManager video = new();
        private readonly List<int> transports = new();
        private SipStack stack;

        public Endpoint() => current = this;

        public static Endpoint instance() => current ?? throw new Error("Endpoint has not been created");

        public void libCreate()
        {
            if (stack != null) throw new Error("libCreate: library already created");
            stack = new SipStack();
            stack.Transport = new SipTransport(stack.Received);
            SipStack.Current = stack;
            registered.Value = true;
        }

        public void libInit(EpConfig prmEpConfig)
        {
            Stack.UserAgent = prmEpConfig.uaConfig.userAgent ?? "";
        }

        public int transportCreate(pjsip_transport_type_e type, TransportConfig cfg)
        {
            switch (type)
            {
                case pjsip_transport_type_e.PJSIP_TRANSPORT_UDP: Stack.Transport.StartUdp((int)cfg.port); break;
                case pjsip_transport_type_e.PJSIP_TRANSPORT_TCP: Stack.Transport.StartTcp((int)cfg.port); break;
                default: throw new Error($"transportCreate: {type} is not supported");
            }
            transports.Add((int)type);
            return transports.Count - 1;
        }

        public void libStart() { _ = Stack; }

        public void libDestroy(uint prmFlags = 0)
        {
            if (stack == null) return;
            if (SipStack.Current == stack) SipStack.Current = null;
            stack.Dispose();
            stack = null;
            transports.Clear();
        }

        public void libRegisterThread(string name) => registered.Value = true;

        public bool libIsThreadRegistered() => registered.Value;

        /// <summary>Codec id as "name[/clock[/channels]]"; priority 0 disables the codec.</summary>
        public void codecSetPriority(string codec_id, byte priority)
        {
            string name = codec_id.Split('/')[0];
            lock (Stack.Sync)
            {
                if (!Stack.CodecPriority.ContainsKey(name)) throw new Error($"codecSetPriority: unknown codec {codec_id}");
                Stack.CodecPriority[name] = priority;
            }
        }

        public AudDevManager audDevManager() => audio;

        public VidDevManager vidDevManager() => video;

        private SipStack Stack => stack ?? throw new Error("Library not created");

        public void Dispose() => libDestroy();
    }
}
