/*
 * Sequential mirror of the native device record. Its text fields arrive as IntPtr, so the caller
 * must convert them, and the whole record is handed back through INativeProvider.FreeDeviceInfo.
 */
namespace ObmeVia
{
  using System;
  using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
  internal struct FenlarioDeviceInfo
  {
    public ushort DeviceId;
    public ushort ProductId;
    public ushort VendorId;
    public IntPtr DeviceName;
    public IntPtr UsbDevicePath;
    public IntPtr ParentInstanceId;
    public ErrorStatus ErrorStatus;
    /// <summary>
    /// I1 marshals the flag as a single byte, which matches a native one-byte bool rather than the
    /// default four-byte BOOL.
    /// </summary>
    [MarshalAs(UnmanagedType.I1)]
    public bool IsDongleDevice;
    public IntPtr DongleName;
    public IntPtr VariantType;
    public IntPtr ElectronicSerialNumber;
    [MarshalAs(UnmanagedType.I1)]
    public bool IsInFirmwareUpdateMode;
    public DeviceConnectionType DeviceConnectionType;
    public UInt32 ConnectionId;
    public UInt16 ParentDeviceId;
  }
}
