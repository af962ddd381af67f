using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TinyCsvParser;
using Velrovo.UniConnect.Logging;
using TP = Velrovo.Platform.Logging;

namespace Velrovo.Net.Services.TeamServices.CsvFetcher;

/// <summary>
/// Fetches the team from a CSV export (';'-separated, first line is the header). Rows whose Valid
/// column is not 1 are left out; rows that cannot be read are logged and skipped.
/// </summary>
public class CsvTeamFetcher : ITeamFetcher
{
    private readonly string csvFilename;
    private volatile List<RawTeamMember> rawMembers = new List<RawTeamMember>();

    public event EventHandler<TeamReceivedEventArgs> TeamReceived;
    public event EventHandler<ExceptionEventArgs> ErrorOccurred;

    public CsvTeamFetcher(string csvFilename)
    {
        this.csvFilename = csvFilename;
    }

    public IEnumerable<RawTeamMember> RawMembers => rawMembers;

    public Task<IEnumerable<RawTeamMember>> FetchTeamAsync(bool fullFetch = false)
    {
        return Task.Run<IEnumerable<RawTeamMember>>(() =>
        {
            try
            {
                var parser = new CsvParser<CsvTeamEntry>(new CsvParserOptions(true, ';'), new CsvTeamMapping());
                var members = new List<RawTeamMember>();
                foreach (var row in parser.ReadFromFile(csvFilename, Encoding.UTF8))
                {
                    if (!row.IsValid)
                    {
                        TP.Log.Warn($"Skipping unreadable team csv row. row={row.RowIndex}; error=\"{row.Error.Value}\";", null, Tag.Team);
                        continue;
                    }

                    if (row.Result.Valid == 1)
                    {
                        members.Add(ToRawTeamMember(row.Result));
                    }
                }

                rawMembers = members;
                TeamReceived?.Invoke(this, new TeamReceivedEventArgs(fullFetch));
                return members;
            }
            catch (Exception ex)
            {
                TP.Log.Error($"Could not read team csv. file=\"{csvFilename}\";", Tag.Team, ex);
                ErrorOccurred?.Invoke(this, new ExceptionEventArgs(ex));
                return Enumerable.Empty<RawTeamMember>();
            }
        });
    }

    private static RawTeamMember ToRawTeamMember(CsvTeamEntry e)
    {
        var avatar = string.IsNullOrWhiteSpace(e.Avatar) ? null : e.Avatar;
        var groups = (e.Groups ?? "").Split(',').Select(g => g.Trim()).Where(g => g.Length > 0).ToList();
        return new RawTeamMember(e.PersonId, e.Salutation, e.Title, e.Abbreviation, e.FirstName, e.LastName, e.Birthday,
            e.InternalNumber, e.ExternalNumber, e.FaxNumber, e.Mail, avatar, avatar, e.ChatId, e.ChatDomain,
            groups, e.Employee, e.MobileNumber, e.Location);
    }

    public void Dispose()
    {
    }
}
