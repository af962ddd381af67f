/*
 * Synchronous channel named "Authentication" whose Start skips the ApiCore.ChannelsCanStart check,
 * so it can run before the core lets other channels start.
 */
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.Channels
{
    internal class AuthenticationChannel : SynchronousChannel, IAuthenticationChannel
    {
        public AuthenticationChannel(IApiCore core) : base(core, "Authentication")
        {
 
        }

        public override void Start()
        {
            LogStateChange(ChannelState.Running);

            lock (locker)
            {
                CheckDisposed();
                PerformStartWithoutChecks();
            }
        }


        /// <summary>
        /// Forwards unchanged to the base processing.
        /// </summary>
        protected override void ProcessRequest(ApiRequest request)
        {
            base.ProcessRequest(request);
        }
    }
}
