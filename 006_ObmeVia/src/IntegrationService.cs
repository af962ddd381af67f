/*
 * Tracks one client's connection to the native application and tells the native side whether the
 * softphone is ready. ConnectClient validates its arguments, calls the native connect and, on
 * success, records the caller's id. DisconnectClient tears the connection down only for that same
 * id. The connected flag and myId are the shared state. ClientState is a write-only bridge to
 * SetSoftphoneReady.
 */
using System;

namespace ObmeVia
{
    class IntegrationService : IIntegrationService
    {
        /// <summary>
        /// Guid.Empty means no client is connected; otherwise it holds the id passed to a
        /// successful ConnectClient.
        /// </summary>
        private Guid myId;
        private bool connected;
        private bool hasAudioInputDeviceNameBeenSet;
        private bool hasAudioOutputDeviceNameBeenSet;
        private bool hasCallControlDeviceNameBeenSet;

        public ClientStateId ClientState
        {
            set
            {
                try
                {
                    // ReadyForTelephony maps to true and every other state maps to false. Native
                    // exceptions are swallowed, so a failed update is silent.
                    Helpers.NativeProvider.SetSoftphoneReady(value == ClientStateId.ReadyForTelephony);
                }
                catch (Exception)
                {
                }
            }
        }
        public string AudioInputDeviceName
        {
            set
            {
                // The not-supported status always throws, so setting this name, or either of the
                // two names below, raises an Exception with the not-supported message on every
                // call.
                Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);

                if (!connected)
                {
                    return;
                }

                try
                {
                    if (!hasAudioInputDeviceNameBeenSet)
                    {
                        hasAudioInputDeviceNameBeenSet = true;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        public string AudioOutputDeviceName
        {
            set
            {
                Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);

                if (!connected)
                {
                    return;
                }

                try
                {
                    if (!hasAudioOutputDeviceNameBeenSet)
                    {
                        hasAudioOutputDeviceNameBeenSet = true;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        public string CallControlDeviceName
        {
            set
            {
                Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);

                if (!connected)
                {
                    return;
                }

                try
                {
                    if (!hasCallControlDeviceNameBeenSet)
                    {
                        hasCallControlDeviceNameBeenSet = true;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public bool IsInFocus
        {
            get 
            {
                // Queries the native side on each read; nothing is cached.
                return Helpers.NativeProvider.IsSoftphoneInFocus();
            }
        }

        public event EventHandler FocusChanged;
        
        internal IntegrationService()
        {           
            myId = Guid.Empty; //Id for NOT connected
        }

        /// <summary>
        /// Checks run in order: empty id, null or empty name, null version, then already connected.
        /// The first failure throws, and nothing is sent to the native side.
        /// </summary>
        public bool ConnectClient(Guid id, string clientName, Version clientVersion)
        {
            if (id.Equals(Guid.Empty))
            {
                throw new ArgumentException("Invalid GUID", "id");
            }
            if (String.IsNullOrEmpty(clientName))
            {
                throw new ArgumentException("Client name must be specified", "ClientName");
            }
            if (clientVersion == null)
            {
                throw new ArgumentNullException("ClientVersion", "Client version cannot be null");
            }
            if (connected)
            {
                throw new InvalidOperationException("Client is already connected");
            }

            // The id is passed in the default hyphenated 36-character form. Only the name and id
            // reach the native call; clientVersion is only checked for null.
            connected = Helpers.NativeProvider.ConnectToFenlarioApplication(id.ToString(), clientName);

            if (connected)
            {
                myId = id;
                ClientState = ClientStateId.ReadyForTelephony;
            }
            else
            {
                // On failure myId keeps Guid.Empty and false is returned, so the caller may try
                // again.
                ClientState = ClientStateId.NotReadyForTelephony;
            }

            return connected;
        }

        public void DisconnectClient(Guid id)
        {
            // Check if id is the right one ... if so disconnect
            if (id == myId)
            {

                // Disconnect native API
                Helpers.NativeProvider.DisconnectFromFenlarioApplication();
                ClientState = ClientStateId.NotReadyForTelephony;
                connected = false;
                myId = Guid.Empty;
                // Unlike the ClientState setter above, this direct call is not wrapped, so an
                // exception from it reaches the caller after the state has already been reset.
                Helpers.NativeProvider.SetSoftphoneReady(false);

            }
        }

    }
}
