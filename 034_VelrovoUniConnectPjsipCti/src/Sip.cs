/*
 * Provides the ISip entry point for CTI mode, in which calls run in an external call manager and
 * no audio or video is handled locally. One lazily created instance serves the process and keeps a
 * reference to only the latest CtiAccount. CreateAccount disposes any previous account and builds
 * a new one around the ICtiManager found in the parameters. Start only flags the service as
 * running and raises ConnectionStateChanged with true. Media, conference, codec and logging
 * members return fixed values, do nothing or throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Cti
{
    public class Sip : ISip
    {
        #region Singleton

        LogContext logContext = new LogContext();
        private object lockObject = new object();
        private CtiAccount ctiAccount;

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the factory once, even when threads race on first
        /// access. The private constructor leaves Instance as the only way to obtain an object.
        /// </summary>
        static Lazy<ISip> instance = new Lazy<ISip>(() => new Sip());
        public static ISip Instance => instance.Value;

        private Sip()
        { }
        #endregion

        #region ISip interface
        /// <summary>
        /// Capability members report a fixed state: no camera, no audio device manager, Platform
        /// -1, and false for the codec and logging switches, whose setters throw
        /// NotImplementedException.
        /// </summary>
        public bool HasCamera => false;

        public bool CodecG729Enabled
        {
            get => false;
            set => throw new NotImplementedException();
        }

        public bool SipMessageTraceEnabled
        {
            get => false;
            set => throw new NotImplementedException();
        }

        public bool SipLogEnabled
        {
            get => false;
            set => throw new NotImplementedException();
        }

        public bool IsRunning { get; private set; }

        public bool UseNoVad
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public bool IsConferenceActive => throw new NotImplementedException();

        public ISipAudioDeviceManager AudioDeviceManager => null;

        public event EventHandler AudioDevicesChanged;
        public event EventHandler<SipConnectionStateEventArgs> ConnectionStateChanged;

        public int Platform => -1;
        #endregion

        public bool CanStart()
        {
            return true;
        }

        public void CheckThread()
        {
            throw new NotImplementedException();
        }

        protected virtual void OnAudioDevicesChanged(EventArgs e)
        {
            this.AudioDevicesChanged?.Invoke(this, e);
        }

        public ISipAccount CreateAccount(Dictionary<string, object> accountParams, int timeOutMs)
        {
            // The dictionary indexer throws KeyNotFoundException when the CallManager key is
            // absent. A value of another type becomes null through the as cast and is then passed
            // to Validate.IsNotNull.
            ICtiManager ctiManager = accountParams[AccountConfigParamName.CallManager] as ICtiManager;
            Validate.IsNotNull(AccountConfigParamName.CallManager, ctiManager, nameof(CreateAccount));
            // The lock makes dispose-and-replace one step, so two concurrent calls cannot both
            // dispose the same old account and leave one new account unreferenced and undisposed.
            lock (this.lockObject)
            {
                if (this.ctiAccount != null)
                {
                    this.ctiAccount.Dispose();
                }

                this.ctiAccount = new CtiAccount(ctiManager);
                return ctiAccount;
            }
        }

        protected virtual void OnConnectionStateChanged(SipConnectionStateEventArgs e)
        {
            this.ConnectionStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Returns null instead of a player, so callers must handle a missing player in CTI mode.
        /// </summary>
        public ISipAudioPlayer CreatePlayer(string audioFile, ISipCall call = null, bool loop = false, bool extraAudioDevice = false)
        {
            Log.Debug("No sounds are played in CTI-mode.", null, Tag.CTI, null, null);
            return null;
        }

        public ISipAudioRecorder CreateRecorder(string fileName)
        {
            throw new NotImplementedException();
        }

        public ISipVideoPreview CreateVideoPreview(int deviceId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The DestroyAccount overloads only log. The stored account is kept until the next
        /// CreateAccount replaces it.
        /// </summary>
        public void DestroyAccount(ISipAccount account)
        {
            Log.Debug($"Destroying cti-account. id={account.Id};", null, Tag.SIP, null, null);
        }

        public void DestroyAccount(int accountId)
        {
            Log.Debug($"Destroying cti-account. id={accountId};", null, Tag.SIP, null, null);
        }

        public void DestroyAccount(string accountUri)
        {
            Log.Debug($"Destroying cti-account. accountUri={accountUri};", null, Tag.SIP, null, null);
        }

        public void EndGetClientLog()
        {

        }

        public ISipAccount FindAccount(int accountId)
        {
            throw new NotImplementedException();
        }

        public ISipAccount FindAccount(string accountUri)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Client log retrieval yields nothing: InitiateGetClientLog returns 0 and each part is
        /// null.
        /// </summary>
        public byte[] GetClientLogPart(int part)
        {
            return null;
        }

        public int InitiateGetClientLog()
        {
            return 0;
        }

        public void JoinConference(ISipCall call)
        {
            throw new NotImplementedException();
        }

        public void LeaveConference(ISipCall call)
        {
            throw new NotImplementedException();
        }

        public void SetCaptureAudioLevel(float level)
        {
            throw new NotImplementedException();
        }

        public void SetMicrophoneMuted(bool mute)
        {
        }

        public bool SetCodecPriority(string codecName, int priority)
        {
            throw new NotImplementedException();
        }

        public void SetPlaybackAudioLevel(float level)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// IsRunning is set before the event, so handlers already see the service as running. Stop
        /// leaves IsRunning unchanged.
        /// </summary>
        public void Start(string userAgentString, uint consoleLogLevel)
        {
            this.IsRunning = true;
            OnConnectionStateChanged(new SipConnectionStateEventArgs(true));
        }

        public bool StartConference(ISipAccount confAccount)
        {
            throw new NotImplementedException();
        }

        public void Stop()
        {

        }

        public bool StopConference()
        {
            throw new NotImplementedException();
        }
    }
}
