/*
 * Counts API requests, failed requests and exceptions in one-second slots of a 60-slot ring and
 * raises FrequencyWarning when load crosses thresholds. The two RegisterEvent overloads increment
 * the slot at internalSec; requests from channels other than the core's three go to the private
 * channel the constructor creates. A self-rescheduling SecondsTick advances internalSec, clears
 * the new slot, totals the previous slot and the whole ring, optionally logs Dump, and compares
 * the totals with the thresholds. GetActivitySnapshot and Dump read the same arrays under
 * lockObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Crown
{
    /// <summary>
    /// Per-second and per-minute totals read from the ring at one moment; filled only by
    /// GetActivitySnapshot, hence the internal setters. OtherActivity holds the private channel's
    /// counts, which also absorb requests from unknown channels.
    /// </summary>
    public class ChannelSnapshot
    {
        public int ExceptionsLastSecond { get; internal set; }
        public int ExceptionsLastMinute { get; internal set; }
        public ChannelActivity LongPollingActivity { get; internal set; } = new ChannelActivity();
        public ChannelActivity CommandActivity { get; internal set; } = new ChannelActivity();
        public ChannelActivity ImmediateActivity { get; internal set; } = new ChannelActivity();
        public ChannelActivity OtherActivity { get; internal set; } = new ChannelActivity();
    }


    /// <summary>
    /// For one channel, LastSecond is a single slot and LastMinute the sum of all 60 slots of that
    /// channel's ring.
    /// </summary>
    public class ChannelActivity
    {
        public int RequestsLastSecond { get; internal set; }
        public int RequestsLastMinute { get; internal set; }
        public int RequestFailsLastSecond { get; internal set; }
        public int RequestFailsLastMinute { get; internal set; }
    }


    public class ApiMonitor : ApiDisposable
    {
        /// <summary>
        /// Guards the ring arrays; separate from the base class's locker, which CheckIsDisposed
        /// goes through.
        /// </summary>
        private readonly object lockObject = new object();
        private readonly IApiCore core;
        /// <summary>
        /// Created by this monitor and disposed in DoDispose; it is the key for the Others row.
        /// </summary>
        private readonly Channels.ISynchronousChannel privateFakeChannel;

        #region config

        public bool AutoDumpEnabled { get; set; } = true;
        /// <summary>
        /// SecondsTick validates this as at least 10 whenever AutoDumpEnabled is true; it counts
        /// ticks, so with the default 60 Dump is logged on every 60th tick and the counter restarts
        /// at 0.
        /// </summary>
        public int AutoDumpEverySeconds { get; set; } = 60;

        #endregion config

        #region internal pools

        /// <summary>
        /// One int[60] per channel, indexed by slot; the four keys are added in the constructor and
        /// never change afterward.
        /// </summary>
        private readonly Dictionary<Channels.IApiChannel, int[]> channelRequestsPerMinute = new Dictionary<Channels.IApiChannel, int[]>();
        private readonly Dictionary<Channels.IApiChannel, int[]> channelFailedRequestsPerMinute = new Dictionary<Channels.IApiChannel, int[]>();
        /// <summary>
        /// Exception counts for all channels together, in the same slot layout as the channel
        /// arrays.
        /// </summary>
        private readonly int[] ExceptionsPerMinute = new int[60];

        #endregion internal pools

        #region counters

        private int autoDumpCounter = 0;

        private int tresholdRequestsPerSecond = 8;
        private int tresholdRequestsPerMinute = 120;
        /// <summary>
        /// Ticks left during which a minute-threshold breach alone raises no request warning; set
        /// to 60 after such a warning.
        /// </summary>
        private int lastMinuteRequestWarningLockedFor = 0;

        private int tresholdErrorsPerSecond = 8;
        private int tresholdErrorsPerMinute = 120;
        private int lastMinuteErrorsWarningLockedFor = 0;

        /// <summary>
        /// Slot 0 to 59 currently being filled; only SecondsTick advances it.
        /// </summary>
        private int internalSec = 0;

        #endregion counters

        public ApiMonitor(IApiCore core, IChannelFactory factory = null)
        {
            this.core = core;

            // Without a factory, a ChannelFactory with traffic logging off creates the private
            // channel.
            IChannelFactory cf = factory ?? new ChannelFactory(false, false, false);
            this.privateFakeChannel = cf.CreateAuthenticationChannel(core);

            // Dictionary.Add throws on a duplicate or null key, so the core's three channels and
            // the private one must be distinct, non-null instances.
            this.channelRequestsPerMinute.Add(core.ImmediateChannel, new int[60]);
            this.channelRequestsPerMinute.Add(core.LongPollingChannel, new int[60]);
            this.channelRequestsPerMinute.Add(core.CommandChannel, new int[60]);
            this.channelRequestsPerMinute.Add(privateFakeChannel, new int[60]);

            this.channelFailedRequestsPerMinute.Add(core.ImmediateChannel, new int[60]);
            this.channelFailedRequestsPerMinute.Add(core.LongPollingChannel, new int[60]);
            this.channelFailedRequestsPerMinute.Add(core.CommandChannel, new int[60]);
            this.channelFailedRequestsPerMinute.Add(privateFakeChannel, new int[60]);

            // Starts the tick chain; each SecondsTick schedules the next one itself.
            Delayed.RunSoonest(this, 1000, SecondsTick);
        }


        #region Event reporting

        /// <summary>
        /// The message is logged at the given level whatever the dispose state; only the slot count
        /// is skipped once disposed.
        /// </summary>
        internal void RegisterEvent(MonitorLevel level, Exception ex)
        {
            Validate.IsNotNull("ex", ex);

            this.LogEventMessage(level, MonitorEventType.Errors, ex.Message);
            lock (this.lockObject)
            {
                if (this.CheckIsDisposed())
                {
                    return;
                }

                this.ExceptionsPerMinute[this.internalSec]++;
            }
        }

        /// <summary>
        /// Counts one request for its channel and, when its state is one of the four failure
        /// states, one failure as well; MonitorLevel.None counts without logging.
        /// </summary>
        internal void RegisterEvent(MonitorLevel level, Requests.ApiRequest sender, string message)
        {
            lock (this.lockObject)
            {
                if (this.CheckIsDisposed())
                {
                    return;
                }

                if (level != MonitorLevel.None)
                {
                    this.LogEventMessage(level, MonitorEventType.RequestFrequency, message);
                }

                // A request whose channel is not a key is counted under the private channel, so
                // every request lands in some row.
                Channels.IApiChannel channel = this.channelRequestsPerMinute.ContainsKey(sender.Channel) ? sender.Channel : privateFakeChannel;
                this.channelRequestsPerMinute[channel][this.internalSec]++;

                // Any other state counts as sent but not failed.
                switch (sender.State)
                {
                    case Requests.RequestState.ParameterError:
                    case Requests.RequestState.RetriesExceeded:
                    case Requests.RequestState.TransferError:
                    case Requests.RequestState.TransferMismatch:
                        this.channelFailedRequestsPerMinute[channel][this.internalSec]++;
                        break;
                }
            }
        }

        /// <summary>
        /// Information maps to Info and Warning to Warn; None and every other level fall through to
        /// Error.
        /// </summary>
        private Level GetLogLevelForMonitorLevel(MonitorLevel monitorLevel)
        {
            switch (monitorLevel)
            {
                case MonitorLevel.Information:
                    return Level.Info;

                case MonitorLevel.Warning:
                    return Level.Warn;

                default:
                    return Level.Error;
            }
        }

        private void LogEventMessage(MonitorLevel monitorLevel, MonitorEventType eventType, string message)
        {
            Level logLevel = this.GetLogLevelForMonitorLevel(monitorLevel);

            Log.Instance.Log(
                logLevel,
                $"ApiCore monitoring \"{monitorLevel}\": eventType=\"{eventType}\"; message=\"{message}\";",
                tag: Tag.APICORE);
        }

        public string Dump()
        {
            // Folds a 60-slot ring into six 10-slot sums. Columns follow slot index, not age: with
            // internalSec at 25, column 20 mixes the five newest completed seconds, the slot still
            // filling and four slots from close to a minute ago.
            Func<int[], int[]> aggregateArray = (int[] array) =>
            {
                int[] output = new int[6];
                for (int bucket = 0; bucket < 6; bucket++)
                {
                    output[bucket] = 0;
                    for (int second = 0; second < 10; second++)
                    {
                        // Example: bucket=2, second=0..9 sums indexes 20 to 29.
                        output[bucket] += array[(bucket * 10) + second];
                    }
                }
                return output;
            };

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Api Monitor state report").AppendLine();

            sb.AppendLine("Exceptions:");
            sb.AppendLine("          sec>  0  10  20  30  40  50");

            // The whole table is built under one lock so all rows come from the same state;
            // numbers over three digits widen their column and shift the layout.
            lock (this.lockObject)
            {
                var sums = aggregateArray(ExceptionsPerMinute);
                sb.AppendLine($"Exceptions    {sums[0].ToString().PadLeft(3, ' ')} {sums[1].ToString().PadLeft(3, ' ')} {sums[2].ToString().PadLeft(3, ' ')} {sums[3].ToString().PadLeft(3, ' ')} {sums[4].ToString().PadLeft(3, ' ')} {sums[5].ToString().PadLeft(3, ' ')}");

                sb.AppendLine("Request frequency:");
                sb.AppendLine("Channel   sec>  0  10  20  30  40  50");

                sums = aggregateArray(this.channelRequestsPerMinute[this.core.LongPollingChannel]);
                sb.AppendLine($"LongPolling   {sums[0].ToString().PadLeft(3, ' ')} {sums[1].ToString().PadLeft(3, ' ')} {sums[2].ToString().PadLeft(3, ' ')} {sums[3].ToString().PadLeft(3, ' ')} {sums[4].ToString().PadLeft(3, ' ')} {sums[5].ToString().PadLeft(3, ' ')}");
                sums = aggregateArray(this.channelRequestsPerMinute[this.core.ImmediateChannel]);
                sb.AppendLine($"Immediate     {sums[0].ToString().PadLeft(3, ' ')} {sums[1].ToString().PadLeft(3, ' ')} {sums[2].ToString().PadLeft(3, ' ')} {sums[3].ToString().PadLeft(3, ' ')} {sums[4].ToString().PadLeft(3, ' ')} {sums[5].ToString().PadLeft(3, ' ')}");
                sums = aggregateArray(this.channelRequestsPerMinute[this.core.CommandChannel]);
                sb.AppendLine($"Command       {sums[0].ToString().PadLeft(3, ' ')} {sums[1].ToString().PadLeft(3, ' ')} {sums[2].ToString().PadLeft(3, ' ')} {sums[3].ToString().PadLeft(3, ' ')} {sums[4].ToString().PadLeft(3, ' ')} {sums[5].ToString().PadLeft(3, ' ')}");
                sums = aggregateArray(this.channelRequestsPerMinute[privateFakeChannel]);
                sb.AppendLine($"Others        {sums[0].ToString().PadLeft(3, ' ')} {sums[1].ToString().PadLeft(3, ' ')} {sums[2].ToString().PadLeft(3, ' ')} {sums[3].ToString().PadLeft(3, ' ')} {sums[4].ToString().PadLeft(3, ' ')} {sums[5].ToString().PadLeft(3, ' ')}");

                sb.AppendLine("Request fails:");
                sb.AppendLine("Channel   sec>  0  10  20  30  40  50");

                sums = aggregateArray(this.channelFailedRequestsPerMinute[this.core.LongPollingChannel]);
                sb.AppendLine($"LongPolling   {sums[0].ToString().PadLeft(3, ' ')} {sums[1].ToString().PadLeft(3, ' ')} {sums[2].ToString().PadLeft(3, ' ')} {sums[3].ToString().PadLeft(3, ' ')} {sums[4].ToString().PadLeft(3, ' ')} {sums[5].ToString().PadLeft(3, ' ')}");
                sums = aggregateArray(this.channelFailedRequestsPerMinute[this.core.ImmediateChannel]);
                sb.AppendLine($"Immediate     {sums[0].ToString().PadLeft(3, ' ')} {sums[1].ToString().PadLeft(3, ' ')} {sums[2].ToString().PadLeft(3, ' ')} {sums[3].ToString().PadLeft(3, ' ')} {sums[4].ToString().PadLeft(3, ' ')} {sums[5].ToString().PadLeft(3, ' ')}");
                sums = aggregateArray(this.channelFailedRequestsPerMinute[this.core.CommandChannel]);
                sb.AppendLine($"Command       {sums[0].ToString().PadLeft(3, ' ')} {sums[1].ToString().PadLeft(3, ' ')} {sums[2].ToString().PadLeft(3, ' ')} {sums[3].ToString().PadLeft(3, ' ')} {sums[4].ToString().PadLeft(3, ' ')} {sums[5].ToString().PadLeft(3, ' ')}");
                sums = aggregateArray(this.channelFailedRequestsPerMinute[privateFakeChannel]);
                sb.AppendLine($"Others        {sums[0].ToString().PadLeft(3, ' ')} {sums[1].ToString().PadLeft(3, ' ')} {sums[2].ToString().PadLeft(3, ' ')} {sums[3].ToString().PadLeft(3, ' ')} {sums[4].ToString().PadLeft(3, ' ')} {sums[5].ToString().PadLeft(3, ' ')}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Both values must be greater than zero; SecondsTick reads the new values on its next run.
        /// </summary>
        public void SetRequestFrequencyTresholds(int perMinute, int perSecond)
        {
            Validate.IsGreaterThanZero("perMinute", perMinute);
            Validate.IsGreaterThanZero("perSecond", perSecond);

            this.tresholdRequestsPerMinute = perMinute;
            this.tresholdRequestsPerSecond = perSecond;
        }

        public void SetErrorFrequencyTresholds(int perMinute, int perSecond)
        {
            Validate.IsGreaterThanZero("perMinute", perMinute);
            Validate.IsGreaterThanZero("perSecond", perSecond);

            this.tresholdErrorsPerMinute = perMinute;
            this.tresholdErrorsPerSecond = perSecond;
        }


        public event ApiMonitorEventHandler FrequencyWarning;

        /// <summary>
        /// Logs the warning before raising it, so with no subscribers only the log line is written;
        /// handlers run synchronously inside SecondsTick.
        /// </summary>
        protected virtual void OnFrequencyWarning(ApiMonitorEventArgs e)
        {
            Log.Warn($"Raising event \"FrequencyWarning\": eventType=\"{e.EventType}\"; lastSecond={e.EventsLastSecond}; lastMinute={e.EventsLastMinute};", tag: Tag.APICORE);
            this.FrequencyWarning?.Invoke(this, e);
        }


        /// <summary>
        /// Reads the last completed second, since the current slot is still filling. internalSec is
        /// read once outside the lock, so the slot can shift by one.
        /// </summary>
        public ChannelSnapshot GetActivitySnapshot()
        {
            int current = this.internalSec;
            int sec = current == 0 ? 59 : current - 1;
            return this.GetActivitySnapshot(sec);
        }

        /// <summary>
        /// All channel and exception values are read under one lock so they agree with each other;
        /// minute values sum all 60 slots, including the one still filling.
        /// </summary>
        private ChannelSnapshot GetActivitySnapshot(int sec)
        {
            ChannelSnapshot output = new ChannelSnapshot();

            lock (this.lockObject)
            {
                output.ExceptionsLastMinute = this.ExceptionsPerMinute.Sum(i => { return i; });
                output.ExceptionsLastSecond = this.ExceptionsPerMinute[sec];

                output.LongPollingActivity.RequestsLastMinute = this.channelRequestsPerMinute[this.core.LongPollingChannel].Sum(i => { return i; });
                output.LongPollingActivity.RequestsLastSecond = this.channelRequestsPerMinute[this.core.LongPollingChannel][sec];

                output.ImmediateActivity.RequestsLastMinute = this.channelRequestsPerMinute[this.core.ImmediateChannel].Sum(i => { return i; });
                output.ImmediateActivity.RequestsLastSecond = this.channelRequestsPerMinute[this.core.ImmediateChannel][sec];

                output.CommandActivity.RequestsLastMinute = this.channelRequestsPerMinute[this.core.CommandChannel].Sum(i => { return i; });
                output.CommandActivity.RequestsLastSecond = this.channelRequestsPerMinute[this.core.CommandChannel][sec];

                output.OtherActivity.RequestsLastMinute = this.channelRequestsPerMinute[privateFakeChannel].Sum(i => { return i; });
                output.OtherActivity.RequestsLastSecond = this.channelRequestsPerMinute[privateFakeChannel][sec];


                output.LongPollingActivity.RequestFailsLastMinute = this.channelFailedRequestsPerMinute[this.core.LongPollingChannel].Sum(i => { return i; });
                output.LongPollingActivity.RequestFailsLastSecond = this.channelFailedRequestsPerMinute[this.core.LongPollingChannel][sec];

                output.ImmediateActivity.RequestFailsLastMinute = this.channelFailedRequestsPerMinute[this.core.ImmediateChannel].Sum(i => { return i; });
                output.ImmediateActivity.RequestFailsLastSecond = this.channelFailedRequestsPerMinute[this.core.ImmediateChannel][sec];

                output.CommandActivity.RequestFailsLastMinute = this.channelFailedRequestsPerMinute[this.core.CommandChannel].Sum(i => { return i; });
                output.CommandActivity.RequestFailsLastSecond = this.channelFailedRequestsPerMinute[this.core.CommandChannel][sec];

                output.OtherActivity.RequestFailsLastMinute = this.channelFailedRequestsPerMinute[privateFakeChannel].Sum(i => { return i; });
                output.OtherActivity.RequestFailsLastSecond = this.channelFailedRequestsPerMinute[privateFakeChannel][sec];
            }

            return output;
        }



        #endregion Event reporting

        #region internal timeout

        /// <summary>
        /// Order matters: the slot is advanced and cleared before totals are taken, so minute sums
        /// cover the 59 completed seconds plus an empty current slot.
        /// </summary>
        private void SecondsTick(object state, int elapsed)
        {
            long start = DateTime.Now.Ticks;

            if (this.CheckIsDisposed())
            {
                return;
            }

            // Wraps 59 to 0; previousInternalSec is then the slot that just finished, e.g. 0 gives
            // 59 and 12 gives 11.
            this.internalSec = this.internalSec >= 59 ? 0 : this.internalSec + 1;
            int previousInternalSec = this.internalSec == 0 ? 59 : this.internalSec - 1;

            int countSec = 0;
            int countMin = 0;
            int exceptionsLastSecond = 0;
            int exceptionsLastMinute = 0;
            lock (this.lockObject)
            {
                // Request totals add up all four channels, the private one included, and are
                // checked against the request thresholds as one number.
                foreach (Channels.IApiChannel channel in this.channelRequestsPerMinute.Keys)
                {
                    this.channelRequestsPerMinute[channel][this.internalSec] = 0;
                    countSec += this.channelRequestsPerMinute[channel][previousInternalSec];
                    countMin += this.channelRequestsPerMinute[channel].Sum(i => { return i; });
                }

                // Failure arrays are only cleared here; their counts feed snapshots and Dump, not
                // the warning checks.
                foreach (Channels.IApiChannel channel in this.channelFailedRequestsPerMinute.Keys)
                {
                    this.channelFailedRequestsPerMinute[channel][this.internalSec] = 0;
                }

                this.ExceptionsPerMinute[this.internalSec] = 0;
                exceptionsLastSecond = this.ExceptionsPerMinute[previousInternalSec];
                exceptionsLastMinute = this.ExceptionsPerMinute.Sum(i => { return i; });
            }

            if (this.AutoDumpEnabled)
            {
                Validate.IsTrue("AutoDumpEverySeconds", this.AutoDumpEverySeconds >= 10);

                this.autoDumpCounter++;
                if (this.autoDumpCounter >= this.AutoDumpEverySeconds)
                {
                    this.autoDumpCounter = 0;
                    Log.Info(this.Dump(), tag: Tag.APICORE);
                }
            }

            // Lock-outs count down before the checks below, so a lock of 60 set at tick T blocks
            // minute-only warnings at T+1 through T+59 and allows one again at T+60.
            if(this.lastMinuteErrorsWarningLockedFor > 0)
            {
                this.lastMinuteErrorsWarningLockedFor--;
            }

            if(this.lastMinuteRequestWarningLockedFor > 0)
            {
                this.lastMinuteRequestWarningLockedFor--;
            }

            // A per-second breach always warns; a minute breach warns only when not locked out.
            // With the defaults 8 and 120, 130 requests in the minute and 3 in the last second
            // warn once and then stay quiet for 59 ticks unless some second reaches 8. Error
            // warnings are checked only when no request warning fires in the same tick.
            if (countSec >= this.tresholdRequestsPerSecond || (countMin >= this.tresholdRequestsPerMinute && this.lastMinuteRequestWarningLockedFor == 0))
            {
                // The lock is re-armed whenever the minute total is over the threshold, even when
                // the per-second check caused the warning.
                if(countMin >= this.tresholdRequestsPerMinute)
                {
                    this.lastMinuteRequestWarningLockedFor = 60;
                }
                // The snapshot reads the slot that just finished, matching countSec.
                this.OnFrequencyWarning(new ApiMonitorEventArgs(MonitorEventType.RequestFrequency, countMin, countSec, this.GetActivitySnapshot(previousInternalSec)));
            }
            else if (exceptionsLastSecond >= this.tresholdErrorsPerSecond || (exceptionsLastMinute >= this.tresholdErrorsPerMinute && this.lastMinuteErrorsWarningLockedFor == 0))
            {
                if (exceptionsLastMinute >= this.tresholdErrorsPerMinute)
                {
                    this.lastMinuteErrorsWarningLockedFor = 60;
                }
                this.OnFrequencyWarning(new ApiMonitorEventArgs(MonitorEventType.Errors, exceptionsLastMinute, exceptionsLastSecond, this.GetActivitySnapshot(previousInternalSec)));
            }

            // Subtracts this tick's own run time from the next delay, capped at 900 ms so the
            // delay never drops below 100 ms; e.g. a 30 ms tick schedules the next after 970 ms.
            long elapsedMillis = (DateTime.Now.Ticks - start) / TimeSpan.TicksPerMillisecond;
            if (elapsedMillis > 900) { elapsedMillis = 900; }
            Delayed.RunSoonest(this, 1000 - (int)elapsedMillis, SecondsTick);
        }

        /// <summary>
        /// Turns the exception from the base CheckDisposed into true and logs it as an error; any
        /// exception thrown there is treated the same way.
        /// </summary>
        private bool CheckIsDisposed()
        {
            try
            {
                this.CheckDisposed();
                return false;
            }
            catch (Exception ex)
            {
                Log.Error("CheckDisposed failed.", ex: ex);
                return true;
            }
        }

        #endregion internal timeout

        #region dispose

        /// <summary>
        /// Passes this instance, the owner given to RunSoonest, to Delayed.Kill, then disposes the
        /// channel the constructor created; the core's own channels are left alone.
        /// </summary>
        protected override void DoDispose()
        {
            Delayed.Kill(this);
            this.privateFakeChannel.Dispose();
        }

        #endregion dispose

    }
}
