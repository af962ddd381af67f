using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// The own active calls as the phone-system server lists them.
/// </summary>
public interface IActiveCallManager
{
    /// <summary>
    /// The own call that is active now; a null item when it ended.
    /// </summary>
    event ItemEventHandler<Call> ActiveCall;
    /// <summary>
    /// A call whose call journal holds notes.
    /// </summary>
    event ItemEventHandler<Call> CallHasNotes;
    void PickupCall(string callId);
    void ForwardCall(string callId, string phoneNumber);
    void HangupCall(string callId);
}

public interface ICallNotesManager
{
    void SaveCallNotes(string callId, string callJournalId, string note);
}
