using System;

namespace ObmeVia
{
    /// <summary>
    /// Provides information when <see cref="IDeviceService.DeviceAdded"/> event is invoked.
    /// </summary>
    public class DeviceAddedEventArgs : EventArgs
    {
        /// <summary>
        /// The device that was added.
        /// </summary>
        public IDevice Device { get; set; }
    }
}
