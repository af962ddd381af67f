using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// One row of the call history: a call, or calls merged into one, with the contacts on the other
/// side.
/// </summary>
public class CallHistoryEntry : ICallHistoryEntry
{
    public Identity Identity { get; set; }
    public string CrownCallId { get; set; } = "";
    public string OtherCallId { get; set; } = "";
    public DateTime StartTimeTS { get; set; }
    public DateTime EndTimeTS { get; set; }
    public string StartTimeString => StartTimeTS.ToString("dd.MM.yyyy HH:mm:ss");
    public string EndTimeString => EndTimeTS.ToString("dd.MM.yyyy HH:mm:ss");
    public int CallDuration { get; set; }
    public bool IsIncoming { get; set; }
    public bool IsMissed { get; set; }
    public bool HasNotes { get; set; }
    public bool ShowHeader { get; set; }
    public string RouteName { get; set; } = "";
    /// <summary>
    /// The call went over one of the person's own routes (not a group's).
    /// </summary>
    public bool IsOwnRoute { get; set; }
    public long VoiceBoxMessageId { get; set; }
    /// <summary>
    /// The device that holds the voice mail (the answering machine), else the own device of the call.
    /// </summary>
    public long DeviceId { get; set; }
    public List<IPerson> CallContacts { get; set; } = new();
    /// <summary>
    /// The contacts' names, or their numbers where no name is known.
    /// </summary>
    public string AllNames => string.Join(", ", CallContacts.Select(c => string.IsNullOrWhiteSpace(c.DisplayName) ? c.DisplayLine2 : c.DisplayName));
    public IPerson RemotePerson => CallContacts.Count == 1 ? CallContacts[0] : null;

    /// <summary>
    /// Drops the call at the index from an entry of several calls.
    /// </summary>
    public void DeleteSingleCall(int index)
    {
        CallContacts.RemoveAt(index);
    }

    public object Clone()
    {
        var clone = (CallHistoryEntry)MemberwiseClone();
        clone.CallContacts = new List<IPerson>(CallContacts);
        return clone;
    }
}
