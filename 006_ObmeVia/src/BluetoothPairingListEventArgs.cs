/*
 * Event data listing the Bluetooth devices available to a device, along with the state of the
 * search.
 */
using System;
using System.Collections.Generic;

namespace ObmeVia
{
  public class BluetoothPairingListEventArgs : EventArgs
  {
    public int DeviceId { get; internal set; }

    public List<IBluetoothDevice> AvailableDevices { get; internal set; }

    public DeviceSearchStatus SearchStatus { get; internal set; }
  }
}
