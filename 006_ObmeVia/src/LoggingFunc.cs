namespace ObmeVia
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// CallbackFunction for Logging
  /// </summary>
  /// <param name="message">as passed by the callback provider in UTF -8 string format.</param>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  internal delegate void LoggingFunc(IntPtr message);
}
