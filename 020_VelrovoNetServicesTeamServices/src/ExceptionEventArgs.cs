/*
 * Event arguments that carry one exception, set in the constructor and read-only afterwards.
 */
using System;

namespace Velrovo.Net.Services.TeamServices
{
    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
