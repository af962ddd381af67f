/*
 * Immutable payload of ApiMonitor's FrequencyWarning: the event kind, totals for the last minute
 * and last second, and a per-channel snapshot of the second that triggered it.
 */
using System;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Crown
{
    public class ApiMonitorEventArgs : EventArgs
    {
        public MonitorEventType EventType { get; private set; }

        /// <summary>
        /// For RequestFrequency these are request counts over all channels; for Errors, exception
        /// counts.
        /// </summary>
        public int EventsLastMinute { get; private set; }

        public int EventsLastSecond { get; private set; }

        public ChannelSnapshot ChannelSnapshot { get; private set; }

        public ApiMonitorEventArgs(MonitorEventType eventType, int eventsMinute, int eventsSecond, ChannelSnapshot snapshot)
        {
            this.EventType = eventType;
            this.EventsLastMinute = eventsMinute;
            this.EventsLastSecond = eventsSecond;
            this.ChannelSnapshot = snapshot;
        }
    }
}
