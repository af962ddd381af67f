namespace Velrovo.IXNERO.ChatBase.Abstractions.Models
{
    /// <summary>
    /// Availability of a contact. The protocol names (None, Chat, Dnd, Xa) share the values of the
    /// generic ones, so both kinds compare equal in CumulatedAvailability.
    /// </summary>
    public enum Available
    {
        Unknown,
        Offline,
        Online,
        Away,
        ExtendedAway,
        DoNotDisturb,
        Free2Chat,
        None = Offline,
        Available = Online,
        Chat = Free2Chat,
        Dnd = DoNotDisturb,
        Xa = ExtendedAway
    }

    /// <summary>
    /// Chat state (typing notification). The UI names share the values of the protocol states.
    /// </summary>
    public enum ChatState
    {
        Active,
        Composing,
        Paused,
        Inactive,
        Gone,
        OpenChat = Active,
        TypingText = Composing,
        StoppedTyping = Paused,
        CloseChat = Gone
    }

    public enum FileTransferState
    {
        None
    }

    /// <summary>
    /// Presence reported by the host application instead of the chat server.
    /// </summary>
    public enum ExternalPresenceStates
    {
        None
    }
}
