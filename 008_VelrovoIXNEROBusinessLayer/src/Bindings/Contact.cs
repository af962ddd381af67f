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

    /// <summary>
    /// A contact with the fields of an engine's plain search result.
    /// </summary>
    public static Contact From(SearchResult result) => new()
    {
        Id = result.Id,
        JID = result.JID,
        FirstName = result.FirstName,
        LastName = result.LastName,
        CompanyName = result.CompanyName,
        PhoneNumber = result.PhoneNumber,
        FaxNumber = result.FaxNumber,
        MailAddress = result.MailAddress,
        SearchEngineName = result.SearchEngineName,
        ContactSources = result.ContactSources,
        AdditionalInformation = result.AdditionalInformation,
        Avatar = result.Avatar,
    };
}
