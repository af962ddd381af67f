/*
 * Process-wide registry that routes error reports to the ApiCore they belong to: cores register
 * themselves, and code holding only an IApiCore reference raises errors through the singleton,
 * which looks up the matching core and forwards the report to that core's RaiseError.
 */
using System;
using System.Collections.Generic;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using System.Runtime.CompilerServices;

namespace Velrovo.UniConnect.Crown
{
    public class ApiErrorReporter
    {
        /// <summary>
        /// Lazy builds the single instance on first access to Instance and, by default, does so
        /// thread-safely.
        /// </summary>
        private static readonly Lazy<ApiErrorReporter> instance = new Lazy<ApiErrorReporter>(() => new ApiErrorReporter());
        public static ApiErrorReporter Instance { get { return instance.Value; } }

        private readonly Dictionary<IApiCore, ApiCore> apiCores = new Dictionary<IApiCore, ApiCore>();

        internal void RegisterApiCore(ApiCore apiCore)
        {
            lock (this.apiCores)
            {
                // Indexer assignment, so registering the same core again overwrites its entry
                // instead of throwing.
                this.apiCores[apiCore] = apiCore;
            }
        }

        /// <summary>
        /// causedBy defaults to the calling member's name through CallerMemberName; a core that was
        /// never registered is ignored, and the lookup happens under the lock while the forwarding
        /// call runs after the lock is released.
        /// </summary>
        internal void RaiseError(IApiCore apicore, Type source, string message, Exception exception, [CallerMemberName] string causedBy = "")
        {
            ApiCore apiCore = null;
            lock (this.apiCores)
            {
                if (this.apiCores.ContainsKey(apicore))
                {
                    apiCore = this.apiCores[apicore];
                }
            }
            if (apiCore != null)
            {
                apiCore.RaiseError(source, message, exception, causedBy);
            }
        }

        /// <summary>
        /// Same lookup as the other overload, but also passes the state the core should move to.
        /// </summary>
        internal void RaiseError(IApiCore apicore, Type source, string message, Exception exception, CoreState newCoreState, [CallerMemberName] string causedBy = "")
        {
            ApiCore apiCore = null;
            lock (this.apiCores)
            {
                if (this.apiCores.ContainsKey(apicore))
                {
                    apiCore = this.apiCores[apicore];
                }
            }
            if (apiCore != null)
            {
                apiCore.RaiseError(source, message, exception, newCoreState, causedBy);
            }
        }
    }
}
