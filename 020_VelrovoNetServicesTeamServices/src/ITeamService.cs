/*
 * Declares the team service's contract for the team itself, favourite flags keyed by long member
 * ids, expanded states keyed by string, visibility set from a list of jids, and manually saved
 * favourites. Several reads come in synchronous and asynchronous pairs, and changes are announced
 * through the events at the end.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velrovo.Net.Services.TeamServices;

/// <summary>
/// An implementation of ITeamService provides access to team-related information.
/// </summary>
public interface ITeamService : IDisposable
{
    /// <summary>
    /// fullFetch defaults to false, the same default as ITeamFetcher.FetchTeamAsync.
    /// </summary>
    Task FetchTeamAsync(bool fullFetch = false);
    Task<Team> LoadTeamAsync();
    Team GetCurrentTeam();
    Task SetVisibilityAsync(IEnumerable<string> jids);
    IDictionary<long, bool> GetFavoriteStates();
    Task<IDictionary<long, bool>> GetFavoriteStatesAsync();
    Task SetFavoriteStateAsync(TeamMember teamMember, bool isFavorite);
    IDictionary<string, ExpandedState> GetExpandedStates();
    Task<IDictionary<string, ExpandedState>> GetExpandedStatesAsync();
    Task SetExpandedStatesAsync(IDictionary<string, ExpandedState> states);
    /// <summary>
    /// The avatar is passed as raw bytes together with its name, and teamMemberId is optional with
    /// a default of null.
    /// </summary>
    Task SaveManualFavourite(
        string firstName, 
        string lastName, 
        string phoneNumber, 
        byte[] avatar, 
        string avatarName, 
        long? teamMemberId = null);
    Task DeleteManualFavourite(long teamMemberId);
    /// <summary>
    /// TeamFetched is a separate event from TeamUpdated and carries no team data of its own.
    /// </summary>
    event EventHandler<TeamEventArgs> TeamUpdated;
    event EventHandler<ExceptionEventArgs> ErrorOccurred;
    event EventHandler<FavoriteStatesEventArgs> FavoriteStatesUpdated;
    event EventHandler<ExpandedStatesEventArgs> ExpandedStatesUpdated;
    event EventHandler TeamFetched;
}
