// Stand-in for the host's Citrix virtual channel library: the event and exception types its callers use.
namespace Velrovo.UniConnect.Citrix;

public class PacketEventArgs(ulong messageId, byte[] packet) : EventArgs
{
    public ulong MessageId { get; } = messageId;
    public byte[] Packet { get; } = packet;
}

public class TimeoutEventArgs(ulong messageId) : EventArgs
{
    public ulong MessageId { get; } = messageId;
}

/// <summary>Same order and values as the logging levels (Debug 0 … Error 3).</summary>
public enum CitrixEventLevel
{
    Debug,
    Info,
    Warn,
    Error
}

public class CitrixEventArgs(CitrixEventLevel level, string message) : EventArgs
{
    public CitrixEventLevel Level { get; } = level;
    public string Message { get; } = message;
}

public class VirtualChannelException(int errorCode, string message) : Exception(message)
{
    public int ErrorCode { get; } = errorCode;
}
