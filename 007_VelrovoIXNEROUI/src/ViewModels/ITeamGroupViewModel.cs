/*
 * Declares a named tree node that holds concrete TeamMemberViewModel instances.
 */
using System.Collections.Generic;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface ITeamGroupViewModel: ITreeNode
    {
        string Name { get; set; }
        List<TeamMemberViewModel> TeamMembers { get; }
    }
}
