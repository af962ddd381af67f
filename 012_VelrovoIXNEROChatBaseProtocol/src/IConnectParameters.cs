namespace Velrovo.IXNERO.ChatBase.Protocol;

/// <summary>
/// Represents connection parameters supplied during establishing connection.
/// </summary>
public interface IConnectParameters
{
    /// <summary>
    /// Specifies if the Chat messages processing must be suppressed by a client. 
    /// </summary>
    bool SuppressMessaging { get; }
}
