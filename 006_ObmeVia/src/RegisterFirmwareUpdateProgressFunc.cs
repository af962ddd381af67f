namespace ObmeVia
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// CallbackFunction for firmware update progress event
  /// </summary>
  /// <param name="deviceId">The device id that triggered the registered event</param>
  /// <param name="type">Firmware update type</param>
  /// <param name="status">status = "DownloadFinished" will indicate finish with fimware downloading; status = "DownloadStarted" will indicate download is started and current version and available version are set on Fenlario Device Service; status = "Failed"</param>
  /// <param name="percentage">percentage = 100 will indicate finish with firmware downloading; while percentage &lt; 100 indicate downloaded percentage</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  internal delegate void RegisterFirmwareUpdateProgressFunc(ushort deviceId, FirmwareEventType type, FirmwareEventStatus status, ushort percentage);
}
