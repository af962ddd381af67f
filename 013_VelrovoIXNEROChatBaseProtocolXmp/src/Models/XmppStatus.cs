using Sharp.Xmpp.Im;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Mappers;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Models;

/// <summary> Xmpp status </summary>
public class XmppStatus : IStatus
{
    /// <summary> Initializes a new instance of the <see cref="XmppStatus"/> class. </summary>
    /// <param name="status">Xmpp status</param>
    public XmppStatus(Status status)
    {
        // The status is not checked for null, so reading Availability or Message on a null status
        // throws.
        Status = status;
    }

    /// <summary> Gets the underlying object </summary>
    internal Status Status { get; }

    /// <summary> Gets the availability of the client </summary>
    public Available Availability => StatusMapper.MapToGenericAvailability(Status.Availability);

    /// <summary> Gets an additional client specific status message reflecting the client activity </summary>
    public string Message => Status.Message;
}
