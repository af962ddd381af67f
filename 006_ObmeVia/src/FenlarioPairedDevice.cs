/*
 * Sequential layout of one paired Bluetooth device, with its name, an inline six-byte address and
 * its connection flag.
 */
using System;
using System.Runtime.InteropServices;

namespace ObmeVia
{
  [StructLayout(LayoutKind.Sequential)]
  internal struct FenlarioPairedDevice
  {
    public string DeviceName;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public Byte[] DeviceBTAddr;

    [MarshalAs(UnmanagedType.I1)]
    public bool IsConnected;
  }
}
