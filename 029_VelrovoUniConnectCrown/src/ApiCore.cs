using System;
using System.Threading;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.Channels;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Crown
{
    /// <summary>
    /// Represents instance of Api client within this library. It is recommended to create this object through <see cref="ApiManager"/>.
    /// </summary>
    public class ApiCore : ApiDisposable, IApiCore
    {

        #region API_BASE_URLS

        /// <summary>
        /// Mask for constructing API base URI for XML communication. Contains {server};
        /// </summary>
        private const string API_BASE_URL_MASK_XML = "https://{0}/ajax/api/post.xml";
        /// <summary>
        /// Mask for constructing API base URI for JSON communication. Contains {server};
        /// </summary>
        private const string API_BASE_URL_MASK_JSON = "https://{0}/ajax/api/post.json";

        #endregion

        #region API_CONFIGURATION

        /// <summary>
        /// Gets reference to configuration of this instance.
        /// </summary>
        internal ApiConfiguration Configuration { get; private set; }

        /// <summary>
        /// Gets <see cref="ParsingMode"/> of this instance.
        /// </summary>
        public ParsingMode ParsingMode
        {
            get { return Configuration?.ParsingMode ?? ParsingMode.Xml; }
        }

        /// <summary>
        /// Gets Api base URL of this instance.
        /// </summary>
        public string ApiBaseUrl
        {
            get { return Configuration?.ApiBaseUrl ?? ""; }
        }

        /// <summary>
        /// Gets login name of this Api instance after login.
        /// </summary>
        public string LoginName
        {
            get { return Configuration?.ApiLoginname?.Loginname ?? ""; }
        }

        /// <summary>
        /// Gets reference to <see cref="TypeExtender"/> - an object used to register and map
        /// exception class with error codes defined by service at server.
        /// It is used internaly by library to construct exception objects from error returned by server.
        /// You can use the same object to register your own type to be used as exception.
        /// </summary>
        public TypeExtender TypeExtender { get; } = new TypeExtender();

        #endregion

        #region AUTHENTICATION TOKEN

        /// <summary>
        /// Gets current authentication token for this Api instance after login.
        /// </summary>
        internal Velrovo.UniConnect.Crown.ApiObjects.AuthenticationToken AuthenticationToken { get; private set; }

        /// <summary>
        /// Gets current authentication token string.
        /// </summary>
        public string AuthToken
        {
            get
            {
                return AuthenticationToken?.Token ?? "";
            }
        }

        #endregion

        #region MANAGEMENT + STATE

        /// <summary>
        /// Reference to managing ApiManager object of this instance.
        /// </summary>
        public ApiManager Manager { get; private set; }

        /// <summary>
        /// Reference to monitor of this instance.
        /// </summary>
        public ApiMonitor Monitor { get; private set; }

        /// <summary>
        /// Gets current state of this instance.
        /// </summary>
        public CoreState State { get; private set; }

        /// <summary>
        /// Creates new ApiCore object with configuration provided as arguemnt.
        /// </summary>
        /// <param name="manager">Owner of object to be created.</param>
        /// <param name="apiConfiguration">Api configuration of object to be created MANDATORY.</param>
        /// <returns>New object of ApiCore.</returns>
        public static ApiCore CreateFromConfiguration(ApiManager manager, string apiConfiguration, IChannelFactory factory = null)
        {
            Validate.IsNotNull(nameof(manager), manager, nameof(CreateFromConfiguration));
            Validate.IsNotNullOrEmpty(nameof(apiConfiguration), apiConfiguration, nameof(CreateFromConfiguration));

            // The public factory never passes a null factory on, so constructed cores always have
            // a channel factory.
            var core = new ApiCore(manager, apiConfiguration == "" ? null : ApiConfiguration.CreateFromXml(apiConfiguration), factory ?? new ChannelFactory());
            
            // we start core with paused channels
            core.PauseAllChannels(StateChangeStrategy.AbortAllRunningRequestsImmediately);

            return core;
        }

        /// <summary>
        /// Create new ApiCore object with given parameters. 
        /// </summary>
        /// <param name="manager">Owner of object to be created.</param>
        /// <param name="server">Server of object to be created MANDATORY.</param>
        /// <param name="parsingMode">Parsing mode of object to be created. Default is XML.</param>
        /// <returns>New object of ApiCore.</returns>
        public static ApiCore CreateNew(ApiManager manager, string server, ParsingMode parsingMode = ParsingMode.Xml, IChannelFactory factory = null)
        {
            Validate.IsNotNull(nameof(manager), manager, nameof(CreateNew));
            Validate.IsNotNullOrEmpty(nameof(server), server, nameof(CreateNew));

            var cfg = new ApiConfiguration();
            cfg.Server = server;
            // The URL is built only after Server is set, because the mask needs the server name in
            // place of {0}.
            ChangeParsingMode(parsingMode, cfg);

            var core = new ApiCore(manager, cfg, factory ?? new ChannelFactory());

            // we start core with paused channels
            core.PauseAllChannels(StateChangeStrategy.AbortAllRunningRequestsImmediately);

            return core;
        }

        /// <summary>
        /// Destroys api core immediatelly. All running requests are aborted.
        /// </summary>
        public void Destroy()
        {
            lock (locker)
            {
                // Channels are stopped with immediate abort before Dispose. This keeps running
                // requests from reporting results into a core whose channels are being released.
                StopAllChannels(StateChangeStrategy.AbortAllRunningRequestsImmediately);
                Dispose();
            }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        private ApiCore(
            ApiManager manager, ApiConfiguration config, IChannelFactory factory)
        {
            Manager = manager;
            Configuration = config;
            channelFactory = factory;

            // Each channel is created once per core and lives until dispose. The names are used in
            // log lines.
            LongPollingChannel = factory.CreateLongPollingChannel(this, "Longpolling");
            ImmediateChannel = factory.CreateImmediateChannel(this, "Immediate");
            // The command channel is built by the immediate-channel factory method. It behaves
            // like the immediate channel and is only a separate queue.
            CommandChannel = factory.CreateImmediateChannel(this, "Command");

            // subscribe on start
            LongPollingChannel.RequestFinished += (se, ev) => this.OnRequestFinished(ev);
            ImmediateChannel.RequestFinished += (se, ev) => this.OnRequestFinished(ev);
            CommandChannel.RequestFinished += (se, ev) => this.OnRequestFinished(ev);

            // The sender is cast back to the channel so the raised event carries the channel's own
            // current state.
            LongPollingChannel.StateChanged += (se, ev) => this.AfterChannelStateChanged((IApiChannel)se);
            ImmediateChannel.StateChanged += (se, ev) => this.AfterChannelStateChanged((IApiChannel)se);
            CommandChannel.StateChanged += (se, ev) => this.AfterChannelStateChanged((IApiChannel)se);

            // The monitor and the registrations below receive a fully built core, with all three
            // channels already present.
            Monitor = new ApiMonitor(this);

            manager.ConnectToCore(this);
            
            ApiErrorReporter.Instance.RegisterApiCore(this);
        }

        /// <summary>
        /// Sets parsing mode (XML/JSON) and the matching Api base URL in given configuration.
        /// </summary>
        /// <param name="parsingMode"></param>
        /// <param name="cfg"></param>
        private static void ChangeParsingMode(ParsingMode parsingMode, ApiConfiguration cfg)
        {
            cfg.ParsingMode = parsingMode;
            // Parsing modes other than Xml and Json only change ParsingMode and leave ApiBaseUrl
            // as it was. For example, Json with server host1 gives the JSON mask with host1 in
            // place of {0}.
            switch (parsingMode)
            {
                case ParsingMode.Xml:
                    cfg.ApiBaseUrl = string.Format(API_BASE_URL_MASK_XML, cfg.Server);
                    break;
                case ParsingMode.Json:
                    cfg.ApiBaseUrl = string.Format(API_BASE_URL_MASK_JSON, cfg.Server);
                    break;
            }
        }

        public void ChangeParsingMode(ParsingMode newParsingMode)
        {
            ChangeParsingMode(newParsingMode, this.Configuration);
            // The manager is notified so that the changed mode and base URL can be stored with the
            // rest of the configuration.
            Configuration.NotifyChanged(Manager);
        }

        public bool ChannelsCanStart
        {
            // After FailedPerm or NotLoggedIn, channels cannot start until a login succeeds and
            // sets the state back to OK.
            get { return State == CoreState.OK || State == CoreState.FailedTemp; }
        }

        /// <summary>
        /// Checks what needs to be prepared before ApiCore can operate.
        /// This method is called by start methods.
        /// </summary>
        /// <param name="includeChannelsCanStart"></param>
        
        private void CheckApiSetup(bool includeChannelsCanStart = true)
        {
            CheckDisposed();
            // Login passes false so it can run from NotLoggedIn or FailedPerm, where channels
            // themselves are not allowed to start.
            if (includeChannelsCanStart && !ChannelsCanStart)
            {
                throw new InvalidOperationException($"ApiCore is in state {State}. Channels can not start.");
            }
            if (Configuration.ServerPublicKey == null)
            {
                throw new InvalidOperationException($"Public key from server not yet received. Use SignUp method first.");
            }
            if (Configuration.ApiLoginname == null)
            {
                throw new InvalidOperationException($"No ApiLoginname in configuration. Use SignUp method first.");
            }
        }
        
        private void LogChannelStateChange(ChannelState to)
        {
            Log.Info($"{nameof(ApiCore)} state change requested: to=\"{to}\";", tag: Tag.Crown);
        }

        private void LogNewChannelState(ChannelState newstate)
        {
            Log.Info($"{nameof(ApiCore)} state change completed: state=\"{newstate}\";", tag: Tag.Crown);
        }

        public bool AreAllChannelsInState(ChannelState state)
        {
            // A channel that is null after dispose never matches, so this returns false on a
            // disposed core.
            if (LongPollingChannel?.State == state)
            {
                if (ImmediateChannel?.State == state)
                {
                    if (CommandChannel?.State == state)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Waits until all channels reach required state. Use this only in tests, not in run code.
        /// </summary>
        /// <param name="state"></param>
        public void WaitForChannelState(ChannelState state)
        {
            Log.Info($"Waiting for all channels to reach state \"{state}\".", tag: Tag.Crown);
            try
            {
                // The event is reset first so that a signal from an earlier change cannot end the
                // first wait early. Each channel state change sets it once, and the loop then
                // checks all channels again.
                channelStateWaiter?.Reset();
                while (!IsDisposed && !AreAllChannelsInState(state))
                {
                    // After dispose the waiter can be disposed or null. The empty catch turns that
                    // into leaving the loop, and the warning below is logged.
                    channelStateWaiter?.WaitOne();
                }
            }
            catch
            {
                // ignore
            }

            if (AreAllChannelsInState(state))
            {
                Log.Info($"All channels reached state \"{state}\".", tag: Tag.Crown);
            }
            else
            {
                Log.Warn($"Wait method aborted due to dispose. Not all channels reached state \"{state}\".", tag: Tag.Crown);
            }
        }

        /// <summary>
        /// Handler for after changing states of invidual channel of this core.
        /// </summary>
        /// <param name="channel"></param>
        
        private void AfterChannelStateChanged(IApiChannel channel)
        {
            Log.Info($"Channel state changed: channel=\"{channel.Name}\"; state=\"{State}\";", tag: Tag.Crown);
            try
            {
                // The auto-reset event releases at most one waiter per change. The loop in
                // WaitForChannelState checks all channels again each time it wakes.
                channelStateWaiter?.Set();
            }
            catch
            {
                // we do not want this to fail on any reason (for example disposed object etc.)
            }

            OnChannelStateChanged(new ChannelStateChangedEventArgs(channel, channel.State));
        }

        /// <summary>
        /// Starts all channels of this instance.
        /// </summary>
        public virtual void StartAllChannels()
        {
            LogChannelStateChange(ChannelState.Running);

            lock (locker)
            {
                // order is important

                CheckApiSetup(true);
                // Channels already running are skipped, so calling this twice does not restart
                // them.
                if (LongPollingChannel.State != ChannelState.Running)
                {
                    LongPollingChannel.Start();
                }
                if (CommandChannel.State != ChannelState.Running)
                {
                    CommandChannel.Start();
                }
                if (ImmediateChannel.State != ChannelState.Running)
                {
                    ImmediateChannel.Start();
                }
                
                LogNewChannelState(ChannelState.Running);
            }
        }

        /// <summary>
        /// Pauses all channels of this instance.
        /// </summary>
        /// <param name="strategy">Strategy on handling running challanges.</param>
        public virtual void PauseAllChannels(StateChangeStrategy strategy)
        {
            LogChannelStateChange(ChannelState.Paused);
            lock (locker)
            {
                // order is important

                this.CheckDisposed();
                // Pause is applied only to channels not already paused, which keeps repeated calls
                // free of side effects.
                if (LongPollingChannel.State != ChannelState.Paused)
                {
                    LongPollingChannel.Pause(strategy);
                }
                if (CommandChannel.State != ChannelState.Paused)
                {
                    CommandChannel.Pause(strategy);
                }
                if (ImmediateChannel.State != ChannelState.Paused)
                {
                    ImmediateChannel.Pause(strategy);
                }

                LogNewChannelState(ChannelState.Paused);
            }
        }

        /// <summary>
        /// Stops all channels of this instance.
        /// </summary>
        /// <param name="strategy">Strategy on handling running challanges.</param>
        public virtual void StopAllChannels(StateChangeStrategy strategy)
        {
            LogChannelStateChange(ChannelState.Stopped);
            lock (locker)
            {
                // order is important
                this.CheckDisposed();
                // The same skip rule applies here, so Destroy after a 401-triggered stop does not
                // stop channels twice.
                if (LongPollingChannel.State != ChannelState.Stopped)
                {
                    LongPollingChannel.Stop(strategy);
                }
                if (CommandChannel.State != ChannelState.Stopped)
                {
                    CommandChannel.Stop(strategy);
                }
                if (ImmediateChannel.State != ChannelState.Stopped)
                {
                    ImmediateChannel.Stop(strategy);
                }
                
                LogNewChannelState(ChannelState.Stopped);
            }
        }

        /// <summary>
        /// Gets reference to LongPolling channel of this instance.
        /// </summary>
        public ILongPollingChannel LongPollingChannel { get; private set; }

        /// <summary>
        /// Gets reference to Immediate channel of this instance.
        /// </summary>
        public ISynchronousChannel ImmediateChannel { get; private set; }

        /// <summary>
        /// Gets reference to Command channel of this instance.
        /// </summary>
        public ISynchronousChannel CommandChannel { get; private set; }

        /// <summary>
        /// Fires when state of any Api Core channel is changed.
        /// </summary>
        public event ChannelStateChangedEventHandler ChannelStateChanged;
        /// <summary>
        /// Raises channel state changed event.
        /// </summary>
        
        protected virtual void OnChannelStateChanged(ChannelStateChangedEventArgs e)
        {
            ChannelStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when state of any Api Core is changed.
        /// </summary>
        public event EventHandler StateChanged;
        /// <summary>
        /// Raises state changed event.
        /// </summary>
        
        protected virtual void OnStateChanged(EventArgs e)
        {
            var level = Level.Info;
            // FailedTemp logs as a warning and FailedPerm as an error. Every other state logs as
            // info.
            switch (State)
            {
                case CoreState.FailedTemp:
                    level = Level.Warn;
                    break;
                case CoreState.FailedPerm:
                    level = Level.Error;
                    break;
            }
            Log.Instance.Log(level, $"{nameof(ApiCore)} state changed: newState=\"{State}\";", tag: Tag.Crown);
            StateChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Performs actions after core state is changed. 
        /// </summary>
        /// <param name="newState"></param>
        
        private void PerformStateChange(CoreState newState)
        {
            // The event fires only on a real change. Without this check, each successful request
            // in OK would raise StateChanged again.
            if (newState != State)
            {
                this.State = newState;
                OnStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Event fires when request processing is over.
        /// </summary>
        public event RequestFinishedEventHandler RequestFinished;
        /// <summary>
        /// Raises Request finished event.
        /// </summary>
        
        protected virtual void OnRequestFinished(RequestFinishedEventArgs e)
        {
            // Successful requests are not logged, to keep the log from filling with routine
            // long-polling traffic.
            if (e.Result.State != RequestState.Success)
            {
                Log.Info($"{e.Request.GetType().Name} finished: result=\"{e.Result.State}\";", tag: Tag.Crown);
            }

            switch (e.Result.State)
            {
                case RequestState.Failed:
                case RequestState.Timeout:
                    // FactoryDefaults and FailedPerm are kept when requests fail or time out. Only
                    // the other states fall back to FailedTemp, from which channels may still run.
                    if (State != CoreState.FactoryDefaults && State != CoreState.FailedPerm)
                    {
                        Log.Error($"Request failed. Core state changing to \"{CoreState.FailedTemp}\".", tag: Tag.Crown);
                        PerformStateChange(CoreState.FailedTemp);
                    }
                    break;
                case RequestState.FailedHttp:
                    if (State != CoreState.FactoryDefaults && State != CoreState.FailedPerm)
                    {
                        // HTTP 401 is treated as lost authorization: the core goes to FailedPerm
                        // and every channel stops. Channels can be started again only after a
                        // later Login sets the state back to OK.
                        if (e.Result.HttpResponseCode == 401)
                        {
                            Log.Error($"Request failed with http 401. Core state changing to \"{CoreState.FailedPerm}\". All channels will be stopped now.", tag: Tag.Crown);
                            // The state is set before stopping, so handlers of StateChanged
                            // already see FailedPerm while the channels are shutting down.
                            PerformStateChange(CoreState.FailedPerm);
                            StopAllChannels(StateChangeStrategy.AbortAllRunningRequestsImmediately);
                        }
                        else
                        {
                            Log.Error($"Request failed with http {e.Result.HttpResponseCode}. Core state changing to \"{CoreState.FailedTemp}\".", tag: Tag.Crown);
                            PerformStateChange(CoreState.FailedTemp);
                        }
                    }
                    break;
                case RequestState.Success:
                    // Any successful request brings FailedTemp, FailedPerm or NotLoggedIn back to
                    // OK. FactoryDefaults is never left through this path.
                    if (State != CoreState.OK && State != CoreState.FactoryDefaults)
                    {
                        Log.Info($"Request succeeded. Core state going back to normal operation.", tag: Tag.Crown);
                        PerformStateChange(CoreState.OK);
                    }
                    break;
            }

            // Subscribers are told only after the core state has been updated, so inside their
            // handlers State already reflects this result.
            RequestFinished?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when an error occurs in API Core.
        /// </summary>
        public event ApiErrorEventHandler ApiError;
        /// <summary>
        /// Raises API Error event.
        /// </summary>
        
        protected virtual void OnApiError(ApiErrorEventArgs e)
        {
            Log.Error($"ApiCore error \"{e.ErrorMessage}\": source=\"{e.ErrorSource.Name}\"; causedBy=\"{e.ErrorCausedBy}\";", tag: Tag.Crown, exception: e.Exception);
            ApiError?.Invoke(this, e);
            
        }

        /// <summary>
        /// causedBy is filled by the compiler with the calling member's name, so callers normally
        /// leave it out.
        /// </summary>
        internal void RaiseError(Type source, string message, Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string causedBy = "")
        {
            OnApiError(new ApiErrorEventArgs(source, causedBy, message, exception));
        }

        /// <summary>
        /// Raises API Error and changes core state to new value.
        /// </summary>
        
        internal void RaiseError(Type source, string message, Exception exception, CoreState newCoreState, [System.Runtime.CompilerServices.CallerMemberName] string causedBy = "")
        {
            OnApiError(new ApiErrorEventArgs(source, causedBy, message, exception));
            // The error event is raised before the state changes, so error handlers still see the
            // state in which the error occurred.
            PerformStateChange(newCoreState);
        }

        #endregion

        #region AUTHENTICATION METHODS

        private readonly IChannelFactory channelFactory;
        private bool signUpRunning;
        private bool loginRunning;
        private bool coreDisposeRunning;
        /// <summary>
        /// Sets running state of sign up. This uses core locker mechanism.
        /// </summary>
        /// <param name="running">New state of SignUp running.</param>
        

        private void SetSignUpRunning(bool running)
        {
            lock (locker)
            {
                // Clearing the flag is always allowed. Setting it while it is already set throws,
                // so only one sign-up runs per core at a time.
                if (running && signUpRunning)
                {
                    throw new InvalidOperationException("There is already another SignUpRequest running.");
                }

                signUpRunning = running;
            }
        }

        /// <summary>
        /// Sets running state of login. This uses core locker mechanism.
        /// </summary>
        /// <param name="running">New state of Login running.</param>
        

        private void SetLoginRunning(bool running)
        {
            lock (locker)
            {
                // The lock makes the check and the set one step. Login checks the flag first and
                // returns quietly, so this throw is only reached by a second caller from another
                // path.
                if (running && loginRunning)
                {
                    throw new InvalidOperationException("There is already another LoginRequest running.");
                }

                loginRunning = running;
            }
        }

        /// <summary>
        /// Signs up the client software to service provider.
        /// This method initially request for public key from server.
        /// </summary>
        /// <param name="hotdeskingid">Should contain device identification.</param>
        /// <param name="platform">Should contain human readable device identification. Values like: Android, iOS, Win, Linux</param>
        /// <param name="finishedCallback">Sign up finished callback.</param>
        public void SignUp(string username, string password, string hotdeskingid, string platform, RequestFinishedCallback finishedCallback, string principalName = "")
        {
            Log.Info($"{nameof(SignUp)} request starting: user=\"{username}\";", tag: Tag.Crown);
            
            Validate.IsNotNullOrEmpty(nameof(username), username, nameof(SignUp));
            Validate.IsNotNullOrEmpty(nameof(password), password, nameof(SignUp));
            Validate.IsNotNullOrEmpty(nameof(platform), platform, nameof(SignUp));
            
            Validate.IsNotNull(nameof(finishedCallback), finishedCallback, nameof(SignUp));
            CheckDisposed();

            // The flag is set only after validation, so bad arguments throw without blocking later
            // sign-ups. Every path that finishes clears it again before invoking the callback.
            SetSignUpRunning(true);

            // Sign-up uses its own authentication channel, separate from the three core channels,
            // so it can run while those are paused. The request callbacks dispose it.
            var channel = this.channelFactory.CreateAuthenticationChannel(this);
            channel.RequestFinished += (se, ev) => this.OnRequestFinished(ev);
            channel.Start();

            // The server public key is fetched only once. A later SignUp reuses the stored key and
            // goes straight to the sign-up request.
            if (Configuration.ServerPublicKey == null)
            {
                channel.Enqueue(new PublicKeyRequest("PEM",
                    (req, result) =>
                    {
                        if (result.Success)
                        {
                            Log.Info($"{nameof(SignUp)} received server public key.", tag: Tag.Crown);
                            // The key is stored before PerformSignUp because SignUpRequest
                            // receives the configuration, which now holds the key.
                            this.Configuration.ServerPublicKey = result.Response;
                            PerformSignUp(channel, username, password, hotdeskingid, platform, principalName, finishedCallback);
                        }
                        else
                        {
                            Log.Error($"{nameof(SignUp)} failed to receive server public key: result=\"{result.State}\";", tag: Tag.Crown, exception: result.Exception);
                            SetSignUpRunning(false);
                            finishedCallback.Invoke(req, result);
                            channel.Dispose();
                        }
                    }));
            }
            else
            {
                PerformSignUp(channel, username, password, hotdeskingid, platform, principalName, finishedCallback);
            }
        }

        private void PerformSignUp(IAuthenticationChannel channel, string username, string password, string hotdeskingid, string platform, string principalName, RequestFinishedCallback finishedCallback)
        {
            channel.Enqueue(new SignUpRequest(username, password, this.Configuration, hotdeskingid, platform, principalName,
                (req, result) =>
                {                    
                    if (result.Success)
                    {
                        Log.Info($"{nameof(SignUp)} succeeded. Notifying Manager of new configuration.", tag: Tag.Crown);
                        // The returned login name is what CheckApiSetup requires before Login. The
                        // manager is notified so that it can keep the updated configuration.
                        this.Configuration.ApiLoginname = result.Response;
                        this.Configuration.NotifyChanged(this.Manager);
                    }
                    else
                    {
                        Log.Error($"{nameof(SignUp)} failed: result=\"{result.State}\";", tag: Tag.Crown, exception: result.Exception);
                    }
                    // The flag is cleared before the callback, so the callback may start another
                    // SignUp or a Login right away.
                    SetSignUpRunning(false);
                    finishedCallback.Invoke(req, result);                    
                    channel.Dispose();
                }));
        }

        /// <summary>
        /// Perform Login request. This method initially request authentication challenge (nonce)
        /// from server. Then it decrypt this nonce. Then it encrypts decrypted nonce by public key of server and
        /// sends it as authentication request. Authentication result contains authentication token, that can
        /// be used in communication until expired. 
        /// </summary>
        /// <param name="finishedCallback">Login finished callback.</param>
        public void Login(RequestFinishedCallback finishedCallback)
        {
            Log.Info($"{nameof(Login)} request starting.", tag: Tag.Crown);            
            Validate.IsNotNull(nameof(finishedCallback), finishedCallback, nameof(Login));

            ISynchronousChannel channel;

            lock (locker)
            {
                CheckApiSetup(false);

                // A second Login while one is running returns without invoking its callback. Only
                // the first caller is told the result.
                if (loginRunning)
                {
                    Log.Debug($"{nameof(Login)} already running. Returning.", tag: Tag.Crown);
                    return;
                }
                SetLoginRunning(true);

                channel = this.channelFactory.CreateAuthenticationChannel(this);
                channel.RequestFinished += (se, ev) => this.OnRequestFinished(ev);
            }

            // The channel is started outside the lock because its callbacks take the same lock
            // through SetLoginRunning.
            channel.Start();
            channel.Enqueue(new AuthenticationChallengeRequest(
                (req, result) =>
                {
                    if (result.Success)
                    {
                        // This catch only covers failures in PerformLogin before its request is
                        // queued, such as bad Base64 or an RSA decrypt or encrypt failure. The
                        // token is cleared and the core goes to NotLoggedIn.
                        try
                        {
                            PerformLogin(channel, result.Response, finishedCallback);
                        }
                        catch (Exception ex)
                        {
                            Monitor?.RegisterEvent(MonitorLevel.Critical, ex);
                            Log.Error("AuthenticationChallenge decrypt/encrypt error occurred.", tag: Tag.Crown, exception: ex);

                            AuthenticationToken = null;
                            PerformStateChange(CoreState.NotLoggedIn);

                            SetLoginRunning(false);
                            channel.DumpTrafficLog();
                            channel.Dispose();
                            // The result is marked Failed with the exception before the callback,
                            // so the caller sees a failure even though the challenge request
                            // itself succeeded.
                            result.SetException(ex, RequestState.Failed);
                            finishedCallback.Invoke(req, result);
                        }
                    }
                    else
                    {
                        Log.Error($"{nameof(Login)} failed to receive server authentication challenge: result=\"{result.State}\";", tag: Tag.Crown, exception: result.Exception);
                        SetLoginRunning(false);
                        finishedCallback.Invoke(req, result);
                        channel.Dispose();
                    }                    
                }));
        }

        private void PerformLogin(ISynchronousChannel channel, Velrovo.UniConnect.Crown.ApiObjects.AuthenticationNonce nonce, RequestFinishedCallback finishedCallback)
        {
            Log.Info("Answering authentication nonce.", tag: Tag.Crown);
            // The challenge arrives as Base64 text. It is decrypted with the client's private key
            // and then encrypted with the server's public key, which proves possession of the
            // client key pair.
            var nonceBytes = Convert.FromBase64String(nonce.Nonce);

            var clientDecrypt = Configuration.ClientKeyPair.ClientRSA.Decrypt(nonceBytes, false);

            var serverencrypt = Convert.ToBase64String(Configuration.ServerPublicKey.ServerRSA.Encrypt(clientDecrypt, false));

            channel.Enqueue(new AuthenticationTokenRequest(serverencrypt,
                (req, result) =>
                {                    
                    try
                    {
                        if (result.Success)
                        {
                            Log.Info($"{nameof(AuthenticationTokenRequest)} completed successfully.", tag: Tag.Crown);

                            // The token is stored before StartAllChannels because channel requests
                            // need it once they run.
                            this.AuthenticationToken = result.Response;                            
                            
                            // OK must be set before StartAllChannels, since ChannelsCanStart
                            // rejects NotLoggedIn and FailedPerm.
                            PerformStateChange(CoreState.OK);
                            StartAllChannels();                            
                        }
                        else
                        {
                            Log.Error($"{nameof(AuthenticationTokenRequest)} failed: result=\"{result.State}\";", tag: Tag.Crown, exception: result.Exception);
                            AuthenticationToken = null;
                            PerformStateChange(CoreState.NotLoggedIn);
                        }                        
                    }
                    catch (Exception ex)
                    {
                        Monitor?.RegisterEvent(MonitorLevel.Critical, ex);
                        Log.Error("AuthenticationToken processing error occurred.", tag: Tag.Crown, exception: ex);

                        AuthenticationToken = null;
                        // we Dump traffic log to save logs, because logging in is critical and all traffic must be logged
                        channel.DumpTrafficLog();
                        PerformStateChange(CoreState.NotLoggedIn);
                        result.SetException(ex, RequestState.Failed);
                    }
                    // The flag is cleared and the channel disposed on every path before the caller
                    // is told, so the callback can call Login again.
                    SetLoginRunning(false);
                    channel.Dispose();
                    finishedCallback.Invoke(req, result);
                }));
        }

        #endregion

        private System.Threading.AutoResetEvent channelStateWaiter = new System.Threading.AutoResetEvent(false);

        #region DISPOSE REGION

        protected override void DoDispose()
        {
            Log.Debug("Disposing Apicore.", tag: Tag.DisposableCore);
            // This guard keeps the method to a single run, even if it is reached again while the
            // owned objects below are being disposed.
            if (coreDisposeRunning)
            {
                return;
            }

            coreDisposeRunning = true;

            if (Manager != null)
            {
                // The core disposes its manager as well. After this, Manager is null and
                // configuration change notifications have no target.
                Manager.Dispose();
                Manager = null;
            }
            if (Monitor != null)
            {
                Monitor.Dispose();
                Monitor = null;
            }

            // Each channel reference is set to null after dispose. Null-aware readers such as
            // AreAllChannelsInState then see no channel instead of a disposed one.
            if (LongPollingChannel != null)
            {
                LongPollingChannel.Dispose();
                LongPollingChannel = null;
            }

            if (ImmediateChannel != null)
            {
                ImmediateChannel.Dispose();
                ImmediateChannel = null;
            }

            if (CommandChannel != null)
            {
                CommandChannel.Dispose();
                CommandChannel = null;
            }
            if (channelStateWaiter != null)
            {
                channelStateWaiter.Dispose();
                channelStateWaiter = null;
            }

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The waiter is disposed here too, for the case where DoDispose did not run. Errors
            // are swallowed so disposal always completes.
            if (channelStateWaiter != null)
            {
                try
                {
                    channelStateWaiter.Dispose();
                    channelStateWaiter = null;
                }
                catch
                { }
            }
        }

        #endregion
    }
}
