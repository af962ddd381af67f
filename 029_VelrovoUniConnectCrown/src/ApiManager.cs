/*
 * Base for objects that drive an ApiCore: ConnectToCore subscribes to the core's error,
 * channel-state, request-finished and state events and to its monitor's frequency warnings, and
 * each handler unpacks the event arguments into a protected overridable method. ApiStateChanged,
 * ConfigurationChanged and SpamFrequencyWarning are abstract, the other hooks default to doing
 * nothing. Disposing unsubscribes the handlers, destroys the core and drops the reference.
 */
using System;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.Channels;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Crown
{
    public abstract class ApiManager : ApiDisposable
    {
        private bool managerDisposeRunning;

        public IApiCore ApiCore { get; internal set; }

        public abstract void ConfigurationChanged(string apiConfiguration);

        protected abstract void ApiStateChanged(CoreState newState);

        protected virtual void RequestFinished(IApiChannel channel, ApiRequest request, RequestResult result) { }

        protected virtual void ChannelStateChanged(IApiChannel channel, ChannelState newState) { }

        protected virtual void ApiError(string causedBy, string message, Exception exception) { }

        protected abstract void SpamFrequencyWarning(MonitorEventType eventType, int eventsLastMinute, int eventsLastSecond, ChannelSnapshot snapshot);

        /// <summary>
        /// Must run before any event can reach the subclass; calling it twice would subscribe every
        /// handler twice.
        /// </summary>
        internal void ConnectToCore(ApiCore core)
        {
            this.ApiCore = core;
            this.ApiCore.ApiError += ApiCore_ApiError;
            this.ApiCore.ChannelStateChanged += ApiCore_ChannelStateChanged;
            this.ApiCore.RequestFinished += ApiCore_RequestFinished;
            this.ApiCore.StateChanged += ApiCore_StateChanged;

            this.ApiCore.Monitor.FrequencyWarning += Monitor_FrequencyWarning;
        }

        private void Monitor_FrequencyWarning(object sender, ApiMonitorEventArgs e)
        {
            this.SpamFrequencyWarning(e.EventType, e.EventsLastMinute, e.EventsLastSecond, e.ChannelSnapshot);
        }

        private void ApiCore_StateChanged(object sender, EventArgs e)
        {
            // Reads the state from the core when the event is handled, since the event arguments
            // are plain EventArgs.
            this.ApiStateChanged(this.ApiCore.State);
        }

        private void ApiCore_RequestFinished(object sender, RequestFinishedEventArgs e)
        {
            // The channel passed on is the one the finished request itself reports.
            this.RequestFinished(e.Request.Channel, e.Request, e.Result);
        }

        private void ApiCore_ChannelStateChanged(object sender, ChannelStateChangedEventArgs e)
        {
            this.ChannelStateChanged(e.Channel, e.State);
        }

        private void ApiCore_ApiError(object sender, ApiErrorEventArgs e)
        {
            this.ApiError(e.ErrorCausedBy, e.ErrorMessage, e.Exception);
        }

        protected override void DoDispose()
        {
            // A second entry returns at once, so the core is unsubscribed and destroyed at most
            // once per manager.
            if (managerDisposeRunning)
            {
                return;
            }
            managerDisposeRunning = true;
            if (ApiCore != null)
            {
                // Failures while unsubscribing or in Destroy are swallowed so the monitor
                // unsubscribe and the null-out below still run.
                try
                {
                    this.ApiCore.ApiError -= ApiCore_ApiError;
                    this.ApiCore.ChannelStateChanged -= ApiCore_ChannelStateChanged;
                    this.ApiCore.RequestFinished -= ApiCore_RequestFinished;
                    this.ApiCore.StateChanged -= ApiCore_StateChanged;
                    this.ApiCore.Destroy();
                }
                catch
                {

                }
                try
                {
                    if (this.ApiCore.Monitor != null)
                    {
                        this.ApiCore.Monitor.FrequencyWarning -= Monitor_FrequencyWarning;
                    }
                }
                catch
                {

                }
                // From here on ApiCore is null, so subclass code must not use it after dispose.
                ApiCore = null;
            }
        }

    }
}
