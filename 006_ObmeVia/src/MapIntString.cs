/*
 * Native map header holding an entry count and a pointer to the entries.
 */
using System;
using System.Runtime.InteropServices;

namespace ObmeVia;

[StructLayout(LayoutKind.Sequential)]
internal struct MapIntString
{
    public Int32 length;
    public IntPtr entries;
}
