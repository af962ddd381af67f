using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// A call ringing in, in the operator screen; answered here or dragged onto a contact, which
/// forwards it by its phone-system call id.
/// </summary>
public class OperatorRingingCallItemViewModel : BindableBase
{
    public IPhoneCall PhoneCall { get; }
    public string CallId => PhoneCall.CrownCallId;
    public string DisplayName => string.IsNullOrEmpty(PhoneCall.RemoteName) ? PhoneCall.RemoteNumber : PhoneCall.RemoteName;
    public string Number => PhoneCall.RemoteNumber;
    public RelayCommand AnswerCommand { get; }
    public RelayCommand HangupCommand { get; }

    public OperatorRingingCallItemViewModel(IPhoneCall phoneCall)
    {
        PhoneCall = phoneCall;
        AnswerCommand = new RelayCommand(() => PhoneCall.Answer());
        HangupCommand = new RelayCommand(PhoneCall.Hangup);
    }
}
