/*
 * Holds one panic code as a fixed 25-byte inline array inside the struct.
 */
namespace ObmeVia
{
  using System.Runtime.InteropServices;

  [StructLayout(LayoutKind.Sequential)]
  internal struct PanicListDevType
  {
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
    public byte[] PanicCode;
  }
}
