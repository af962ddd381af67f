/*
 * Keeps one ObjectListRequest cycling through the base queue: RunLongPolling enqueues it while the
 * channel is Running, no poll is already out and at least one parameter is registered. When it
 * returns, LongPollingFinished runs each parameter's callback, raises LongPollingReturned, waits
 * RequestDelayMilliseconds or, after a failure, ErrorDelayMilliseconds, moves timecodes forward
 * from a successful response and enqueues it again. The processing flag, set on enqueue and
 * cleared after the wait, keeps at most one poll outstanding. Parameters must implement
 * ITimecodedParam and are kept one per runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.Channels
{
    public class LongPollingChannel : ApiChannel, ILongPollingChannel
    {
        /// <summary>
        /// Registered parameters, one per runtime type; UpdateParameters copies them into
        /// RunningRequest before each enqueue.
        /// </summary>
        readonly List<ITimecodedParam> parameters = new List<ITimecodedParam>();
        /// <summary>
        /// The single request reused for every poll; it is bound to this channel at construction.
        /// </summary>
        private readonly ObjectListRequest RunningRequest;

        /// <summary>
        /// Sleep after a successful return, 500 ms by default; read and written under the lock.
        /// </summary>
        int requestDelay = 500;
        public int RequestDelayMilliseconds
        {
            get
            {
                lock (locker)
                {
                    return requestDelay;
                }
            }
            set
            {
                lock (locker)
                {
                    requestDelay = value;
                }
            }
        }

        /// <summary>
        /// Sleep after an unsuccessful return, 3000 ms by default.
        /// </summary>
        int errorDelay = 3000;
        public int ErrorDelayMilliseconds
        {
            get
            {
                lock (locker)
                {
                    return errorDelay;
                }
            }
            set
            {
                lock (locker)
                {
                    errorDelay = value;
                }
            }
        }

        /// <summary>
        /// True from enqueue until the post-return delay has elapsed; RunLongPolling refuses to
        /// enqueue while it is set, so a restart from AddParam during a poll waits for that poll's
        /// return.
        /// </summary>
        bool processing = false;

        protected internal LongPollingChannel(IApiCore core, string name = "", ICrownRequest requestFactory = null) : base(core, name, ParsingMode.Xml)
        {
            RunningRequest = new ObjectListRequest(30000, LongPollingFinished, requestFactory);
            RunningRequest.Channel = this;
            // Raises the 2000 ms base threshold, so a finished poll is logged as a warning only
            // when it fails or runs past 31 s.
            AllowedRequestTimeMillis = 31000;
        }

        #region Events
        public event LongPollingReturnedEventHandler LongPollingReturned;
        protected virtual void OnLongPollingReturned(LongPollingReturnedEventArgs e)
        {
            LongPollingReturned?.Invoke(this, e);
        }
        #endregion Events

        /// <summary>
        /// base.Start throws when the core cannot start channels, so no poll is issued then;
        /// otherwise the first poll goes out here.
        /// </summary>
        public override void Start()
        {
            base.Start();
            RunLongPolling();
        }

        /// <summary>
        /// Callbacks run outside the lock on a snapshot, and a throwing callback is logged without
        /// stopping the others or the re-enqueue.
        /// </summary>
        private void LongPollingFinished(ApiRequest<ObjectList> request, RequestResult<ObjectList> result)
        {
            // Make a copy of the parameter list, so it cannot be modified by timeouts.
            List<ITimecodedParam> parametersCopy;
            lock (locker)
            {
                parametersCopy = new List<ITimecodedParam>(parameters);
            }

            foreach (var param in parametersCopy)
            {
                try
                {
                    param.InvokeLongPollingCallback(result.Response);
                }
                catch (Exception e)
                {
                    Log.Error("Invoked callback for \"" + param.GetType().Name + "\" threw an exception.", null, Tag.UniConnectCrown, null, e);
                }
            }

            OnLongPollingReturned(new LongPollingReturnedEventArgs(result));

            // With the defaults, a successful poll is followed by 500 ms and a failed one by 3000
            // ms before the next enqueue.
            var currentDelay = RequestDelayMilliseconds;
            if (!result.Success)
            {
                currentDelay = ErrorDelayMilliseconds;
            }

            // NB: do not move these statements inside the lock. This would cause the complete request handling to block!
            Thread.Sleep(currentDelay);
            lock (locker)
            {
                if (DebugMode)
                {
                    Log.Debug($"Longpolling request returned: state=\"{result.State}\";", null, Tag.UniConnectCrown);
                }

                // Reapplying the parameters here picks up any added, replaced or cleared since the
                // poll was sent.
                UpdateParameters(RunningRequest, result);
                processing = false;
                RunLongPolling();
            }
        }

        /// <summary>
        /// Rebuilds the request's parameter list from the registered ones; timecodes advance only
        /// for a non-null successful result, so a null result, as from RunLongPolling, or a failure
        /// re-sends the same timecodes. Does nothing once disposed.
        /// </summary>
        private void UpdateParameters(ObjectListRequest request, RequestResult<ObjectList> result)
        {
            lock (locker)
            {
                if (IsDisposed)
                {
                    return;
                }

                request.ClearParams();
                foreach (var param in parameters.OfType<ITimecodedParam>())
                {
                    if (result != null && result.State == RequestState.Success)
                    {
                        param.UpdateTimecodeFrom(result.Response);
                    }
                    request.AddParam((ApiParam)param);
                }
            }
        }

        /// <summary>
        /// base.Enqueue is called because this class's own Enqueue override throws.
        /// </summary>
        private void RunLongPolling()
        {
            lock (locker)
            {
                if (State == ChannelState.Running && !processing && !IsDisposed)
                {
                    if (parameters.Count > 0)
                    {
                        // Set fromtimecode as configured and search for changes with 30s timeouts
                        UpdateParameters(RunningRequest, null);

                        processing = true;
                        base.Enqueue(RunningRequest);
                    }
                    else
                    {
                        // With no parameters nothing is enqueued, and the cycle ends until
                        // AddParam or Start calls RunLongPolling again.
                        Log.Info("No parameters set for long polling. Pausing.", null, Tag.UniConnectCrown);
                    }
                }
                else
                {
                    Log.Warn($"Enqueuing longpolling request skipped. ChannelState={State}; processing={processing}; IsDisposed={IsDisposed};");
                }
            }
        }

        #region Parameter adding/removing
        /// <summary>
        /// Throws ArgumentOutOfRangeException for a parameter that does not implement
        /// ITimecodedParam. A parameter whose exact runtime type is already registered replaces the
        /// old one, so adding two of one type leaves a count of one. Returns this so calls can be
        /// chained.
        /// </summary>
        public LongPollingChannel AddParam(ApiParam param, bool abortAndRestartImmediately = true)
        {
            if (!(param is ITimecodedParam))
            {
                throw new ArgumentOutOfRangeException("Supplied parameter is not of required type ITimecodedParam.");
            }

            Log.Debug($"Adding parameter to long polling: param=\"{param.GetType().Name}\"; param.Count={parameters.Count+1};", null, Tag.UniConnectCrown);

            lock (locker)
            {
                var toBeReplaced = parameters.FirstOrDefault(p => p.GetType() == param.GetType());
                if (toBeReplaced != null)
                {
                    parameters.Remove(toBeReplaced);
                }

                parameters.Add((ITimecodedParam)param);

                if (!IsDisposed & abortAndRestartImmediately)
                {
                    // An executing poll is aborted so the new set is sent with the next poll
                    // rather than after this one runs its course.
                    if (RunningRequest.Executing)
                    {
                        RunningRequest.Abort("LongPolling restart.");
                    }
                }
                // While a poll is out, the processing flag makes this a no-op apart from a
                // warning; otherwise it starts polling, for example when the first parameter is
                // added to a running channel.
                RunLongPolling();
            }
            return this;
        }
        /// <summary>
        /// Clears the registered parameters and the request's parameters, so later polls omit them.
        /// </summary>
        public void ClearParams(bool abortRunningRequest = false)
        {
            lock (locker)
            {
                if (IsDisposed)
                {
                    return;
                }

                parameters.Clear();
                RunningRequest.ClearParams();
                // Without an abort, the current poll completes with the old parameters; on its
                // return UpdateParameters re-adds none, and RunLongPolling finds no parameters and
                // ends the cycle.
                if (abortRunningRequest)
                {
                    RunningRequest.Abort("Longpolling cleared.");
                }
            }
        }
        #endregion Parameter adding/removing


        /// <summary>
        /// Rejects every external request; only RunningRequest goes through the queue.
        /// </summary>
        public override void Enqueue(ApiRequest request)
        {
            throw new InvalidOperationException("LongPollingChannel operates only via the AddParam method. Direct enqueueing not allowed.");
        }


        #region Disposable methods
        /// <summary>
        /// RunningRequest is disposed after the base has released the queue and events.
        /// </summary>
        protected override void DoDispose()
        {
            base.DoDispose();
            if (RunningRequest != null)
            {
                RunningRequest.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion Disposable methods
    }


    /// <summary>
    /// Data for LongPollingReturned: the typed result of the poll that just returned, raised before
    /// the delay and re-enqueue.
    /// </summary>
    public class LongPollingReturnedEventArgs : EventArgs
    {
        public RequestResult<ObjectList> Result { get; private set; }

        public LongPollingReturnedEventArgs(RequestResult<ObjectList> result)
        {
            this.Result = result;
        }
    }
}
