/*
 * Declares team groups with a settable filter text and a command to clear it.
 */
using System.Collections.Generic;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface ITeamViewModel
    {
        List<TeamGroupViewModel> TeamGroups { get; }
        string FilterText { get; set; }
        Command.RelayCommand ClearFilterCommand { get; }
    }
}
