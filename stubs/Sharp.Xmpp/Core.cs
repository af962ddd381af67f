// Replacement for Sharp.Xmpp.Core (the library is not served by NuGet).
using System;

namespace Sharp.Xmpp.Core
{
    public class ErrorEventArgs(Exception exception) : EventArgs
    {
        public Exception Exception { get; } = exception;
    }
}
