using System.Linq;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// A search result as the windows show it. The search engines create it through their result
/// type, so every engine's hits are contacts.
/// </summary>
public class Contact : SearchResult, IPerson
{
    public long? CrownId { get; set; }

    /// <summary>
    /// First and last name; the company for a contact without a name.
    /// </summary>
    public string DisplayName
    {
        get
        {
            var name = string.Join(" ", new[] { FirstName, LastName }.Where(n => !string.IsNullOrWhiteSpace(n)));
            return name != "" ? name : CompanyName ?? "";
        }
    }

    public string DisplayLine2 => PhoneNumber;

    public bool IsCallReminderSet { get; set; }

    public bool IsInvitable => !string.IsNullOrEmpty(JID);

    public PresenceState Presence { get; set; } = PresenceState.Unknown;

    public bool HidePresence { get; set; }
}
