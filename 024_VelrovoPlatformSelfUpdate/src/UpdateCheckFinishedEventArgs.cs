/*
 * Event data for a finished update check: the result and an optional exception, both fixed at
 * construction, plus a ToString for logging.
 */
using System;

namespace Velrovo.Platform.SelfUpdate
{
    public class UpdateCheckFinishedEventArgs : EventArgs
    {
        public UpdateCheckFinishedEventArgs(UpdateCheckResult result, Exception exception = null)
        {
            this.Result = result;
            this.Exception = exception;
        }

        public UpdateCheckResult Result
        {
            get;
            private set;
        }

        public Exception Exception
        {
            get;
            private set;
        }

        public override string ToString()
        {
            return $"{this.GetType().Name}: result=\"{this.Result}\"; exception=\"{this.Exception}\";";
        }
    }
}
