/*
 * WebClient whose requests time out after a settable number of milliseconds, 30 seconds unless
 * changed.
 */
using System.Net;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Web
{
    public class UcWebClient : WebClient
    {
        #region Accessors

        public int TimeoutMillis { get; set; } = 30 * 1000; // 30 seconds default

        #endregion

        #region Private methods 

        /// <summary>
        /// WebClient creates each request through this hook, so every request gets the timeout that
        /// is current at that moment.
        /// </summary>
        protected override WebRequest GetWebRequest(System.Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null) { request.Timeout = TimeoutMillis; }

            return request;
        }

        #endregion

        public UcWebClient() { }

        public UcWebClient(int timeoutMillis)
        {
            // Only 1000 to 60000 ms is accepted here; the property setter has no check.
            Validate.IsInRange(nameof(timeoutMillis), timeoutMillis, 1000, 60000, ".ctor");

            TimeoutMillis = timeoutMillis;
        }
    }
}
