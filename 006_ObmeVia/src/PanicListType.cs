/*
 * Native panic list header, where EntriesNo counts the records behind the PanicList pointer.
 */
namespace ObmeVia
{
  using System;
  using System.Runtime.InteropServices;

  [StructLayout(LayoutKind.Sequential)]
  internal struct PanicListType
  {
    public int EntriesNo;
    public IntPtr PanicList;
  }
}
