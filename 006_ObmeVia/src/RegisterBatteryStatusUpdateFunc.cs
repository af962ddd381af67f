using System;
using System.Runtime.InteropServices;

namespace ObmeVia;

/// <summary>
/// CallbackFunction for BatteryStatusUpdateFunc event
/// </summary>
/// <param name="deviceId">The device id that triggered the registered event.</param>
/// <param name="batteryStatus">BatteryStatus interface</param>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void RegisterBatteryStatusUpdateFunc(ushort deviceId, IntPtr batteryStatus);
