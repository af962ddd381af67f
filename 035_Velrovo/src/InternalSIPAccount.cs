/*
 * Builds and registers one pjsua2 account from a username, realm, password and transport name. It
 * fills an AccountConfig with identity, proxy, registrar, SRTP, media port, video, NAT,
 * credential, header and retry settings, then passes it to create as the constructor's last step.
 * The constructor, and UpdatePassword when the password changes, call Sip.Instance.CheckThread
 * before touching the stack. After that the library calls onRegState and onIncomingCall. The first
 * stores the status code that IsConnected reads, and both re-raise their parameters as
 * InternalRegStateChanged and InternalIncomingCall events.
 */
using pjsua2;
using System;
using Velrovo.UniConnect.Logging;
using Velrovo.Platform.Logging;

using Velrovo.Platform.Toolbox;

using _Log = Velrovo.Platform.Logging.Log;

namespace Velrovo.UniConnect.Pjsip.Windows
{
    /// <summary>
    /// Subclasses the pjsua2 Account so the library's registration and incoming-call callbacks
    /// reach the overrides below.
    /// </summary>
    internal class InternalSIPAccount : Account
    {
        public InternalSIPAccount(PjsipAccount parent, string username, string realm, string host, string password, string transport, bool lockCodec)
        {
            // Username, realm and host must be non-empty, while the password only has to be
            // non-null, so an empty password passes.
            Validate.IsNotNull(nameof(parent), parent, ".ctor");
            Validate.IsNotNullOrEmpty(nameof(username), username, ".ctor");
            Validate.IsNotNullOrEmpty(nameof(realm), realm, ".ctor");
            Validate.IsNotNullOrEmpty(nameof(host), host, ".ctor");
            Validate.IsNotNull(nameof(password), password, ".ctor");
            // Case is ignored. Each accepted value matches a transport case below.
            Validate.IsAnyOf(nameof(transport), transport.ToUpper(), new string[] { "TCP", "UDP", "TLS" }, ".ctor");

            // Thread-safety check
            Sip.Instance.CheckThread();

            // Capture store the parent reference for later use
            this.parent = parent;

            // Populate account properties
            Username = username;
            Realm = realm;
            Host = host;
            Password = password;
            Transport = transport;

            // Account config for PJSIP
            AccountConfig = new AccountConfig();
            // With username user1 and realm R the identity is sip:user1@R; Host takes no part in
            // it.
            AccountConfig.idUri = $"sip:{Username}@{Realm}";

            // Transport specific proxy, registrar and SRTP settings
            switch (Transport.ToUpper())
            {
                // The switch runs on the uppercased value, so "tcp" and "TCP" both land here while
                // Transport keeps the caller's casing. Realm builds both URIs: over TCP the proxy
                // is sip:R;hide;transport=tcp and the registrar is sip:R:5060;transport=tcp.
                case "TCP":
                    Port = 5060;
                    TransportSipString = @";transport=tcp";
                    AccountConfig.sipConfig.proxies.Add("sip:" + realm + ";hide" + TransportSipString);
                    AccountConfig.regConfig.registrarUri = $"sip:{Realm}:{Port}{TransportSipString}";
                    // SRTP is disabled on TCP and optional on TLS at port 5061, and UDP leaves it
                    // at the library default.
                    AccountConfig.mediaConfig.srtpUse = pjmedia_srtp_use.PJMEDIA_SRTP_DISABLED;
                    break;
                case "TLS":
                    Port = 5061;
                    TransportSipString = @";transport=tls";
                    AccountConfig.sipConfig.proxies.Add("sip:" + realm + ";hide" + TransportSipString);
                    AccountConfig.regConfig.registrarUri = $"sip:{Realm}:{Port}{TransportSipString}";
                    AccountConfig.mediaConfig.srtpUse = pjmedia_srtp_use.PJMEDIA_SRTP_OPTIONAL;
                    break;
                case "UDP":
                    Port = 5060;
                    TransportSipString = @";transport=udp";
                    AccountConfig.sipConfig.proxies.Add("sip:" + realm + ";hide" + TransportSipString);
                    AccountConfig.regConfig.registrarUri = $"sip:{Realm}:{Port}{TransportSipString}";
                    break;
                // Other values fall through here: Port keeps its 5060 initializer, TransportSipString
                // stays null, and proxy, registrar and SRTP are left at library defaults.
                default:
                    break;
            }


            /***********************************************
            *               ACCOUNT SETTINGS
            ************************************************/

            AccountConfig.mediaConfig.transportConfig.port = 10000;
            // Media ports start at 10000, and 10000 + 55536 = 65536, so the range reaches the top
            // of the 16-bit port space.
            AccountConfig.mediaConfig.transportConfig.portRange = 55536;

            AccountConfig.videoConfig.defaultCaptureDevice = -1;
            AccountConfig.videoConfig.defaultRenderDevice = -2;
            AccountConfig.videoConfig.autoShowIncoming = true;
            AccountConfig.videoConfig.autoTransmitOutgoing = true;
            AccountConfig.videoConfig.windowFlags = 0;

            // Nothing in the constructor sets the property before this point, so it still holds
            // its default false and contactRewriteUse becomes 0.
            if (AllowContactRewrite)
                AccountConfig.natConfig.contactRewriteUse = 1;
            else
                AccountConfig.natConfig.contactRewriteUse = 0;

            // The account keeps a single digest credential scoped to Realm, and UpdatePassword
            // rebuilds this same entry.
            AuthCredInfo authCred = new AuthCredInfo("digest", Realm, Username, 0, Password);
            AccountConfig.sipConfig.authCreds.Add(authCred);
            _Log.Info($"Creating Sip account on Sip stack: idUri=\"{AccountConfig.idUri}\"; allowContactRewrite={AllowContactRewrite}; userAgent=\"{Sip.Instance.GetUserAgentHeader().hValue}\";", null, Tag.Pjsip);

            // Set User Agent
            var headers = new SipHeaderVector();
            // The stack's User-Agent header is attached to registration requests. Its value is the
            // one logged just above.
            headers.Add(Sip.Instance.GetUserAgentHeader());
            AccountConfig.regConfig.headers = headers;

            // registry fail settings
            AccountConfig.regConfig.firstRetryIntervalSec = 30;
            // The first retry after a failed registration waits 30 seconds, and each later retry
            // also waits 30 seconds.
            AccountConfig.regConfig.retryIntervalSec = 30;

            // lock codec
            AccountConfig.mediaConfig.lockCodecEnabled = lockCodec;

            // create account
            create(AccountConfig);
        }

