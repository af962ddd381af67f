/*
 * Base for request channels. Enqueue puts requests into a WorkerQueue, and its ProcessItem handler
 * waits on stateResetEvent, skips the item unless the channel is Running, then builds XML or JSON
 * and executes it. When a request finishes, CurrentRequest_Finished unhooks it, applies the state
 * held in stateToSetAfterNextRequest and raises RequestFinished. Start, Pause and Stop change
 * State under the shared locker and open or close stateResetEvent; when Pause aborts the running
 * request, its state change waits for that request's finish. A signal on requestAbortWaiter after
 * an aborted finish lets BlockUntilAborted, reached through ApiChannelAbortWaiter, wait up to 500
 * ms for that abort.
 */
using System;
using System.Threading;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.Channels
{
    public abstract class ApiChannel : ApiDisposable, IApiChannel
    {
        /// <summary>
        /// Gates AddTrafficLogEntry and DumpTrafficLog; while false, nothing is recorded and a
        /// failed request dumps nothing.
        /// </summary>
        public virtual bool logTraffic { get; set; }

        /// <summary>
        /// Holds the serialized request bodies and failure notes for this channel; DumpTrafficLog
        /// writes its snapshot out after a failed request.
        /// </summary>
        private readonly RingBuffer<string> trafficLog = new RingBuffer<string>(100);

        /// <summary>
        /// Fixed in the constructor; selects BuildXml or BuildJson in ProcessRequest.
        /// </summary>
        private ParsingMode parsingMode;


        /// <summary>
        /// Its ProcessItem event is wired to RequestQueue_ProcessItem in the constructor; DoDispose
        /// disposes it and sets it to null.
        /// </summary>
        protected WorkerQueue<ApiRequest> RequestQueue { get; private set; } = new WorkerQueue<ApiRequest>(null, "RequestQueue");


        /// <summary>
        /// Set by OnRequestFinished when a request ends Aborted and waited on by BlockUntilAborted;
        /// being auto-reset, one successful wait consumes the signal.
        /// </summary>
        private AutoResetEvent requestAbortWaiter = new AutoResetEvent(false);
        /// <summary>
        /// Starts unsignalled, so queued requests are held in RequestQueue_ProcessItem until
        /// PerformStartWithoutChecks sets it; Pause and Stop reset it, and disposal sets it to
        /// release a blocked worker.
        /// </summary>
        private ManualResetEvent stateResetEvent = new ManualResetEvent(false);

        public TypeExtender TypeExtender { get; } = new TypeExtender();
        /// <summary>
        /// Threshold for CurrentRequest_Finished: a successful request running longer than this,
        /// for example 2500 ms against the 2000 ms default, is still logged as a warning.
        /// </summary>
        public int AllowedRequestTimeMillis { get; set; } = 2000;

        private ApiChannel()
        {
            // Force using the init procedure which ensures that all data is set correctly.
        }

        /// <summary>
        /// The name passes through CoreHelper.GetUniqueObjectName, and TypeExtender chains to the
        /// core's extender. Registering with ApiChannelAbortWaiter lets code holding only the
        /// IApiChannel reach the internal abort-wait methods.
        /// </summary>
        protected ApiChannel(IApiCore core, string name = "", ParsingMode parsingMode = ParsingMode.Xml)
        {
            Validate.IsNotNull("core", core, ".ctor");
            ApiCore = core;
            this.parsingMode = parsingMode;
            Name = CoreHelper.GetUniqueObjectName(this.GetType(), name);
            RequestQueue.ProcessItem += RequestQueue_ProcessItem;
            TypeExtender.ParentExtender = core.TypeExtender;

            if (DebugMode)
            {
                Log.Info(this.GetType().Name + " created: name=\"" + Name + "\";", null, Tag.UniConnectCrown);
            }

            ApiChannelAbortWaiter.Instance.RegisterApiChannel(this);
        }

        /// <summary>
        /// The IsDisposed check and the null-conditional guard against the event having been
        /// disposed and cleared by DoDispose or Dispose.
        /// </summary>
        internal void ResetAbortWaiter()
        {
            if (!IsDisposed)
            {
                requestAbortWaiter?.Reset();
            }
        }

        internal void SignalAbortWaiter()
        {
            if (!IsDisposed)
            {
                requestAbortWaiter?.Set();
            }
        }


        /// <summary>
        /// Waits at most 500 ms and returns whether or not the signal came, so callers do not block
        /// indefinitely.
        /// </summary>
        internal void BlockUntilAborted()
        {
            // Assume that requestAborted might be null. This can happen, when for a certain reason 
            // DoDispose was invoked without swaiting for the requests to be aborted.
            if (!IsDisposed)
            {
                requestAbortWaiter?.WaitOne(500);
            }
        }


        /// <summary>
        /// Set only while a request is being processed and cleared under the lock in
        /// CurrentRequest_Finished; Pause and Stop read it under the same lock to choose the
        /// request to abort.
        /// </summary>
        protected ApiRequest CurrentRequest { get; private set; }


        public bool DebugMode { get; set; }
        public IApiCore ApiCore { get; private set; }

        public string Name { get; private set; }

        public ChannelState State { get; private set; }

        /// <summary>
        /// Pending state applied when the current request finishes; Pause and Stop write it so a
        /// transition begun during a request still takes effect once that request ends.
        /// </summary>
        private ChannelState stateToSetAfterNextRequest = ChannelState.Running;


        /// <summary>
        /// Hook called just before ProcessRequest, after CurrentRequest is set and its Finished
        /// handler attached.
        /// </summary>
        protected virtual void Before_Processing(ApiRequest request)
        {
        }

        private void RequestQueue_ProcessItem(object sender, ItemEventArgs<ApiRequest> e)
        {
            // Ensure the ApiChannel is properly paused before even processing the request.
            // This is mainly for PauseState.Paused. For that we really want to defer any request
            // request processing until Paused is resolved. Else long polling requests might wreak havoc on
            // network for prolonged times.
            stateResetEvent.WaitOne();

            // Check whether processing of the request should even be started.
            ChannelState currentState;
            // The state is read under the lock, and a disposed channel counts as Stopped.
            lock (locker)
            {
                currentState = IsDisposed ? ChannelState.Stopped : State;
            }

            // In any other state the item is dropped: no Finished handler is attached and no
            // RequestFinished is raised for it.
            if (currentState == ChannelState.Running)
            {
                CurrentRequest = e.Item;
                CurrentRequest.Finished += CurrentRequest_Finished;

                Before_Processing(e.Item);

                // Actually do the processing of the request.
                ProcessRequest(e.Item);
            }
        }

        /// <summary>
        /// Exceptions from building or executing are not rethrown: they are reported to the core
        /// monitor as a warning, logged, and handed to request.Failed.
        /// </summary>
        protected virtual void ProcessRequest(ApiRequest request)
        {
            Validate.IsNotNull("request", request, nameof(ProcessRequest));

            try
            {
                var requestXml = parsingMode == ParsingMode.Xml ? request.BuildXml() : request.BuildJson();
                // The traffic log receives the full serialized body, which is what DumpTrafficLog
                // prints after a failure.
                this.AddTrafficLogEntry(requestXml);
                if (DebugMode)
                {
                    Log.Debug($"Processing request: channel=\"{Name}\"; request=\"{request.Name}\"; stack={new System.Diagnostics.StackTrace().FrameCount}; {(DebugMode ? " data=\"" + requestXml + ";\"" : "")}", null, Tag.UniConnectCrown);
                }

                request.ExecuteInternal(requestXml);

                if (DebugMode)
                {
                    Log.Debug($"Processing request finished: channel=\"{Name}\"; request=\"{request.Name}\";", null, Tag.UniConnectCrown);
                }
            }
            catch (Exception e)
            {

                ApiCore.Monitor?.RegisterEvent(MonitorLevel.Warning, request, e.Message);

                Log.Error($"Exception caught in executing request: channel=\"{Name}\"; request=\"{request.Name}\";", null, Tag.UniConnectCrown, null, e);
                request.Failed(e);
            }
        }

        /// <summary>
        /// Warns when the request did not succeed or exceeded AllowedRequestTimeMillis, then for
        /// failures appends the end state to the traffic log and dumps it.
        /// </summary>
        protected virtual void CurrentRequest_Finished(object sender, RequestFinishedEventArgs e)
        {
            if (e.Result.State != RequestState.Success || CurrentRequest?.RunningTime.TotalMilliseconds > AllowedRequestTimeMillis)
            {
                Log.Warn($"Request finished: result=\"{e.Result.State}\"; channel=\"{Name}\"; request=\"{CurrentRequest?.Name}\"; runningTime=\"{CurrentRequest?.RunningTime.TotalSeconds:n3}\";", null, Tag.UniConnectCrown);
            }

            if (e.Result.State != RequestState.Success && logTraffic)
            {
                this.AddTrafficLogEntry($"Last request ended with state: {e.Result.State}");
                DumpTrafficLog();
            }

            // Pause and Stop read CurrentRequest under this same lock, so they see either the
            // running request or null, never one half cleared.
            lock (locker)
            {
                CurrentRequest.Finished -= CurrentRequest_Finished;
                CurrentRequest = null;

                // Applies the pending state; for example, Pause with immediate abort leaves State
                // Running until this line switches it to Paused and raises StateChanged.
                PerformStateChange(stateToSetAfterNextRequest);

                // Check whether channel has become disposed while request was running
                // If so, simulate a stop
                if (IsDisposed)
                {
                    PerformStateChange(ChannelState.Stopped);
                    stateToSetAfterNextRequest = ChannelState.Stopped;
                }

                // Do not fire two events, if e.request is runnig in syncronous mode. The SynchronousChannel takes
                // care of firing the event itself.
                if (!e.Request.RunningInSynchronousMode)
                {
                    OnRequestFinished(e);
                }
            }
        }


        /// <summary>
        /// Throws InvalidOperationException for a Stopped channel; a Paused channel still accepts
        /// requests, which wait in the queue until Start.
        /// </summary>
        protected void CheckChannelCanEnqueue()
        {
            lock (locker)
            {
                // Check and discard request when channel is stopped
                if (State == ChannelState.Stopped)
                {
                    throw new InvalidOperationException("Stopped channel \"" + Name + "\" accepts no requests to be enqueued.");
                }
                CheckDisposed();
            }
        }

        /// <summary>
        /// Marks the request asynchronous, binds it to this channel and copies DebugMode before
        /// queueing; the nested lock in CheckChannelCanEnqueue is re-entered on the same thread.
        /// </summary>
        public virtual void Enqueue(ApiRequest request)
        {
            Validate.IsNotNull("request", request, nameof(Enqueue));

            lock (locker)
            {
                CheckChannelCanEnqueue();

                Log.Info($"Enqueuing async request: channel=\"{Name}\"; request=\"{request.Name}\";", null, Tag.UniConnectCrown);
                request.RunningInSynchronousMode = false;
                request.Channel = this;
                request.DebugMode = DebugMode;
                RequestQueue.Enqueue(request);
            }
        }


        #region Channel state handling

        public event EventHandler StateChanged;
        
        protected virtual void OnStateChanged(EventArgs e)
        {
            StateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raises StateChanged only on an actual change, so reapplying the current state, as
        /// CurrentRequest_Finished often does, is silent.
        /// </summary>
        private void PerformStateChange(ChannelState newState)
        {
            if (newState !=  State)
            {
                State = newState;
                OnStateChanged(EventArgs.Empty);
            }
        }
        #endregion Channel state handling


        #region Requests

        public event RequestFinishedEventHandler RequestFinished;

        /// <summary>
        /// Listeners run before the abort waiter is signalled, so a thread in BlockUntilAborted
        /// wakes only after the RequestFinished handlers have returned.
        /// </summary>
        protected virtual void OnRequestFinished(RequestFinishedEventArgs e)
        {
            if (DebugMode)
            {
                Log.Info($"Request finished: result=\"{e.Result.State}\"; channel=\"{Name}\"; request=\"{e.Request.Name}\";", null, Tag.UniConnectCrown);
            }
            RequestFinished?.Invoke(this, e);
            if (e.Result.State == RequestState.Aborted)
            {
                SignalAbortWaiter();
            }
        }
        #endregion Requests


        #region Logging helpers

        protected void LogStateChange(ChannelState to)
        {
            Log.Debug($"Channel state change requested: channel=\"{Name}\"; from=\"{State}\"; to=\"{to}\";", null, Tag.UniConnectCrown);
        }
        protected void LogNewState()
        {
            Log.Debug($"Channel state change completed: channel=\"{Name}\"; state=\"{State}\";", null, Tag.UniConnectCrown);
        }
        #endregion Logging helpers

        #region Controlling

        /// <summary>
        /// Refuses to start when the core reports ChannelsCanStart as false; AuthenticationChannel
        /// overrides this to skip that check.
        /// </summary>
        public virtual void Start()
        {
            LogStateChange(ChannelState.Running);

            lock (locker)
            {
                CheckDisposed();

                if (!ApiCore.ChannelsCanStart)
                {
                    throw new InvalidOperationException($"ApiCore is in state {ApiCore.State}. {this.GetType().Name} can not start.");
                }

                PerformStartWithoutChecks();
            }
        }

        /// <summary>
        /// Does nothing if already Running; otherwise sets both State and the pending state to
        /// Running and opens stateResetEvent so held requests proceed.
        /// </summary>
        protected void PerformStartWithoutChecks()
        {
            if (State != ChannelState.Running)
            {
                PerformStateChange(ChannelState.Running);
                stateToSetAfterNextRequest = ChannelState.Running;

                stateResetEvent.Set();

                LogNewState();
            }
        }

        /// <summary>
        /// Already Paused is a no-op. Otherwise the pending state becomes Paused and
        /// stateResetEvent closes; with AbortAllRunningRequestsImmediately and a request in flight,
        /// State stays as it is until that aborted request finishes, else it switches at once.
        /// </summary>
        public virtual void Pause(StateChangeStrategy strategy)
        {
            LogStateChange(ChannelState.Paused);

            ApiRequest toBeAborted = null;

            lock (locker)
            {
                CheckDisposed();

                switch (State)
                {
                    case ChannelState.Paused:
                        break;
                    case ChannelState.Stopped:
                    case ChannelState.Running:
                        if (strategy == StateChangeStrategy.AbortAllRunningRequestsImmediately)
                        {
                            toBeAborted = CurrentRequest;
                        }
                        stateToSetAfterNextRequest = ChannelState.Paused;
                        stateResetEvent.Reset();

                        if (toBeAborted != null)
                        {
                            toBeAborted.Abort("Channel paused.");
                        }
                        else
                        {
                            PerformStateChange(ChannelState.Paused);
                        }

                        LogNewState();
                        break;
                }
            }
        }

        /// <summary>
        /// Returns early when already Stopped. Otherwise the queue is cleared and, unlike Pause,
        /// State becomes Stopped at once even while a request is being aborted; since the pending
        /// state is also Stopped, that request's finish raises no second StateChanged.
        /// </summary>
        public virtual void Stop(StateChangeStrategy strategy)
        {
            lock (locker)
            {
                if (State == ChannelState.Stopped)
                {
                    Log.Debug("Channel [\"" + Name + "\"] already stopped. Returning", null, Tag.UniConnectCrown);
                    return;
                }

                LogStateChange(ChannelState.Stopped);

                ApiRequest toBeAborted = null;

                CheckDisposed();
                stateToSetAfterNextRequest = ChannelState.Stopped;

                RequestQueue.Clear();
                switch (State)
                {
                    case ChannelState.Running:

                        if (strategy == StateChangeStrategy.AbortAllRunningRequestsImmediately)
                        {
                            toBeAborted = CurrentRequest;
                        }
                        stateToSetAfterNextRequest = ChannelState.Stopped;
                        stateResetEvent.Reset();

                        PerformStateChange(ChannelState.Stopped);

                        if (toBeAborted != null)
                        {
                            toBeAborted.Abort("Channel stopped.");
                        }

                        LogNewState();
                        break;
                    case ChannelState.Paused:
                        stateToSetAfterNextRequest = ChannelState.Stopped;
                        stateResetEvent.Reset();

                        PerformStateChange(ChannelState.Stopped);
                        break;
                    case ChannelState.Stopped:
                        break;
                }
            }
        }

        #endregion Controlling

        /// <summary>
        /// Skipped entirely while logTraffic is false.
        /// </summary>
        public virtual void AddTrafficLogEntry(string log)
        {
            if (logTraffic)
            {
                trafficLog.Add(log);
            }
        }

        /// <summary>
        /// Each entry is preceded by an extra line break inside one Debug message; nothing is
        /// written while logTraffic is false.
        /// </summary>
        public virtual void DumpTrafficLog()
        {
            if (logTraffic)
            {
                var builder = new System.Text.StringBuilder();
                foreach (var logEntry in trafficLog.Snapshot())
                {
                    builder.AppendLine($"\r\n{logEntry}");
                }
                Log.Debug("Traffic log for channel [\"" + Name + "\"]:\r\n" + builder.ToString(), null, Tag.UniConnectCrown);
                builder.Clear();
            }
        }

        #region Disposable methods

        /// <summary>
        /// Releases waiters before disposing each event: Set lets a thread blocked in WaitOne
        /// return, the 5 ms sleep gives it time to wake, and the field is nulled so later guarded
        /// calls skip it.
        /// </summary>
        protected override void DoDispose()
        {
            Log.Debug("Disposing ApiChannel.Name=\"" + Name + "\".", null, Tag.Dispose);

            if (RequestQueue != null)
            {
                RequestQueue.Dispose();
                RequestQueue = null;
            }
            if (stateResetEvent != null)
            {
                stateResetEvent.Set();
                Thread.Sleep(5);
                stateResetEvent.Dispose();
                stateResetEvent = null;
            }
            if (requestAbortWaiter != null)
            {
                requestAbortWaiter.Set();
                Thread.Sleep(5);
                requestAbortWaiter.Dispose();
                requestAbortWaiter = null;
            }
            // A request still in flight is disposed along with the channel.
            CurrentRequest?.Dispose();
        }

        /// <summary>
        /// Stop with immediate abort runs before the base disposal, clearing the queue and aborting
        /// any running request. The event release that follows repeats DoDispose's steps, and its
        /// null checks make it a no-op for events already released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Stop(StateChangeStrategy.AbortAllRunningRequestsImmediately);

            base.Dispose(disposing);

            if (requestAbortWaiter != null)
            {
                requestAbortWaiter.Set();
                Thread.Sleep(5);
                requestAbortWaiter.Dispose();
                requestAbortWaiter = null;
            }
            if (stateResetEvent != null)
            {
                stateResetEvent.Set();
                Thread.Sleep(5);
                stateResetEvent.Dispose();
                stateResetEvent = null;
            }
        }

        #endregion Disposable methods
    }
}
