using System;

namespace ObmeVia
{
    /// <summary>
    /// Provides information when <see cref="IDeviceService.DeviceRemoved"/> event is invoked.
    /// </summary>
    /// <seealso cref="EventArgs" />
    public class DeviceRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the device that was removed.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public IDevice Device { get; set; }
    }
}
