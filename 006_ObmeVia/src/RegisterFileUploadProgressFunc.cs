/*
 * Callback that native code calls with a device id, an upload status and a percentage. It is
 * registered through RegisterFileUploadProgress.
 */
namespace ObmeVia
{
  using System.Runtime.InteropServices;

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  internal delegate void RegisterFileUploadProgressFunc(ushort deviceId, UploadEventStatus status, ushort percentage);
}
