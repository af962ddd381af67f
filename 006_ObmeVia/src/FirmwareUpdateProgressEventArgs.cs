/*
 * Event data for firmware update progress: device id, event type, status, percentage and message,
 * all assigned within this assembly.
 */
using System;

namespace ObmeVia
{
    public class FirmwareUpdateProgressEventArgs : EventArgs
    {
        public int DeviceId { get; internal set; }
        public FirmwareEventType Type { get; internal set; }
        public FirmwareEventStatus Status { get; internal set; }
        public int Percentage { get; internal set; }
        public string Message { get; internal set; }
    }
}
