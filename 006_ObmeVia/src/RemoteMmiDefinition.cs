/*
 * Describes one remote MMI: its type, the masks of priorities, LED sequences and inputs it
 * accepts, and the colour channels its output supports.
 */
using System;
using System.Runtime.InteropServices;

namespace ObmeVia;

[StructLayout(LayoutKind.Sequential)]
internal struct RemoteMmiDefinition
{
    public RemoteMmiType Type;
    public RemoteMmiPriority PriorityMask;
    public RemoteMmiSequence SequenceMask;
    public RemoteMmiInput InputMask;
    public RemoteMmiOutput Output;
}
