using System.Collections.Generic;
using System.Drawing;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// A contact as the windows show it: a search result, a colleague or the other side of a call.
/// </summary>
public interface IPerson
{
    long? CrownId { get; }
    string DisplayName { get; }
    /// <summary>
    /// The line under the name: the phone number.
    /// </summary>
    string DisplayLine2 { get; }
    string FirstName { get; }
    string LastName { get; }
    string CompanyName { get; }
    string JID { get; }
    bool IsCallReminderSet { get; }
    bool IsInvitable { get; }
    PresenceState Presence { get; }
    List<string> ContactSources { get; }
    Image Avatar { get; }
    bool HidePresence { get; set; }
}
