/*
 * Event data carrying a device id and a boolean value for the left earbud.
 */
using System;

namespace ObmeVia
{
    public class LeftEarbudStatusEventArgs : EventArgs
    {
        public int DeviceId { get; internal set; }
        public bool Value { get; internal set; }
    }
}
