using System;

namespace ObmeVia
{
    /// <summary>
    /// Provides a string describing events when <see cref="DeviceService.DeviceLoggingInput"/>
    /// event is raised when logging is enabled for a device.
    /// </summary>
    public class DeviceLoggingEventArgs : EventArgs
    {
        /// <summary>
        /// The device id
        /// </summary>
        public int DeviceId { get; internal set; }

        /// <summary>
        /// The data
        /// </summary>
        public string Data { get; internal set; }
    }
}
