namespace Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;

/// <summary>
/// The EventArgs class for the ActivityChangedByProtocol event.
/// </summary>
[Serializable]
public class ActivityChangedByProtocolEventArgs
{
    /// <summary>
    /// The Id to which the activity is changed if the activity has been changed for someone else other than the account to which the app is connected, otherwise null. 
    /// </summary>
    public string? Id { get; set; }
    /// <summary>
    /// Contains protocol specific information about the activity changed event.
    /// </summary>
    public object? ProtocolSpecificArgs { get; set; }
}
