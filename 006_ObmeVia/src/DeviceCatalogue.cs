/*
 * Holds device-catalogue settings that DeviceService copies into a native parameter struct, and
 * turns native data-updated callbacks into a managed event. The constructor stores the private
 * handler in DeviceDataUpdatedDelegate, which DeviceService passes as the callback pointer, and
 * this field keeps that delegate referenced while the catalogue lives.
 */
using System;
using System.Threading.Tasks;

namespace ObmeVia
{
    public class DeviceCatalogue : IDeviceCatalogue
    {
        internal DeviceDataUpdatedFunc DeviceDataUpdatedDelegate;

        public DeviceCatalogue()
        {
            DeviceDataUpdatedDelegate = DeviceDataUpdatedEvent;
        }

        /// <inheritdoc/>
        public event EventHandler<DeviceDataUpdatedEventArgs> OnDeviceDataUpdated;

        /// <inheritdoc/>
        public string PreloadZipFile { get; set; }

        /// <inheritdoc/>
        public uint DelayInSecondsBeforeStartingRefresh { get; set; }

        /// <inheritdoc/>
        public bool RefreshAtConnect { get; set; }

        /// <inheritdoc/>
        public bool RefreshAtStartup { get; set; }

        /// <inheritdoc/>
        public int RefreshScope { get; set; }
        
        /// <inheritdoc/>
        public bool FetchDataForUnknownDevicesInTheBackground { get; set; }

        /// <summary>
        /// Native code calls this with the updated device id. With no subscribers nothing is
        /// raised, and the ushort id is widened to int in the args.
        /// </summary>
        private void DeviceDataUpdatedEvent(ushort deviceId)
        {
            // The event is raised on a thread-pool task so the native callback thread does not wait on
            // subscribers.
            var handler = OnDeviceDataUpdated;
            if (handler != null)
            {
                var args = new DeviceDataUpdatedEventArgs()
                {
                    DeviceId = deviceId
                };
                Task.Run(() => handler(this, args));
            }
        }
    }
}
