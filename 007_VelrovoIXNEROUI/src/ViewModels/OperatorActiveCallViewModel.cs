using System;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// An established call in the operator screen; it can be put on hold, hung up, or dragged onto a
/// contact to forward it.
/// </summary>
public class OperatorActiveCallViewModel : BindableBase
{
    public IPhoneCall PhoneCall { get; }
    public string DisplayName => string.IsNullOrEmpty(PhoneCall.RemoteName) ? PhoneCall.RemoteNumber : PhoneCall.RemoteName;
    public string Number => PhoneCall.RemoteNumber;
    public bool IsOnHold => PhoneCall.IsOnHold;
    public RelayCommand ToggleHoldCommand { get; }
    public RelayCommand HangupCommand { get; }

    public OperatorActiveCallViewModel(IPhoneCall phoneCall)
    {
        PhoneCall = phoneCall;
        ToggleHoldCommand = new RelayCommand(() =>
        {
            PhoneCall.SetHold(!PhoneCall.IsOnHold);
            OnPropertyChanged(nameof(IsOnHold));
        });
        HangupCommand = new RelayCommand(PhoneCall.Hangup);
    }
}
