/*
 * Declares a team member's call history and concrete contact detail entry view models.
 */
using System.Collections.Generic;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface ITeamMemberViewModel
    {
        List<ICallInfoViewModel> CallList { get; }
        List<PersonDetailEntryViewModel> PersonContactViewModels { get; }
    }
}
