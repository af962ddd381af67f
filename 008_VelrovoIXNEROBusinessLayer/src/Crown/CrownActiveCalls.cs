using System;
using System.Linq;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.BusinessLayer.Crown;

/// <summary>
/// The logged-in person's calls as the phone-system server lists them: which one is active (a
/// connected one before a ringing one), its call notes, and the commands on a phone-system call
/// (pick up, forward, hang up, save notes).
/// </summary>
public sealed class CrownActiveCalls : IActiveCallManager, ICallNotesManager, IDisposable
{
    private const string CONNECTED_STATUS = "Connected";

    private readonly CrownLists lists;
    private readonly object locker = new();
    private string activeCallId;
    private string notifiedNotes;

    public event ItemEventHandler<Call> ActiveCall;
    public event ItemEventHandler<Call> CallHasNotes;

    public CrownActiveCalls(CrownLists lists)
    {
        this.lists = lists;
        lists.ListChanged += Lists_ListChanged;
    }

    private void Lists_ListChanged(object sender, ItemEventArgs<TimecodedList> e)
    {
        if (e.Item is not ActiveCallsList calls)
        {
            return;
        }
        var call = calls.Calls.FirstOrDefault(c => c.Status == CONNECTED_STATUS) ?? calls.Calls.FirstOrDefault();
        var notes = call?.CallJournal?.Details ?? "";
        bool activeChanged, notesChanged;
        lock (locker)
        {
            activeChanged = call?.CallId != activeCallId;
            if (activeChanged)
            {
                notifiedNotes = "";
            }
            notesChanged = notes != "" && notes != notifiedNotes;
            activeCallId = call?.CallId;
            notifiedNotes = notes;
        }
        if (activeChanged)
        {
            ActiveCall?.Invoke(this, new ItemEventArgs<Call>(call));
        }
        if (notesChanged)
        {
            CallHasNotes?.Invoke(this, new ItemEventArgs<Call>(call));
        }
    }

    public void PickupCall(string callId)
    {
        Log.Info($"Picking up call: id=\"{callId}\";", tag: Tag.Crown);
        var device = lists.OwnDeviceId;
        lists.SendOk(new PickupCallRequest(new PickupCallParam { CallId = callId, PersonId = lists.PersonId, DeviceIds = device == null ? null : new DeviceIds(device.Value) }));
    }

    public void ForwardCall(string callId, string phoneNumber)
    {
        Log.Info($"Forwarding call: id=\"{callId}\"; number=\"{phoneNumber}\";", tag: Tag.Crown);
        lists.SendOk(new ForwardCallRequest(new ForwardCallParam { CallId = callId, TargetNumber = phoneNumber }));
    }

    public void HangupCall(string callId)
    {
        Log.Info($"Hanging up call: id=\"{callId}\";", tag: Tag.Crown);
        lists.SendOk(new TerminateCallRequest(new TerminateCallParam { CallId = callId }));
    }

    /// <summary>
    /// Writes the note into the call's journal (a new one when no journal id is given).
    /// </summary>
    public void SaveCallNotes(string callId, string callJournalId, string note)
    {
        Log.Info($"Saving call notes: call=\"{callId}\"; journal=\"{callJournalId}\";", tag: Tag.Crown);
        var journal = new CallJournal { CallId = callId ?? "", CallJournalId = callJournalId ?? "", Details = note ?? "" };
        lists.SendOk(new ChangeCallJournalRequest(new ChangeCallJournalParam { CallJournalChanges = { new CallJournalParam { CallJournal = journal } } }));
    }

    public void Dispose()
    {
        lists.ListChanged -= Lists_ListChanged;
    }
}
