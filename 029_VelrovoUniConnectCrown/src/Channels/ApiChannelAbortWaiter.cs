/*
 * Process-wide registry, created lazily once, that maps each IApiChannel to its ApiChannel, so
 * code holding only the interface can reach the internal abort-waiter methods. Each call looks the
 * channel up under a lock on the dictionary, and channels that were never registered are ignored.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.Channels
{
    internal class ApiChannelAbortWaiter
    {
        /// <summary>
        /// Key and value are the same object; the ApiChannel constructor adds itself, and
        /// registering again overwrites rather than duplicates.
        /// </summary>
        readonly Dictionary<IApiChannel, ApiChannel> knownChannels = new();

        /// <summary>
        /// Lazy defers creation to the first use of Instance and, in its default mode, builds only
        /// one instance across threads.
        /// </summary>
        private static readonly Lazy<ApiChannelAbortWaiter> apiChannelAborter = new Lazy<ApiChannelAbortWaiter>(() => new ApiChannelAbortWaiter());

        public static ApiChannelAbortWaiter Instance
        {
            get
            {
                return apiChannelAborter.Value;
            }
        }

        public void RegisterApiChannel(ApiChannel apiChannel)
        {
            lock (knownChannels)
            {
                knownChannels[apiChannel] = apiChannel;
            }
        }
        /// <summary>
        /// The channel's own method runs while this lock is held; it only sets an event.
        /// </summary>
        public void SignalAbortWaiter(IApiChannel apiChannel) 
        {
            lock (knownChannels)
            {
                if (knownChannels.ContainsKey(apiChannel))
                {
                    knownChannels[apiChannel].SignalAbortWaiter();
                }
            }
        }
        public void ResetAbortWaiter(IApiChannel apiChannel)
        {
            lock (knownChannels)
            {
                if (knownChannels.ContainsKey(apiChannel))
                {
                    knownChannels[apiChannel].ResetAbortWaiter();
                }
            }
        }
        /// <summary>
        /// The 500 ms wait in BlockUntilAborted happens outside this lock, so calls for other
        /// channels are not held back for that time.
        /// </summary>
        public void BlockUntilAborted(IApiChannel apiChannel)
        {
            ApiChannel? channel;
            lock (knownChannels)
            {
                knownChannels.TryGetValue(apiChannel, out channel);
            }
            channel?.BlockUntilAborted();
        }
    }
}
