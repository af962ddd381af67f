/*
 * Internal value type exposing a Bluetooth device's name, address and connection flag through
 * IBluetoothDevice.
 */
namespace ObmeVia
{
  struct BluetoothDevice : IBluetoothDevice
  {
    public string Name { get; set; }
    public MacAddress BluetoothAddress { get; set; }
    public bool IsConnected { get; set; }
  }
}
