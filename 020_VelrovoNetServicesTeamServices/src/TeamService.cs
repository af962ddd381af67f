/*
 * Keeps a local database copy of a team roster in sync with a remote fetcher and serves it to
 * callers as Team snapshots. When the fetcher reports new data, stored members are marked and
 * swept, group links are rebuilt, the snapshot is reloaded, and avatar downloads start whose
 * results are written back in a later second pass. User settings such as visibility, favorites,
 * group expansion and manually added favorites are written straight to the database, and a fresh
 * snapshot or state map is then published through an event. One lock serializes all database work
 * and guards the cached snapshot and id maps, and events are raised after it is released.
 * LoadTeamAsync is the only place migrations are applied.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.Net.Services.TeamServices.Database;
using Velrovo.UniConnect.Logging;
using TP = Velrovo.Platform.Logging;

namespace Velrovo.Net.Services.TeamServices
{
    public class TeamService : ITeamService, IDisposable
    {
        /// <summary>
        /// Serializes every database context use and every replacement of team,
        /// teamMemberIdByPersonId and lastRemoteAvatarIds; Dispose also takes it to set
        /// disposedValue.
        /// </summary>
        private readonly object thisLock = new object();

        private readonly ITeamFetcher teamFetcher;
        private readonly IAvatarDownloader avatarDownloader;
        /// <summary>
        /// Produces a new context on each call, so each operation opens and disposes its own and no
        /// context is shared between threads.
        /// </summary>
        private readonly Func<TeamDbContext> contextBuilder;

        /// <summary>
        /// Set once LoadTeamAsync has run migrations, so later calls skip Migrate.
        /// </summary>
        private bool databaseMigrated;
        /// <summary>
        /// Checked under the lock by the fetch and avatar handlers, so work arriving after Dispose
        /// is dropped.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// RemoteAvatarId per TeamMemberId, taken from the previous snapshot just before a save and
        /// only for members that had an image; DidAvatarChange compares incoming ids against it.
        /// </summary>
        private Dictionary<long, string> lastRemoteAvatarIds = new Dictionary<long, string>();
        /// <summary>
        /// Maps PersonId to the database TeamMemberId; rebuilt by every LoadTeam, so it includes
        /// rows inserted by the latest save.
        /// </summary>
        private Dictionary<long, long> teamMemberIdByPersonId = new Dictionary<long, long>();
        /// <summary>
        /// volatile so GetCurrentTeam, which reads without the lock, sees the latest reference
        /// published by LoadTeam.
        /// </summary>
        private volatile Team team = new Team();

        public event EventHandler<TeamEventArgs> TeamUpdated;
        public event EventHandler<ExceptionEventArgs> ErrorOccurred;
        public event EventHandler TeamFetched;
        public event EventHandler<FavoriteStatesEventArgs> FavoriteStatesUpdated;
        public event EventHandler<ExpandedStatesEventArgs> ExpandedStatesUpdated;

        public TeamService(ITeamFetcher teamFetcher, IAvatarDownloader avatarDownloader, string databaseFilename)
            : this(teamFetcher, avatarDownloader, null, databaseFilename)
        {
        }

        /// <summary>
        /// When contextBuilder is null, a builder opening databaseFilename is used; callers inside
        /// this assembly can pass their own context factory instead.
        /// </summary>
        internal TeamService(ITeamFetcher teamFetcher, IAvatarDownloader avatarDownloader, Func<TeamDbContext>? contextBuilder, string databaseFilename)
        {
            this.teamFetcher = teamFetcher;
            this.avatarDownloader = avatarDownloader;
            this.contextBuilder = contextBuilder ?? (() => new TeamDbContext(databaseFilename));

            // hook state events
            this.teamFetcher.TeamReceived += TeamFetcher_TeamReceived;
            // Fetcher errors are forwarded unchanged through this service's ErrorOccurred.
            this.teamFetcher.ErrorOccurred += (s, e) => this.OnErrorOccurred(e);
        }

        /// <summary>
        /// Migrates at most once, then loads the snapshot on a pool thread and raises TeamUpdated
        /// there before returning the same Team.
        /// </summary>
        public async Task<Team> LoadTeamAsync()
        {
            lock (thisLock)
            {
                if (!databaseMigrated)
                {
                    using (var context = contextBuilder())
                    {
                        context.Database.Migrate();
                    }
                }

                // Set only after Migrate returns; if Migrate throws, the flag stays false and the
                // next call tries again.
                this.databaseMigrated = true;
            }

            return await Task.Run(() =>
            {
                var team = LoadTeam();
                this.OnTeamUpdated(new TeamEventArgs(team));
                return team;
            });
        }

        /// <summary>
        /// Builds the new Team and the PersonId map from the same rows, so both always describe one
        /// database state. Members with no PersonId appear in the team but not in the map; a
        /// duplicate PersonId would make ToDictionary throw.
        /// </summary>
        private Team LoadTeam()
        {
            lock (thisLock)
            {
                var dbTeamMembers = LoadTeamMembers();
                this.team = new Team(dbTeamMembers.Select(m => this.FromDbTeamMember(m)));
                this.teamMemberIdByPersonId = dbTeamMembers
                    .Where(m => m.PersonId != null)
                    .ToDictionary(m => m.PersonId!.Value, m => m.TeamMemberId);
                return team;
            }
        }

        /// <summary>
        /// Related data has to be loaded before the context is disposed on return, since
        /// FromDbTeamMember reads Avatar, Visibility and group names from the returned rows.
        /// </summary>
        private List<DbTeamMember> LoadTeamMembers()
        {
            using (var context = contextBuilder())
            {
                return context.TeamMembers
                    .Include(m => m.Avatar)
                    .Include(m => m.Visibility)
                    .Include(m => m.TeamGroupTeamMembers)
                    .ThenInclude(gm => gm.TeamGroup)
                    .ToList();
            }
        }

        /// <summary>
        /// Each raiser in this group logs at debug level and invokes the handler only if one is
        /// attached; they are virtual so a subclass can intercept each event.
        /// </summary>
        protected virtual void OnTeamUpdated(TeamEventArgs e)
        {
            TP.Log.Debug("Raising \"OnTeamUpdated\".", null, Tag.Team);
            this.TeamUpdated?.Invoke(this, e);
        }

        protected virtual void OnErrorOccurred(ExceptionEventArgs e)
        {
            TP.Log.Debug("Raising \"OnErrorOccurred\".", null, Tag.Team);
            this.ErrorOccurred?.Invoke(this, e);
        }

        protected virtual void OnFavoriteStatesUpdated(FavoriteStatesEventArgs e)
        {
            TP.Log.Debug("Raising \"OnFavoriteStatesUpdated\".", null, Tag.Team);
            this.FavoriteStatesUpdated?.Invoke(this, e);
        }

        protected virtual void OnExpandedStatesUpdated(ExpandedStatesEventArgs e)
        {
            TP.Log.Debug("Raising \"OnExpandedStatesUpdated\".", null, Tag.Team);
            this.ExpandedStatesUpdated?.Invoke(this, e);
        }

        protected virtual void OnTeamFetched(EventArgs e)
        {
            TP.Log.Debug("Raising \"OnTeamFetched\".", null, Tag.Team);
            this.TeamFetched?.Invoke(this, e);
        }

        /// <summary>
        /// Takes the old avatar ids, saves only members with Employee equal to 1, reloads, then
        /// queues downloads for members whose avatar is new or changed, or for every member with a
        /// request key on a full fetch. Both events fire after the lock is released, TeamFetched
        /// first.
        /// </summary>
        private void TeamFetcher_TeamReceived(object? sender, TeamReceivedEventArgs e)
        {
            Team newTeam;
            lock (thisLock)
            {
                if (this.disposedValue) return;

                // Must run before SaveTeamMembers and LoadTeam replace team; taken afterwards, it
                // would hold the new ids and no change would be detected.
                if (this.team != null)
                {
                    this.lastRemoteAvatarIds = this.team.TeamMembers
                        .Where(t => t.Avatar != null)
                        .ToDictionary(m => m.TeamMemberId, m => m.RemoteAvatarId);
                }

                // Previously stored members that are not in this filtered list are never marked
                // valid again, so the save's sweep deletes them.
                var rawMembers = teamFetcher.RawMembers.Where(m => m.Employee == 1).ToList();

                this.SaveTeamMembers(rawMembers);

                // The reload must come after the save, because it refreshes teamMemberIdByPersonId
                // with the ids of newly inserted rows. The avatar requests built below depend on
                // those ids.
                newTeam = LoadTeam();

                // Example: a member with a request key whose RemoteAvatarId went from a to b is
                // included; one with an unchanged id is skipped unless e.FullFetch is set; one
                // without an AvatarRequestKey is never requested.
                var changedRawMembers = rawMembers
                    .Where(m => m.AvatarRequestKey != null && (e.FullFetch || this.DidAvatarChange(m)))
                    .ToList();
                if (changedRawMembers.Count > 0)
                {
                    // Pairs each member's database id, looked up by PersonId in the map just
                    // rebuilt, with its request key; a person missing from the map yields the
                    // default pair, so id 0.
                    var downloadData = changedRawMembers
                        .Select(m => new AvatarRequestData(this.teamMemberIdByPersonId.FirstOrDefault(t => t.Key == m.PersonId).Value, m.AvatarRequestKey));
                    // The download is not awaited; its continuation calls SaveAvatars later on
                    // another thread, which takes the lock itself and raises its own TeamUpdated.
                    avatarDownloader.DownloadAvatarsAsync(downloadData)
                    .ContinueWith((t) =>
                    {
                        this.SaveAvatars(t.Result);
                    });
                }
            }

            this.OnTeamFetched(EventArgs.Empty);
            this.OnTeamUpdated(new TeamEventArgs(newTeam));
        }

        /// <summary>
        /// Mark-and-sweep upsert in one context with a single SaveChanges: all group links are
        /// cleared, every stored member with a PersonId is marked invalid, then each raw member is
        /// updated or inserted and its links rebuilt. Members left invalid are deleted, along with
        /// groups left without links and the avatars of members whose request key is now null.
        /// </summary>
        private void SaveTeamMembers(IEnumerable<RawTeamMember> rawTeamMembers)
        {
            TP.Log.Debug($"Saving team mebers to db. count={rawTeamMembers.Count()};", null, Tag.Team);
            using (var context = contextBuilder())
            {
                // Runs immediately, before SaveChanges, so the loop can rebuild every link from
                // scratch.
                context.Database.ExecuteSqlRaw("DELETE FROM TeamGroupTeamMember");

                // Rows without a PersonId are kept out of the sweep, so they are neither marked
                // invalid nor deleted here.
                var dictionary = context.TeamMembers.Include(m => m.Avatar).Where(m => m.PersonId != null).ToDictionary(m => m.PersonId!.Value, m => m);
                var dictionaryGroups = context.TeamGroups.ToDictionary(g => g.Name, g => g);

                foreach (var member in dictionary.Values)
                {
                    member.Valid = 0;
                }

                foreach (var rawTeamMember in rawTeamMembers)
                {
                    var dbTeamMember = ToDbTeamMember(rawTeamMember);
                    // Matching is by PersonId; a match keeps its row, TeamMemberId, avatar and
                    // visibility and only takes the fields copied by CopyDbTeamMember.
                    if (dictionary.TryGetValue(dbTeamMember.PersonId!.Value, out var existingTeamMember))
                    {
                        CopyDbTeamMember(dbTeamMember, existingTeamMember);
                        existingTeamMember.Valid = 1;
                    }
                    else
                    {
                        // A new member is added as built; its Valid value comes from the
                        // DbTeamMember constructor, not from this loop.
                        existingTeamMember = dbTeamMember;
                        context.TeamMembers.Add(dbTeamMember);
                    }

                    // A new group name creates one group per save, cached in dictionaryGroups, so
                    // a second member naming it reuses the same entity.
                    foreach (var groupName in rawTeamMember.GroupNames)
                    {
                        if (!dictionaryGroups.ContainsKey(groupName))
                        {
                            var group = new DbTeamGroup { Name = groupName };
                            dictionaryGroups.Add(groupName, group);
                            context.TeamGroups.Add(group);
                        }

                        existingTeamMember.TeamGroupTeamMembers.Add(new DbTeamGroupTeamMember(dictionaryGroups[groupName], existingTeamMember));
                    }
                }

                // Uses the request keys as updated above: a member whose key became null loses its
                // stored avatar image.
                context.TeamMemberAvatars.RemoveRange(dictionary.Values.Where(m => m.AvatarRequestKey == null && m.Avatar != null).Select(v => v.Avatar!));
                context.TeamMembers.RemoveRange(dictionary.Values.Where(m => m.Valid == 0));
                // Groups whose link collection is empty after the loop are deleted, since every
                // earlier link was removed at the start.
                var emptyGroups = dictionaryGroups.Values.Where(g => g.TeamGroupTeamMembers.Count == 0);
                context.TeamGroups.RemoveRange(emptyGroups);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns true when the person has no known TeamMemberId or had no avatar in the previous
        /// snapshot, so such members are always downloaded; otherwise the remote ids are compared.
        /// Example: previous a and incoming a give false; incoming b gives true.
        /// </summary>
        private bool DidAvatarChange(RawTeamMember newRawTeamMember)
        {
            if (!this.teamMemberIdByPersonId.TryGetValue(newRawTeamMember.PersonId, out var teamMemberId) ||
                !this.lastRemoteAvatarIds.TryGetValue(teamMemberId, out var lastRemoteAvatarId))
            {
                return true;
            }

            return newRawTeamMember.RemoteAvatarId != lastRemoteAvatarId;
        }

        /// <summary>
        /// Writes successful download results onto member avatars, creating an avatar row where
        /// missing, then reloads and raises TeamUpdated. Failed results are ignored; duplicate
        /// TeamMemberIds among successes would make ToDictionary throw.
        /// </summary>
        private void SaveAvatars(List<AvatarRequestResult> results)
        {
            TP.Log.Debug("Saving avatars to db.", null, Tag.Team);
            if (results == null)
            {
                TP.Log.Warn("Results is null.", null, Tag.Team);
                return;
            }

            var resultsByTeamMemberId = results
                .Where(r => r.Success)
                .ToDictionary(r => r.TeamMemberId, r => r);

            Team newTeam;
            lock (thisLock)
            {
                // If the service was disposed while the download ran, the results are discarded.
                if (this.disposedValue) return;

                using (var context = contextBuilder())
                {
                    // Only members whose ids appear among the successful results are loaded; an id
                    // with no row, such as 0 or a member deleted since the request, matches
                    // nothing.
                    var members = context.TeamMembers.Include(m => m.Avatar).Where(m => resultsByTeamMemberId.Keys.Contains(m.TeamMemberId)).ToList();
                    foreach (var member in members)
                    {
                        if (member.Avatar == null)
                        {
                            member.Avatar = new DbTeamMemberAvatar(member);
                        }

                        member.Avatar.Image = resultsByTeamMemberId[member.TeamMemberId].Image;
                    }

                    context.SaveChanges();
                }

                newTeam = LoadTeam();
            }

            this.OnTeamUpdated(new TeamEventArgs(newTeam));
        }

        /// <summary>
        /// The returned task carries no team; this service updates itself from the fetcher's
        /// TeamReceived event.
        /// </summary>
        public async Task FetchTeamAsync(bool fullFetch = false)
        {
            await teamFetcher.FetchTeamAsync(fullFetch);
        }

        /// <summary>
        /// Returns the last published snapshot without locking or touching the database; before any
        /// load it is an empty Team.
        /// </summary>
        public Team GetCurrentTeam()
        {
            return this.team;
        }

        /// <summary>
        /// Clears Visible on every existing visibility row, then sets it for members whose Jid is
        /// in the list, creating rows where needed. An unlisted member without a row stays without
        /// one and reads as not visible.
        /// </summary>
        public async Task SetVisibilityAsync(IEnumerable<string> jids)
        {
            await Task.Run(async () =>
            {
                TP.Log.Debug($"Setting visibility for [{jids.Count()}] jids.", null, Tag.Team);

                // Update thw complete team, until this is complete the team is not allowed to change.
                await FetchTeamAsync();

                Team newTeam;
                lock (thisLock)
                {
                    using (var context = contextBuilder())
                    {
                        // Jids are lower-cased here; stored Jids are already lower-cased by
                        // DbTeamMember.Jid.
                        var lowerJids = new HashSet<string>(jids.Select(s => s.ToLower()));
                        var members = context.TeamMembers.Include(m => m.Visibility).ToList();

                        // reset all visibilities from not mentioned jids
                        foreach (var teamMember in members.Where(m => m.Visibility != null))
                        {
                            teamMember.Visibility!.Visible = false;
                        }

                        // make things visible
                        foreach (var teamMember in members)
                        {
                            if (lowerJids.Contains(teamMember.Jid))
                            {
                                if (teamMember.Visibility == null)
                                {
                                    teamMember.Visibility = new DbTeamMemberVisibility();
                                }

                                // Setting TeamMemberId links a newly created row to this member.
                                teamMember.Visibility!.TeamMemberId = teamMember.TeamMemberId;
                                teamMember.Visibility.Visible = true;
                            }
                        }

                        context.SaveChanges();
                    }

                    newTeam = LoadTeam();
                }

                OnTeamUpdated(new TeamEventArgs(newTeam));
            });
        }

        /// <summary>
        /// Keys are TeamMemberIds; a member without a visibility row counts as not favorite.
        /// </summary>
        public IDictionary<long, bool> GetFavoriteStates()
        {
            lock (thisLock)
            {
                using (var context = contextBuilder())
                {
                    return context.TeamMembers.Include(m => m.Visibility).ToDictionary(m => m.TeamMemberId, m => m.Visibility?.Favorite ?? false);
                }
            }
        }

        /// <summary>
        /// Runs the synchronous read on a pool thread.
        /// </summary>
        public async Task<IDictionary<long, bool>> GetFavoriteStatesAsync()
        {
            return await Task.Run(() => GetFavoriteStates());
        }

        /// <summary>
        /// Creates or updates the visibility row of the given member, copying its Visible flag and
        /// the new favorite flag, then publishes favorite states keyed by PersonId for members that
        /// have one. If the member is not in the database nothing is saved, but the event still
        /// fires.
        /// </summary>
        public async Task SetFavoriteStateAsync(TeamMember teamMember, bool isFavorite)
        {
            await Task.Run(() =>
            {
                TP.Log.Debug($"{(isFavorite ? "Setting teammember as favorite" : "Removing teammember from favorites")}. Name: {teamMember.FirstName} {teamMember.LastName};", null, Tag.Team);
                List<DbTeamMember> dbTeamMembers;
                lock (thisLock)
                {
                    using (var context = contextBuilder())
                    {
                        dbTeamMembers = context.TeamMembers.Include(m => m.Visibility).ToList();

                        var dbTeamMember = dbTeamMembers.FirstOrDefault(m => m.TeamMemberId == teamMember.TeamMemberId);
                        if (dbTeamMember != null)
                        {
                            if (dbTeamMember.Visibility == null)
                            {
                                dbTeamMember.Visibility = new DbTeamMemberVisibility();
                            }

                            dbTeamMember.Visibility.TeamMemberId = teamMember.TeamMemberId;
                            dbTeamMember.Visibility.Visible = teamMember.Visible;
                            dbTeamMember.Visibility.Favorite = isFavorite;

                            context.SaveChanges();
                        }
                    }
                }

                // The entities were loaded in the same context that was just saved, so the edited
                // member's entry already shows isFavorite.
                var changedStates = dbTeamMembers
                    .Where(m => m.PersonId != null)
                    .ToDictionary(m => m.PersonId!.Value, m => m.Visibility?.Favorite ?? false);
                this.OnFavoriteStatesUpdated(new FavoriteStatesEventArgs(changedStates));
            });
        }

        public IDictionary<string, ExpandedState> GetExpandedStates()
        {
            lock (thisLock)
            {
                using (var context = contextBuilder())
                {
                    // Maps each stored group name to its ExpandedState.
                    return context.TeamGroups.ToDictionary(g => g.Name, g => g.Expanded);
                }
            }
        }

        public async Task<IDictionary<string, ExpandedState>> GetExpandedStatesAsync()
        {
            return await Task.Run(() => GetExpandedStates());
        }

        /// <summary>
        /// Applies states only to stored groups; unknown names are ignored and groups missing from
        /// states keep their value. The event carries every stored group, not only the changed
        /// ones.
        /// </summary>
        public async Task SetExpandedStatesAsync(IDictionary<string, ExpandedState> states)
        {
            await Task.Run(() =>
            {
                TP.Log.Debug($"Setting expanded states for [{states.Count()}] groups.", null, Tag.Team);
                List<DbTeamGroup> dbTeamGroups;
                lock (thisLock)
                {
                    using (var context = contextBuilder())
                    {
                        dbTeamGroups = context.TeamGroups.ToList();
                        foreach (var group in dbTeamGroups)
                        {
                            if (states.TryGetValue(group.Name, out var expanded))
                            {
                                group.Expanded = expanded;
                            }
                        }

                        context.SaveChanges();
                    }
                }

                var changedGroups = dbTeamGroups
                    .ToDictionary(g => g.Name, g => g.Expanded);
                this.OnExpandedStatesUpdated(new ExpandedStatesEventArgs(changedGroups));
            });
        }

        /// <summary>
        /// Updates the member with teamMemberId if found, else inserts a new one marked favorite
        /// and visible. avatarName is stored as RemoteAvatarId only when an image is given; a null
        /// avatar leaves an existing image and id unchanged.
        /// </summary>
        public async Task SaveManualFavourite(string firstName, string lastName, string phoneNumber, byte[] avatar, string avatarName, long? teamMemberId = null)
        {
            await Task.Run(() =>
            {
                Team newTeam;
                lock (thisLock)
                {
                    using (var context = contextBuilder())
                    {
                        // Loads all members and filters in memory; a null teamMemberId matches no
                        // row, so a new member is created.
                        var teamMember = context.TeamMembers.Include(m => m.Avatar).ToList().FirstOrDefault(m => (m.TeamMemberId == teamMemberId));
                        if (teamMember != null)
                        {
                            TP.Log.Debug($"Updating manual favourite. teamMemberId={teamMemberId};", null, Tag.Team);
                            teamMember.FirstName = firstName;
                            teamMember.LastName = lastName;
                            teamMember.InternalNumber = phoneNumber;
                            if (avatar != null)
                            {
                                teamMember.RemoteAvatarId = avatarName;
                                if (teamMember.Avatar != null)
                                {
                                    teamMember.Avatar.Image = avatar;
                                }
                                else
                                {
                                    teamMember.Avatar = new DbTeamMemberAvatar(teamMember) { Image = avatar };
                                }
                            }
                        }
                        else
                        {
                            teamMember = new DbTeamMember() { FirstName = firstName, LastName = lastName, InternalNumber = phoneNumber };
                            if (avatar != null)
                            {
                                teamMember.RemoteAvatarId = avatarName;
                                teamMember.Avatar = new DbTeamMemberAvatar(teamMember) { Image = avatar };
                            }

                            teamMember.Visibility = new DbTeamMemberVisibility(teamMember) { Favorite = true, Visible = true };
                            context.TeamMembers.Add(teamMember);
                        }

                        context.SaveChanges();
                    }
                }

                // LoadTeam takes the lock itself, so reloading after the locked block still reads
                // the committed changes.
                newTeam = LoadTeam();

                OnTeamUpdated(new TeamEventArgs(newTeam));
            });
        }

        /// <summary>
        /// Removes the row with this id if it exists, then reloads and publishes the team even when
        /// nothing was deleted.
        /// </summary>
        public async Task DeleteManualFavourite(long teamMemberId)
        {
            await Task.Run(() =>
            {
                TP.Log.Debug($"Deleting manual favourite. teamMemberId={teamMemberId};", null, Tag.Team);

                Team newTeam;
                lock (thisLock)
                {
                    using (var context = contextBuilder())
                    {
                        var teamMember = context.TeamMembers.Include(m => m.Visibility).ToList().FirstOrDefault(m => m.TeamMemberId == teamMemberId);
                        if (teamMember != null)
                        {
                            context.TeamMembers.Remove(teamMember);
                            context.SaveChanges();
                        }
                    }
                }

                newTeam = LoadTeam();

                OnTeamUpdated(new TeamEventArgs(newTeam));
            });
        }

        /// <summary>
        /// Fax and mail are each wrapped in a one-element list, group links become group names,
        /// Valid equal to 1 becomes true, and a missing visibility row reads as not visible.
        /// </summary>
        private TeamMember FromDbTeamMember(DbTeamMember teamMember)
        {
            return new TeamMember(
                    teamMember.TeamMemberId,
                    teamMember.PersonId,
                    teamMember.Salutation,
                    teamMember.Title,
                    teamMember.Abbreviation,
                    teamMember.FirstName,
                    teamMember.LastName,
                    teamMember.Birthday,
                    teamMember.InternalNumber,
                    GetNumbers(teamMember),
                    new List<string> { teamMember.FaxNumber },
                    new List<string> { teamMember.Mail },
                    "",
                    teamMember.Avatar?.Image,
                    teamMember.RemoteAvatarId,
                    teamMember.ChatId,
                    teamMember.ChatDomain,
                    teamMember.TeamGroupTeamMembers.Select(gm => gm.TeamGroup.Name),
                    teamMember.Location,
                    teamMember.Valid == 1,
                    teamMember.Visibility?.Visible ?? false);
        }

        /// <summary>
        /// Keys are numbers and values are type labels, so a number found in two fields keeps only
        /// the later label: internal and external both 100 give one entry 100 with &lt;ext&gt;.
        /// Null or empty numbers are skipped.
        /// </summary>
        private Dictionary<string, string> GetNumbers(DbTeamMember member)
        {
            var dict = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(member.InternalNumber))
            {
                dict[member.InternalNumber] = "<int>";
            }

            if (!string.IsNullOrEmpty(member.MobileNumber))
            {
                dict[member.MobileNumber] = "<mobile>";
            }

            if (!string.IsNullOrEmpty(member.ExternalNumber))
            {
                dict[member.ExternalNumber] = "<ext>";
            }

            return dict;
        }

        /// <summary>
        /// Builds a row not yet tracked by any context and without a TeamMemberId; SaveTeamMembers
        /// either inserts it or copies it onto a match.
        /// </summary>
        private DbTeamMember ToDbTeamMember(RawTeamMember teamMember)
        {
            return new DbTeamMember(
                teamMember.PersonId,
                teamMember.Salutation,
                teamMember.Title,
                teamMember.Abbreviation,
                teamMember.FirstName,
                teamMember.LastName,
                teamMember.Birthday,
                teamMember.InternalNumber,
                teamMember.ExternalNumber,
                teamMember.FaxNumber,
                teamMember.Mail,
                teamMember.AvatarRequestKey,
                teamMember.RemoteAvatarId,
                teamMember.ChatId,
                teamMember.ChatDomain,
                teamMember.MobileNumber,
                teamMember.Location);
        }

        /// <summary>
        /// Copies these fields only; PersonId, TeamMemberId, Valid, avatar, visibility and group
        /// links of the destination stay as they were.
        /// </summary>
        private void CopyDbTeamMember(DbTeamMember source, DbTeamMember destination)
        {
            destination.Salutation = source.Salutation;
            destination.Title = source.Title;
            destination.Abbreviation = source.Abbreviation;
            destination.FirstName = source.FirstName;
            destination.LastName = source.LastName;
            destination.Birthday = source.Birthday;
            destination.InternalNumber = source.InternalNumber;
            destination.ExternalNumber = source.ExternalNumber;
            destination.FaxNumber = source.FaxNumber;
            destination.Mail = source.Mail;
            destination.AvatarRequestKey = source.AvatarRequestKey;
            destination.RemoteAvatarId = source.RemoteAvatarId;
            destination.ChatId = source.ChatId;
            destination.ChatDomain = source.ChatDomain;
            destination.MobileNumber = source.MobileNumber;
            destination.Location = source.Location;
        }

        /// <summary>
        /// disposedValue is set under the lock, so a handler already inside finishes first and any
        /// later one sees it and stops; a second call returns early. The fetcher and downloader are
        /// disposed after the lock is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (thisLock)
            {
                if (this.disposedValue)
                {
                    return;
                }

                this.disposedValue = true;
            }

            if (disposing)
            {
                TP.Log.Debug("Disposing TeamService.", null, Tag.Lifecycle);
                this.teamFetcher.Dispose();
                this.avatarDownloader.Dispose();
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}
