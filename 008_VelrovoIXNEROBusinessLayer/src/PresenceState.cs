namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// A person's presence as the windows show it.
/// </summary>
public enum PresenceState
{
    Unknown,
    NoPresence,
    Offline,
    Online,
    Available,
    FreeForCalls,
    Active,
    Away,
    Idle,
    Unavailable,
    InCall,
    InMeeting,
    Focusing,
    Dnd,
    SoftDnd,
    BusyDnd,
    Zoom,
}

/// <summary>
/// The own do-not-disturb state; the names match Const.Strings.Dnd.
/// </summary>
public enum DndState
{
    NoDnd,
    SoftDnd,
    PersonDnd,
}
