/*
 * Sends one request and blocks the caller until it finishes. A Finished handler stores the result
 * and signals an AutoResetEvent, the request is queued, and the calling thread waits on that
 * event. It then calls OnRequestFinished with the request and result and returns the result cast
 * to the requested type.
 */
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;
using Velrovo.Platform.Logging;
using System.Threading;
using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.Crown.Channels
{
    /// <summary>
    /// Channel for synchronous connections (one request at a time)
    /// </summary>
    public abstract class SynchronousChannel : ApiChannel, ISynchronousChannel
    {
        /// <summary>
        /// Fixes the parsing mode to XML for every synchronous channel.
        /// </summary>
        protected SynchronousChannel(IApiCore core, string name = "") : base(core, name, ParsingMode.Xml) { }

        public RequestResult<T> EnqueueAndWait<T>(ApiRequest<T> request) where T : ApiObjects.ApiObject
        {
            Validate.IsNotNull(nameof(request), request, nameof(EnqueueAndWait));

            AutoResetEvent syncer = new AutoResetEvent(false);
            RequestResult result = null;

            lock (locker)
            {
                // Runs under the channel lock together with subscribing the handler, so the
                // enqueue check and the handler setup happen as one step.
                CheckChannelCanEnqueue();

                Log.Info($"Enqueuing synchronous request: channel=\"{Name}\"; request=\"{request.Name}\";", tag: LogTags.Info_Verbose_Crown_OutgoingRequests);
                request.RunningInSynchronousMode = true;
                // The handler is attached before the request is queued, so even a request that
                // finishes at once still sets the event.
                request.Finished += (se, ev) =>
                {
                    result = ev.Result;
                    syncer.Set();
                };
            }
            request.Channel = this;
            request.DebugMode = DebugMode;
            RequestQueue.Enqueue(request);

            // Waits with no timeout; the thread stays blocked until the request raises Finished.
            syncer.WaitOne();
            OnRequestFinished(new RequestFinishedEventArgs(request, result));

            if (DebugMode)
            {
                Log.Info($"Synchronous request finished: result=\"{result.State}\"; channel=\"{Name}\"; request=\"{request.Name}\";", tag: LogTags.Info_Verbose_Crown_OutgoingRequests);
            }

            // The cast assumes the result produced for an ApiRequest<T> is a RequestResult<T>.
            return (RequestResult<T>)result;
        }

        protected override void Dispose(bool disposing) => base.Dispose(disposing);
    }
}
