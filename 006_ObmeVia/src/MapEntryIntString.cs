/*
 * One int-keyed entry of a native map, whose value marshals as a native string.
 */
using System.Runtime.InteropServices;

namespace ObmeVia;

[StructLayout(LayoutKind.Sequential)]
internal struct MapEntryIntString
{
    public int key;
    public string value;
}
