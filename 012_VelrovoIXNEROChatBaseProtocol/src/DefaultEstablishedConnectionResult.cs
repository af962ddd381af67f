using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol;

/// <summary>
/// Default implementation of established connection information used by Core protocols and IConnectionManager
/// </summary>
public class DefaultEstablishedConnectionResult
{
    /// <summary>
    /// Sets uid of the connection
    /// </summary>
    public string? ConnectionUid { get; set; }

    /// <summary>
    /// Sets status of the connection.
    /// </summary>
    public IStatus? State { get; set; }
}
