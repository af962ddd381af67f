/*
 * Picks one ISip implementation at startup and exposes it through static members. Create tries
 * Citrix (unless suppressed) and then Windows, or only CTI when isCti is set. It keeps the first
 * implementation whose CanStart returns true in the private isip field and records the choice in
 * RuntimeMode. The Windows attempt first preloads native libraries through
 * NativeMethods.LoadLibrary. After that, Create relays the implementation's audio-device and
 * connection-state events through this class's own events. Nearly every other member forwards
 * straight to isip, so Create must succeed before use; only Available, HasCamera, Platform and
 * IsRunning tolerate a null isip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

using SipImpCitrix = Velrovo.UniConnect.Pjsip.Citrix.Sip;
using SipImpCti = Velrovo.UniConnect.Pjsip.Cti.Sip;
using SipImpWindows = Velrovo.UniConnect.Pjsip.Windows.Sip;

namespace Velrovo.UniConnect.Pjsip
{
    /// <summary>
    /// Records which implementation Create settled on. Unknown means an attempt is in progress,
    /// None means every attempt failed, and Local, Remote and Cti mean the Windows, Citrix and CTI
    /// implementations.
    /// </summary>
    public enum RuntimeMode
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        Remote = 3,
        Cti = 4
    }

    public static class SIP
    {
        #region SIP Implementation initialization
        /// <summary>
        /// The active implementation. It is null until a Try method's CanStart succeeds, and
        /// nothing in this class clears it once Create has succeeded.
        /// </summary>
        private static ISip isip;

        #region method static bool TryCitrix()
        /// <summary>
        /// Keeps the Citrix singleton only if its CanStart returns true. Any exception, including
        /// one from reading Instance, is logged and becomes false with isip reset to null.
        /// </summary>
        private static bool TryCitrix()
        {
            try
            {
                // Unknown marks an attempt in progress and stays set if this attempt fails.
                RuntimeMode = RuntimeMode.Unknown;
                Log.Info("Trying to instantiate citrix library.", null, Tag.UniviewSip0001);
                isip = SipImpCitrix.Instance;
                if (isip.CanStart())
                {
                    RuntimeMode = RuntimeMode.Remote;
                    return true;
                }
                isip = null;
                return false;
            }
            catch (Exception ex)
            {
                Log.Info("Instantiating Citrix implementation failed.", null, Tag.UniviewSip0001, null, ex);
                isip = null;
                return false;
            }
        }
        #endregion

        #region method static bool TryWindows()

        /// <summary>
        /// Preloads a native library on Windows from an x64 or x86 folder beside this assembly,
        /// chosen by process bitness. x64Name covers libraries whose 64-bit file name differs and
        /// defaults to name. Example: LoadPlatformDll("libcrypto-3", "libcrypto-3-x64") loads
        /// x64/libcrypto-3-x64.dll in a 64-bit process and x86/libcrypto-3.dll in a 32-bit one.
        /// </summary>
        private static void LoadPlatformDll(string name, string x64Name = null)
        {
            // An empty name is rejected the same way as null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (string.IsNullOrEmpty(x64Name))
            {
                x64Name = name;
            }

            // Off Windows the stack is the managed replacement of pjsua2; there are no native libraries to load.
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            // Assembly.Location is this assembly's file, so the bitness folders are looked up
            // beside it rather than in the working directory.
            var directory = Path.GetDirectoryName(typeof(SIP).Assembly.Location);

            var dll = Environment.Is64BitProcess ? $"x64/{x64Name}.dll" : $"x86/{name}.dll";
            var ptr = NativeMethods.LoadLibrary(Path.Combine(directory, dll));

            // LoadLibrary returns zero on failure. Throwing here lets TryWindows's catch turn a
            // missing or unloadable file into a false result.
            if (ptr == IntPtr.Zero)
            {
                throw new DllNotFoundException($"Failed to load {dll}");
            }
        }

        /// <summary>
        /// Follows the same pattern as TryCitrix but first preloads the native stack. On Windows, a
        /// failed load throws before the Windows singleton is touched, so Instance is reached only
        /// after all four libraries loaded.
        /// </summary>
        private static bool TryWindows()
        {
            try
            {
                // libcrypto and libssl have separate 64-bit file names, so they pass x64Name; opus
                // and pjsua2 use one name for both bitnesses.
                LoadPlatformDll("libcrypto-3", "libcrypto-3-x64");
                LoadPlatformDll("libssl-3", "libssl-3-x64");
                LoadPlatformDll("opus");
                LoadPlatformDll("pjsua2");

                RuntimeMode = RuntimeMode.Unknown;
                Log.Info("Trying to instanciate windows library.", null, Tag.UniviewSip0001);
                isip = SipImpWindows.Instance;
                if (isip.CanStart())
                {
                    RuntimeMode = RuntimeMode.Local;
                    return true;
                }
                isip = null;
                return false;
            }
            catch (Exception ex)
            {
                Log.Info("Instanciating Windows implementation failed.", null, Tag.UniviewSip0001, null, ex);
                isip = null;
                return false;
            }
        }
        #endregion

        #region method static bool TryCti()
        /// <summary>
        /// Follows the same pattern for the CTI implementation, with success setting
        /// RuntimeMode.Cti.
        /// </summary>
        private static bool TryCti()
        {
            try
            {
                RuntimeMode = RuntimeMode.Unknown;
                Log.Info("Trying to instanciate cti library.", null, Tag.UniviewSip0001);
                isip = SipImpCti.Instance;
                if (isip.CanStart())
                {
                    RuntimeMode = RuntimeMode.Cti;
                    return true;
                }
                isip = null;
                return false;
            }
            catch (Exception ex)
            {
                Log.Info("Instanciating CTI implementation failed.", null, Tag.UniviewSip0001, null, ex);
                isip = null;
                return false;
            }
        }
        #endregion

        #region method static void Create(bool suppressCitrix, bool isCti)
        /// <summary>
        /// Must succeed before the forwarding members are used. A second call after success throws,
        /// because isip is already set.
        /// </summary>
        public static void Create(bool suppressCitrix, bool isCti)
        {
            if (Available)
            {
                throw new InvalidOperationException("There is already a Sip implementation loaded.");
            }

            Log.Info("Auto-detecting available SIP implementations... " + (suppressCitrix ? "(suppressing citrix detection)" : ""), null, Tag.UniviewSip0001);

            // && binds tighter than ||, so this reads (not CTI and Citrix allowed and TryCitrix)
            // or (CTI and TryCti) or (not CTI and TryWindows), with short-circuiting. With isCti
            // false and suppressCitrix false, Citrix is tried and then Windows if it fails. With
            // isCti true, only TryCti runs, and its failure skips Windows.
            if (!isCti && (!suppressCitrix && TryCitrix()) || (isCti && TryCti()) || (!isCti && TryWindows()))
            {
                Log.Info($"ISip initialization completed successfully. App will run in [{RuntimeMode}] mode.", null, Tag.UniviewSip0001);
                // These handlers are subscribed only after success, and because Create cannot
                // succeed twice, each is attached once.
                isip.AudioDevicesChanged += OnAudioDevicesChanged;
                isip.ConnectionStateChanged += Isip_ConnectionStateChanged;
            }
            else
            {
                // None separates a finished, failed detection from Unknown before the exception
                // propagates.
                RuntimeMode = RuntimeMode.None;
                throw new InvalidOperationException("No ISip implementation could be loaded. Sip can not start.");
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Adapts the implementation's SipConnectionStateEventArgs by passing on only IsConnected,
        /// keeping the original sender.
        /// </summary>
        private static void Isip_ConnectionStateChanged(object sender, SipConnectionStateEventArgs e)
        {
            OnSipConnectionStateChanged(sender, e.IsConnected);
        }

        public static bool Available => isip != null;

        public static RuntimeMode RuntimeMode { get; private set; }

        /// <summary>
        /// HasCamera, Platform and IsRunning return false, -1 and false when no implementation is
        /// loaded instead of throwing.
        /// </summary>
        public static bool HasCamera => isip?.HasCamera ?? false;

        public static int Platform => isip?.Platform ?? -1;

        public static event EventHandler AudioDevicesChanged;

        /// <summary>
        /// Re-raises the event with AudioDeviceManager as the sender rather than the
        /// implementation's sender. AudioDeviceManager reads isip, which is always set while this
        /// handler is subscribed.
        /// </summary>
        private static void OnAudioDevicesChanged(object sender, EventArgs e)
        {
            AudioDevicesChanged?.Invoke(AudioDeviceManager, e);
        }

        public static event ItemEventHandler<bool> SipConnectionStateChanged;

        private static void OnSipConnectionStateChanged(object sender, ItemEventArgs<bool> e)
        {
            SipConnectionStateChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// These accessors dereference isip directly and throw NullReferenceException before Create
        /// has succeeded; the same holds for the methods below.
        /// </summary>
        public static bool CodecG729Enabled { get => isip.CodecG729Enabled; set => isip.CodecG729Enabled = value; }

        public static bool SipMessageTraceEnabled { get => isip.SipMessageTraceEnabled; set => isip.SipMessageTraceEnabled = value; }

        public static bool SipLogEnabled { get => isip.SipLogEnabled; set => isip.SipLogEnabled = value; }

        public static ISipAccount CreateAccount(Dictionary<string, object> accountParams, int timeOutMs)
        {
            return isip.CreateAccount(accountParams, timeOutMs);
        }

        public static void DestroyAccount(ISipAccount account)
        {
            isip.DestroyAccount(account);
        }

        public static void DestroyAccount(int accountId)
        {
            isip.DestroyAccount(accountId);
        }

        public static void DestroyAccount(string accountUri)
        {
            isip.DestroyAccount(accountUri);
        }

        public static ISipAccount FindAccount(int accountId)
        {
            return isip.FindAccount(accountId);
        }

        public static ISipAccount FindAccount(string accountUri)
        {
            return isip.FindAccount(accountUri);
        }

        public static bool IsRunning => isip?.IsRunning ?? false;

        public static bool UseNoVad
        { get => isip.UseNoVad; set => isip.UseNoVad = value; }

        /// <summary>
        /// Passes the fixed user agent string, plus 5 when full logging is requested and 4
        /// otherwise.
        /// </summary>
        public static void Start(bool enableFullLog)
        {
            isip.Start(UserAgent.USER_AGENT_STRING, enableFullLog ? 5u : 4u);
        }

        public static void Stop()
        {
            isip.Stop();
        }

        #region void SetCodecPriority(string codecName, int priority)

        /// <summary>
        /// Returns the implementation's result unchanged, with no validation of codecName or
        /// priority here.
        /// </summary>
        public static bool SetCodecPriority(string codecName, int priority)
        {
            return isip.SetCodecPriority(codecName, priority);
        }
        #endregion


        #region method bool IsConferenceActive()

        /// <summary>
        /// Conference state lives in the implementation; these members only forward to it.
        /// </summary>
        public static bool IsConferenceActive => isip.IsConferenceActive;

        #endregion

        #region method bool StartConference(ISipAccount confAccounts)

        public static bool StartConference(ISipAccount confAccounts)
        {
            return isip.StartConference(confAccounts);
        }

        #endregion

        #region method bool StopConference()

        public static bool StopConference()
        {
            return isip.StopConference();
        }
        #endregion

        #region method void JoinConference(ISipCall call)

        public static void JoinConference(ISipCall call)
        {
            isip.JoinConference(call);
        }

        #endregion

        #region method void LeaveConference(ISipCall call)

        public static void LeaveConference(ISipCall call)
        {
            isip.LeaveConference(call);
        }

        #endregion

        #region property ISipAudioDeviceManager AudioDeviceManager

        public static ISipAudioDeviceManager AudioDeviceManager => isip.AudioDeviceManager;

        #endregion

        #region UI Controls

        /// <summary>
        /// Level values are passed through without range checks.
        /// </summary>
        public static void SetPlaybackAudioLevel(float level)
        {
            isip.SetPlaybackAudioLevel(level);
        }

        public static void SetCaptureAudioLevel(float level)
        {
            isip.SetCaptureAudioLevel(level);
        }

        public static void SetMicrophoneMuted(bool mute)
        {
            isip.SetMicrophoneMuted(mute);
        }

        #endregion

        #region Client Log
        /// <summary>
        /// The client-log methods forward to isip with no checks of their own on part numbers or
        /// call order.
        /// </summary>
        public static int InitiateGetClientLog()
        {
            return isip.InitiateGetClientLog();
        }

        public static byte[] GetClientLogPart(int part)
        {
            return isip.GetClientLogPart(part);
        }

        public static void EndGetClientLog()
        {
            isip.EndGetClientLog();
        }

        /// <summary>
        /// Delegates to the implementation; nothing here decides which thread is acceptable.
        /// </summary>
        public static void CheckThread() 
        {
            isip.CheckThread();
        }
        #endregion

        /// <summary>
        /// Creation helpers nested in SIP, so they share the same isip and the same requirement
        /// that Create succeeded first.
        /// </summary>
        public static class Factory
        {
            public static ISipAudioPlayer CreatePlayer(string audioFile, ISipCall call = null, bool loop = false, bool extraAudioDevice = false)
            {
                return isip.CreatePlayer(audioFile, call, loop, extraAudioDevice);
            }

            public static ISipAudioRecorder CreateRecorder(string fileName)
            {
                return isip.CreateRecorder(fileName);
            }

            public static ISipVideoPreview CreateVideoPreview(int deviceId)
            {
                return isip.CreateVideoPreview(deviceId);
            }
        }
    }
}