        /// <summary>
        /// This is false until onRegState reports 200 OK, because regState starts at
        /// PJSIP_SC_NOT_FOUND. Any later non-200 code makes it false again.
        /// </summary>
        public bool IsConnected => this.regState == pjsip_status_code.PJSIP_SC_OK;

        public AccountConfig AccountConfig { get; private set; }

        public string Username { get; private set; }

        public string Password { get; private set; }

        public string Realm { get; private set; }

        public string Host { get; private set; }

        public string TransportSipString { get; private set; }

        public string Transport { get; private set; }

        public long Port { get; private set; } = 5060;

        /// <summary>
        /// This returns an empty string rather than null when AccountConfig is unset.
        /// </summary>
        public string IdUri => AccountConfig?.idUri ?? "";

        public bool AllowContactRewrite { get; private set; }

        public void UpdatePassword(string newPassword)
        {
            // Passwords are compared by string value. An identical password only writes a log
            // line, skips the thread check and leaves the credentials untouched.
            if (Password != newPassword)
            {
                // Thread-safety check
                Sip.Instance.CheckThread();

                // Logging
                _Log.Info($"Received updated password for account: accountId=\"{IdUri}\"; storedCredentialCount={AccountConfig.sipConfig.authCreds.Count};", null, Tag.Pjsip);
                Password = newPassword;

                // Clearing the list first keeps exactly one credential, instead of appending a
                // second one for the same realm and user.
                AccountConfig.sipConfig.authCreds.Clear();
                AuthCredInfo authCred = new AuthCredInfo("digest", Realm, Username, 0, Password);
                AccountConfig.sipConfig.authCreds.Add(authCred);
            }
            else
            {
                // Logging
                _Log.Info($"Password update requested, but new password is identical to old password. Request ignored.", null, Tag.Pjsip);
            }
        }

        public event ItemEventHandler<OnRegStateParam> InternalRegStateChanged;

        public event ItemEventHandler<OnIncomingCallParam> InternalIncomingCall;

        private readonly PjsipAccount parent;

        /// <summary>
        /// Holds the last code reported to onRegState and stays NOT_FOUND until the first report.
        /// </summary>
        private pjsip_status_code regState = pjsip_status_code.PJSIP_SC_NOT_FOUND;

        public override void onRegState(OnRegStateParam prm)
        {
            // The base handler runs first. A failure while reading prm.code is swallowed, so the
            // event below is still raised with the same prm.
            base.onRegState(prm);
            try
            {
                this.regState = prm.code;
            }
            catch
            {
                // Nothing to do
            }

            // Logging
            _Log.Debug("Raising event \"InternalRegStateChanged\".", null, Tag.Pjsip);

            // Raise event
            InternalRegStateChanged?.Invoke(this, new ItemEventArgs<OnRegStateParam>(prm));
        }

        public override void onIncomingCall(OnIncomingCallParam prm)
        {
            // The base handler runs first, then prm is passed on unchanged to the subscribers that
            // handle the call.
            base.onIncomingCall(prm);

            // Logging
            _Log.Debug("Raising event \"InternalIncomingCall\".", null, Tag.Pjsip);

            // Raise event
            InternalIncomingCall?.Invoke(this, new ItemEventArgs<OnIncomingCallParam>(prm));
        }
    }
}
