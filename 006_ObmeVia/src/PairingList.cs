namespace ObmeVia
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// CallbackFunction for PairingList event
  /// </summary>
  /// <param name="deviceId">The device id that triggered the registered event.</param>
  /// <param name="paringList">paringList interface</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  internal delegate void PairingList(ushort deviceId, IntPtr paringList);
}
