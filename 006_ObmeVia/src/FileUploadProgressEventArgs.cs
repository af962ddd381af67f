/*
 * Event data for file upload progress: device, status, percentage and message, all set only inside
 * this assembly.
 */
using System;

namespace ObmeVia
{
    public class FileUploadProgressEventArgs : EventArgs
    {
        public int DeviceId { get; internal set; }
        public UploadEventStatus Status { get; internal set; }
        public int Percentage { get; internal set; }
        public string Message { get; internal set; }
    }
}
