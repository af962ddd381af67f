/*
 * Lists the expand states, with Undefined as the default value zero.
 */
namespace Velrovo.Net.Services.TeamServices;


public enum ExpandedState
{
    Undefined,
    Collapsed,
    Expanded
}
