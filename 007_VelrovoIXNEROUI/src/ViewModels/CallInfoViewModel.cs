using System;
using Velrovo.IXNERO.BusinessLayer.Bindings;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// A call of a person's history as the detail window lists it.
/// </summary>
public class CallInfoViewModel : ICallInfoViewModel
{
    public string DateTimeString { get; }
    public string Duration { get; }
    public string Number { get; }
    public bool IsMissed { get; }
    public bool IsIncoming { get; }

    public CallInfoViewModel(ICallHistoryEntry entry)
    {
        DateTimeString = entry.StartTimeString;
        Duration = TimeSpan.FromSeconds(entry.CallDuration).ToString(@"hh\:mm\:ss");
        Number = entry.RemotePerson?.DisplayLine2 ?? entry.AllNames;
        IsMissed = entry.IsMissed;
        IsIncoming = entry.IsIncoming;
    }
}
