using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.UI.Command;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// One call-centre team in the operator screen, booked in or out with a click; the entry with id
/// -1 books out of all teams.
/// </summary>
public class OperatorCallCenterItemViewModel : BindableBase
{
    private readonly CallCenterTeam team;
    private readonly ICallCenterTeams callCenterTeams;
    private bool isBookedIn;

    public long Id { get; }
    public string Name { get; }

    public bool IsBookedIn
    {
        get => isBookedIn;
        set
        {
            isBookedIn = value;
            OnPropertyChanged(nameof(IsBookedIn));
        }
    }

    public RelayCommand ToggleBookingCommand { get; }

    public OperatorCallCenterItemViewModel(long id, string name, ICallCenterTeams callCenterTeams)
    {
        Id = id;
        Name = name;
        this.callCenterTeams = callCenterTeams;
        ToggleBookingCommand = new RelayCommand(ToggleBooking);
    }

    public OperatorCallCenterItemViewModel(CallCenterTeam team, ICallCenterTeams callCenterTeams) : this(team.Id, team.Name, callCenterTeams)
    {
        this.team = team;
        isBookedIn = team.IsBookedIn;
    }

    private void ToggleBooking()
    {
        if (team == null)
        {
            callCenterTeams.BookOutAll();
            return;
        }
        callCenterTeams.BookTeam(team, !IsBookedIn);
    }
}
