/*
 * Declares a disposable source of raw team members. FetchTeamAsync returns the members and can be
 * asked for a full fetch, while events report received teams and errors.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velrovo.Net.Services.TeamServices;

public interface ITeamFetcher : IDisposable
{
    event EventHandler<TeamReceivedEventArgs> TeamReceived;
    event EventHandler<ExceptionEventArgs> ErrorOccurred;
	Task<IEnumerable<RawTeamMember>> FetchTeamAsync(bool fullFetch = false);
    IEnumerable<RawTeamMember> RawMembers { get; }
}
