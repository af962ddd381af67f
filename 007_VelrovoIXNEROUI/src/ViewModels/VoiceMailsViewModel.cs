/*
 * Keeps an observable list of voice-mail item view models in step with call history. The
 * constructor fills it once, and each VoiceMailsChanged event then either replaces the list or
 * adds new entries at the top. Each item removes itself when it raises ItemDeleted. Every change
 * takes voiceMailsLock, which WPF bindings also use through collection synchronization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;

namespace Velrovo.IXNERO.UI.ViewModels;

public class VoiceMailsViewModel : BindableBase
{
    public ObservableCollection<VoiceBoxItemViewModel> VoiceMails { get; private set; } = [];

    private readonly object voiceMailsLock = new();

    private readonly IVoiceMails voiceMails;

    private readonly IUserSettings userSettings;

    public VoiceMailsViewModel(ICallHistory callHistory, IVoiceMails voiceMails, IUserSettings userSettings)
    {
        this.voiceMails = voiceMails;
        this.userSettings = userSettings;

        BindingOperations.EnableCollectionSynchronization(VoiceMails, voiceMailsLock);

        callHistory.VoiceMailsChanged += CallHistory_VoiceMailsChanged;

        BuildList(callHistory.GetVoiceMails(), 0);
    }

    private void CallHistory_VoiceMailsChanged(object sender, ListEventArgs<ICallHistoryEntry> e)
    {
        lock (voiceMailsLock)
        {
            // Flags of zero mean a full rebuild: existing items are cleared and the entries are
            // appended in order. Any other value keeps the existing items.
            if (e.Flags == 0)
            {
                VoiceMails.Clear();
            }

            BuildList(e.ItemList, e.Flags);
        }
        OnPropertyChanged(nameof(VoiceMails));
    }

    private void BuildList(IEnumerable<ICallHistoryEntry> entries, int sortOrder)
    {
        lock (voiceMailsLock)
        {
            foreach (ICallHistoryEntry entry in entries)
            {
                VoiceBoxItemViewModel item = new(entry, voiceMails, userSettings);
                // Removal takes the same lock as additions.
                item.ItemDeleted += (s, e) => { lock (voiceMailsLock) { VoiceMails.Remove((VoiceBoxItemViewModel)s); } };
                
                if (sortOrder == 0)
                {
                    VoiceMails.Add(item);
                }
                else
                {
                    // Inserting each entry at index 0 reverses the batch: entries A then B end up
                    // as B, A above the older items.
                    VoiceMails.Insert(0, item);
                }
            }
        }
    }
}
