/*
 * Event data wrapping a single string of log output.
 */
using System;

namespace ObmeVia
{
    public class LoggingEventArgs : EventArgs
    {
        public string Data { get; internal set; }
    }
}
