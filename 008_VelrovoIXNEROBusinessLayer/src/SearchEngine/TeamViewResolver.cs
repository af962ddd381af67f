using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Net.Services.TeamServices;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.IXNERO.BusinessLayer.SearchEngine;

/// <summary>
/// Searches the team of the logged-in identity: colleagues by name and by any of their numbers.
/// A result's Id is the team member's id and its engine name this class's name, so the windows
/// find the team member behind it.
/// </summary>
public class TeamViewResolver : ISearchEngine
{
    private readonly Func<Identity> identity;

    public event EventHandler EngineReady;

    /// <param name="identity">The identity whose team is searched; its team may come and go with logins.</param>
    public TeamViewResolver(Func<Identity> identity)
    {
        this.identity = identity;
    }

    public string EngineName => "Team";

    public bool IsRemoteSearch => false;

    private Team Team => identity()?.TeamService?.GetCurrentTeam();

    /// <summary>
    /// The team is read when searched, so the engine is ready at once.
    /// </summary>
    public void Initialize() => EngineReady?.Invoke(this, EventArgs.Empty);

    public IEnumerable<SearchResult> Search(string searchStrings, Type resultType)
    {
        var parts = (searchStrings ?? "").ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return (Team?.TeamMembers ?? [])
            .Where(m => m.Valid && parts.All(p => $"{m.FirstName} {m.LastName}".ToLower().Contains(p)))
            .Select(m => ToResult(m, m.InternalNumber, resultType))
            .ToList();
    }

    public SearchResult ResolveNumber(string number, string callId, SearchResult result, ref List<string> specialTags)
    {
        var member = Team?.TeamMembers.FirstOrDefault(m => m.Valid && m.Numbers.Keys.Any(n => n == number || PhoneNumberConverter.FormatNumberForCaching(n) == number));
        if (member == null)
        {
            return null;
        }
        return Fill(result ?? new Contact(), member, number);
    }

    public Image GetAvatar(string number, SearchResult result = null)
    {
        var member = result != null && result.SearchEngineName == nameof(TeamViewResolver) ? Team?.FindByMemberId(result.Id) : Team?.FindByPhoneNumber(number);
        if (member?.Avatar == null || member.Avatar.Length == 0)
        {
            return null;
        }
        using var stream = new MemoryStream(member.Avatar);
        using var image = Image.FromStream(stream);
        return new Bitmap(image);
    }

    private SearchResult ToResult(TeamMember member, string number, Type resultType)
    {
        var result = resultType != null ? (SearchResult)Activator.CreateInstance(resultType) : new Contact();
        return Fill(result, member, number);
    }

    private SearchResult Fill(SearchResult result, TeamMember member, string number)
    {
        result.Id = member.TeamMemberId;
        result.FirstName = member.FirstName ?? "";
        result.LastName = member.LastName ?? "";
        result.PhoneNumber = number ?? "";
        result.JID = member.Jid;
        result.SearchEngineName = nameof(TeamViewResolver);
        result.MailAddress = member.Mail.FirstOrDefault() ?? "";
        result.ContactSources = member.Numbers.Select(n => $"{n.Value}: {n.Key}")
            .Concat(member.Mail.Select(m => $"<mail>: {m}"))
            .Concat(string.IsNullOrEmpty(member.CrmTag) ? [] : [member.CrmTag])
            .ToList();
        if (result is Contact contact)
        {
            var owner = identity();
            contact.CrownId = member.PersonId;
            contact.IsCallReminderSet = member.PersonId is long personId && owner != null && owner.HasCallReminder(personId);
            contact.Presence = member.PersonId is long id && owner?.PresenceService != null ? ToPresence(owner.PresenceService.GetPresenceStates(id)) : PresenceState.Unknown;
        }
        return result;
    }

    /// <summary>
    /// The strongest state of a colleague's presence flags, in the windows' order: a call (here
    /// also a ringing phone) before away before do-not-disturb.
    /// </summary>
    private static PresenceState ToPresence(PresenceStates states)
    {
        if (states.HasFlag(PresenceStates.OnThePhone) || states.HasFlag(PresenceStates.Ringing)) return PresenceState.InCall;
        if (states.HasFlag(PresenceStates.Away)) return PresenceState.Away;
        if (states.HasFlag(PresenceStates.Dnd)) return PresenceState.Dnd;
        if (states.HasFlag(PresenceStates.Online)) return PresenceState.Online;
        return PresenceState.Offline;
    }

    public void Shutdown()
    {
    }

    /// <summary>
    /// Set when the search manager unloaded the engine.
    /// </summary>
    internal bool IsDisposed { get; private set; }

    public void Dispose()
    {
        IsDisposed = true;
    }
}
