namespace ObmeVia
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// CallbackFunction for LeftEarbudFunc event
  /// </summary>
  /// <param name="deviceId">The device id that triggered the registered event.</param>
  /// <param name="value">States whether the connected earbud is in in the left ear</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  internal delegate void LeftEarbudFunc(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool value);
}
