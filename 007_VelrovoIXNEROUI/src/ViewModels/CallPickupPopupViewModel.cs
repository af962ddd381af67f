using System;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// A monitored colleague's ringing call, offered for pick-up: picking it up takes it over on the
/// phone system; the pop-up closes on RequestClose.
/// </summary>
public class CallPickupPopupViewModel : BindableBase
{
    private readonly IActiveCallManager activeCallManager;

    public event EventHandler RequestClose;

    public TeamMemberViewModel Callee { get; }
    public string CallerPhoneNumber { get; }
    public string CallId { get; }
    public RelayCommand PickupCommand { get; }
    public RelayCommand CloseCommand { get; }

    public CallPickupPopupViewModel(TeamMemberViewModel callee, string callerPhoneNumber, string callId, IActiveCallManager activeCallManager)
    {
        Callee = callee;
        CallerPhoneNumber = callerPhoneNumber;
        CallId = callId;
        this.activeCallManager = activeCallManager;
        PickupCommand = new RelayCommand(() =>
        {
            this.activeCallManager.PickupCall(CallId);
            RequestClose?.Invoke(this, EventArgs.Empty);
        });
        CloseCommand = new RelayCommand(() => RequestClose?.Invoke(this, EventArgs.Empty));
    }
}
