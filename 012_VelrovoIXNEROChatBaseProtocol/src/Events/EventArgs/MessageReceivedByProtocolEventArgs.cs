using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;

/// <summary>
/// The EventArgs class for the MessageReceived event.
/// </summary>
[Serializable]
public class MessageReceivedByProtocolEventArgs
{
    /// <summary>
    /// The ID of the user who has sent the received message.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// The message which has been received.
    /// </summary>
    public IMessage Message { get; set; }

    /// <summary>
    /// Tells whether the message was forwarded or not.
    /// </summary>
    public bool IsForwarded { get; set; }
}
