/*
 * Colour and LED sequence for a remote MMI output, with each colour channel held as one byte.
 */
using System.Runtime.InteropServices;

namespace ObmeVia;

[StructLayout(LayoutKind.Sequential)]
internal struct RemoteMmiActionOutput
{
    public byte Red;
    public byte Green;
    public byte Blue;
    public RemoteMmiSequence Sequence;
}
