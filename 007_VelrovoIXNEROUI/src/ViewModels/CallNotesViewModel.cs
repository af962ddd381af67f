using System;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// The notes of a call of the history: saved to the call's journal on the phone system, or sent
/// as a notes mail.
/// </summary>
public class CallNotesViewModel : BindableBase
{
    private readonly Identity identity;
    private readonly ICallHistoryEntry entry;
    private string note = "";

    public event EventHandler RequestClose;

    public string Title => entry.AllNames + " " + entry.StartTimeString;

    public string Note
    {
        get => note;
        set
        {
            note = value ?? "";
            OnPropertyChanged(nameof(Note));
            SaveCommand.RaiseCanExecuteChanged();
            SendCommand.RaiseCanExecuteChanged();
        }
    }

    public RelayCommand SaveCommand { get; }
    public RelayCommand SendCommand { get; }

    public CallNotesViewModel(Identity identity, ICallHistoryEntry entry)
    {
        this.identity = identity;
        this.entry = entry;
        SaveCommand = new RelayCommand(Save, () => Note.Length > 0);
        SendCommand = new RelayCommand(Send, () => Note.Length > 0);
    }

    private void Save()
    {
        identity.SaveCallNotes(entry.CrownCallId, null, Note);
        RequestClose?.Invoke(this, EventArgs.Empty);
    }

    private void Send()
    {
        new MailGenerator().GenerateCallNotesMail(identity, new CallJournal { CallId = entry.CrownCallId, Details = Note }, entry);
        RequestClose?.Invoke(this, EventArgs.Empty);
    }
}
