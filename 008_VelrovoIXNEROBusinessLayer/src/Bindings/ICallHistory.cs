using System;
using System.Collections.Generic;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

public interface ICallHistory
{
    event EventHandler<ListEventArgs<ICallHistoryEntry>> VoiceMailsChanged;
    /// <summary>
    /// The shown call history changed: rebuilt (Flags 0, e.g. after the all/missed/own-route
    /// switch) or new entries (else).
    /// </summary>
    event EventHandler<ListEventArgs<ICallHistoryEntry>> CallHistoryChanged;
    /// <summary>
    /// The call history as the current all/missed/own-route switch shows it, newest first.
    /// </summary>
    IEnumerable<ICallHistoryEntry> GetCallHistory();
    /// <summary>
    /// The entries of the calls with any of the numbers.
    /// </summary>
    List<ICallHistoryEntry> GetEntriesForContact(List<string> phoneNumbers);
    IEnumerable<ICallHistoryEntry> GetVoiceMails();
}

public class ListEventArgs<T> : EventArgs
{
    /// <summary>
    /// 0 when the list was rebuilt; otherwise the sort order of the items.
    /// </summary>
    public int Flags { get; }
    public IEnumerable<T> ItemList { get; }

    public ListEventArgs(IEnumerable<T> itemList, int flags = 0)
    {
        ItemList = itemList;
        Flags = flags;
    }
}

public interface ICallHistoryEntry
{
    Identity Identity { get; }
    string CrownCallId { get; }
    string OtherCallId { get; }
    DateTime StartTimeTS { get; }
    string StartTimeString { get; }
    string EndTimeString { get; }
    int CallDuration { get; }
    bool IsIncoming { get; }
    bool IsMissed { get; }
    bool HasNotes { get; }
    bool ShowHeader { get; set; }
    string AllNames { get; }
    string RouteName { get; }
    List<IPerson> CallContacts { get; }
    /// <summary>
    /// The other side of the call; null for an entry that holds several calls.
    /// </summary>
    IPerson RemotePerson { get; }
    long VoiceBoxMessageId { get; }
    long DeviceId { get; }
    object Clone();
}
