/*
 * Carries one API error report: the type that raised it, the calling member, a message and an
 * optional exception, all fixed at construction.
 */
using System;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Crown
{
    public class ApiErrorEventArgs : EventArgs
    {
        public Type ErrorSource { get; private set; }
        public string ErrorCausedBy { get; private set; }
        public string ErrorMessage { get; private set; }
        public Exception Exception { get; private set; }

        public ApiErrorEventArgs(Type source, string causedBy, string message, Exception exception = null)
        {
            // Source, causedBy and message are checked before anything is assigned; only exception
            // may be null.
            Validate.IsNotNull("source", source);
            Validate.IsNotNullOrEmpty("causedBy", causedBy);
            Validate.IsNotNullOrEmpty("message", message);

            this.ErrorSource = source;
            this.ErrorCausedBy = causedBy;
            this.ErrorMessage = message;
            this.Exception = exception;
        }
    }
}
