/*
 * Keeps the note text for the operator's current call in step with two events from the active-call
 * manager. When a call becomes active, its id is stored. When a call-notes event arrives, the
 * call's journal and its details replace the note text. When the active call ends, any non-empty
 * note is saved and then the call state is reset.
 */
using System.Collections.Concurrent;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.IXNERO.UI.ViewModels;

public class OperatorCallNotesViewModel : BindableBase
{
    private string callNote;

    private bool hasCall;

    private string callId;

    private CallJournal? callJournal;

    private readonly ICallNotesManager callNotesManager;

    public string CallNote
    {
        get
        {
            return callNote;
        }

        set
        {
            callNote = value;
            OnPropertyChanged("CallNote");
            // HasText is derived from CallNote, so bindings to it must be told whenever the note
            // changes.
            OnPropertyChanged("HasText");
        }
    }

    public bool HasText => !string.IsNullOrEmpty(CallNote);

    public bool HasCall
    {
        get
        {
            return hasCall;
        }

        set
        {
            hasCall = value;
            OnPropertyChanged("HasCall");
            // Losing the call empties the note, which also raises HasText.
            if (!value)
            {
                CallNote = "";                
            }
        }
    }

    public OperatorCallNotesViewModel(ICallNotesManager callNotesManager, IActiveCallManager activeCallManager)
    {
        this.callNotesManager = callNotesManager;
        activeCallManager.CallHasNotes += ActiveCallManager_CallHasNotes;
        activeCallManager.ActiveCall += ActiveCallManager_ActiveCall;
    }

    private void ActiveCallManager_ActiveCall(object sender, ItemEventArgs<Call?> e)
    {
        if (e.Item == null)
        {
            if (!string.IsNullOrEmpty(callId))
            {
                // This must run before HasCall is set to false, because that clears CallNote and
                // SaveNote skips empty notes.
                SaveNote();
            }

            callJournal = null;
            HasCall = false;
            callId = "";
        }
        else
        {
            HasCall = true;
            callId = e.Item.CallId;
        }
    }

    private void ActiveCallManager_CallHasNotes(object sender, ItemEventArgs<Call> e)
    {
        callJournal = e.Item.CallJournal;
        CallNote = e.Item.CallJournal.Details;
    }

    public void SaveNote()
    {
        if (!string.IsNullOrEmpty(CallNote)) {
            // Uses the loaded journal's call id when there is one, otherwise the stored active
            // call id with a null journal id.
            callNotesManager.SaveCallNotes(callJournal?.CallId ?? callId,callJournal?.CallJournalId, CallNote);
        }
    }
}
