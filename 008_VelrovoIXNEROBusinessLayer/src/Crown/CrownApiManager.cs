using System;
using System.Threading;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Crown;
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.Channels;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;
using CoreImpl = Velrovo.UniConnect.Crown.ApiCore;

namespace Velrovo.IXNERO.BusinessLayer.Crown
{
    /// <summary>
    /// The identity's connection to the phone-system server: one core, signed up once and logged in
    /// with the stored configuration afterwards. Destroying the core disposes the manager, so each
    /// start of the connection uses a new manager.
    /// </summary>
    public class CrownApiManager : ApiManager, ICrownAPIManager
    {
        /// <summary>
        /// The device description the server shows for this client.
        /// </summary>
        private const string PLATFORM = "Win";

        public bool IsAPIUpAndRunning => ApiCore != null && ApiCore.State == CoreState.OK;
        public string TempPassword { get; set; }
        public string TempUserName { get; set; }

        public event EventHandler ApiChannelStateChanged;
        public event EventHandler EmergencyShutdown;
        /// <summary>
        /// Raised when a start or reconnect has finished; IsAPIUpAndRunning tells how it went.
        /// </summary>
        public event EventHandler LoginFinished;

        /// <summary>
        /// Keeps the configuration the core reports (after a sign-up) so that a later start builds
        /// the core from it without the password.
        /// </summary>
        public override void ConfigurationChanged(string apiConfiguration)
        {
            Log.Info("Storing changed API configuration.", tag: Tag.Crown);
            Settings.Instance.SaveProtectedSettingSlim(SettingNames.CrownAPI.CROWNAPI_CONFIG64, apiConfiguration);
        }

        /// <summary>
        /// With a user name the client signs up anew; without one it logs in with the stored
        /// configuration.
        /// </summary>
        public void StartCrownAPI(string server, string userName = "", string passWord = "", string hotDeskingId = "", bool enableLogging = false)
        {
            TempUserName = userName;
            TempPassword = passWord;
            string stored = Settings.Instance.GetProtectedSettingSlim(SettingNames.CrownAPI.CROWNAPI_CONFIG64, "");
            if (string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(stored))
            {
                Log.Info("Starting API from the stored configuration.", tag: Tag.Crown);
                CoreImpl.CreateFromConfiguration(this, stored);
                SetApiLogging(enableLogging);
                Login();
            }
            else
            {
                Log.Info($"Starting API with sign-up: server=\"{server}\"; user=\"{userName}\";", tag: Tag.Crown);
                var core = CoreImpl.CreateNew(this, server);
                SetApiLogging(enableLogging);
                core.SignUp(userName, passWord, hotDeskingId ?? "", PLATFORM, (request, result) =>
                {
                    if (result.Success)
                    {
                        Login();
                    }
                    else
                    {
                        OnLoginFinished();
                    }
                });
            }
        }

        /// <summary>
        /// With API logging on, the channels log every request and its data.
        /// </summary>
        private void SetApiLogging(bool enabled)
        {
            ApiCore.ImmediateChannel.DebugMode = ApiCore.CommandChannel.DebugMode = ApiCore.LongPollingChannel.DebugMode = enabled;
        }

        private void Login()
        {
            ApiCore.Login((request, result) =>
            {
                if (!result.Success)
                {
                    OnLoginFinished();
                }
                // On success the core reports OK through ApiStateChanged, after it has stored the
                // token and started its channels.
            });
        }

        private void OnLoginFinished()
        {
            LoginFinished?.Invoke(this, EventArgs.Empty);
        }

        protected override void ApiStateChanged(CoreState newState)
        {
            Log.Info($"API state changed: {newState};", tag: Tag.Crown);
            if (newState == CoreState.OK)
            {
                OnLoginFinished();
            }
            if (newState == CoreState.FailedPerm)
            {
                EmergencyShutdown?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void ChannelStateChanged(IApiChannel channel, ChannelState newState)
        {
            ApiChannelStateChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void SpamFrequencyWarning(MonitorEventType eventType, int eventsLastMinute, int eventsLastSecond, ChannelSnapshot snapshot)
        {
            Log.Warn($"API request frequency warning: type={eventType}; lastMinute={eventsLastMinute}; lastSecond={eventsLastSecond};", tag: Tag.Crown);
        }

        public void Reconnect()
        {
            Log.Info("Reconnecting API.", tag: Tag.Crown);
            StopAllChannels();
            Login();
        }

        public void SendProblemReport(string callId, string comment)
        {
            ApiCore?.CommandChannel.Enqueue(new SendProblemReportRequest(new ProblemReportParam { CallId = callId, Comment = comment }));
        }

        /// <summary>
        /// Sends the given number of list requests at once, so the monitor's frequency warning can
        /// be seen.
        /// </summary>
        public void SimulateSpam(int repetitions)
        {
            for (int i = 0; i < repetitions; i++)
            {
                ApiCore?.ImmediateChannel.Enqueue(new ObjectListRequest().AddParam(new PersonParam { PageSize = 1 }));
            }
        }

        public void StopAllChannels()
        {
            ApiCore?.StopAllChannels(StateChangeStrategy.AbortAllRunningRequestsImmediately);
        }

        /// <summary>
        /// Destroys the core; the core disposes this manager with it.
        /// </summary>
        public void StopCrownAPI()
        {
            Log.Info("Stopping API.", tag: Tag.Crown);
            ApiCore?.Destroy();
        }
    }
}
