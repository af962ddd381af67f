namespace ObmeVia
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// This struct has information about key value pairs.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct ListKeyValue
  {
    /// <summary>
    /// Native layout: field order and types must match the native struct exactly or every later
    /// field is read at the wrong offset.
    /// </summary>
    public ushort Key;
    public IntPtr Value;
    public int DependentCount;
    public IntPtr DependencySeting;
  }
}
