/*
 * Creates authentication, immediate and long-polling channels for a given core, setting each
 * channel's traffic logging from flags fixed when the factory is built.
 */
using Velrovo.UniConnect.Crown.Channels;

namespace Velrovo.UniConnect.Crown
{
    public class ChannelFactory : IChannelFactory
    {
        private readonly bool logAuthentication;
        private readonly bool logImmediate;
        private readonly bool logLongPolling;

        /// <summary>
        /// All flags default to false, so a parameterless factory yields channels with traffic
        /// logging off.
        /// </summary>
        public ChannelFactory(bool logAuthentication = false, bool logImmediate = false, bool logLongPolling = false)
        {
            this.logAuthentication = logAuthentication;
            this.logImmediate = logImmediate;
            this.logLongPolling = logLongPolling;
        }

        /// <summary>
        /// Each create call returns a new channel instance; the factory keeps no reference to it.
        /// </summary>
        public IAuthenticationChannel CreateAuthenticationChannel(IApiCore apiCore)
        {
            return new AuthenticationChannel(apiCore) { logTraffic = this.logAuthentication };
        }

        public ISynchronousChannel CreateImmediateChannel(IApiCore apiCore, string name)
        {
            return new ImmediateChannel(apiCore, name) { logTraffic = this.logImmediate };
        }

        public ILongPollingChannel CreateLongPollingChannel(IApiCore apiCore, string name)
        {
            return new LongPollingChannel(apiCore, name, null) { logTraffic = this.logLongPolling };
        }
    }
}
