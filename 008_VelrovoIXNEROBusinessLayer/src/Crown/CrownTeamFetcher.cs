using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velrovo.Net.Services.TeamServices;
using Velrovo.Net.Services.TeamServices.CsvFetcher;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Web;
using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer.Crown;

/// <summary>
/// Fetches the team as the phone-system server's CSV export: requested over HTTPS with the API's
/// authentication token, kept in a file and read by 020's CSV fetcher. Requests closer together
/// than CSV_REQUEST_SPAM_PROTECTION_MINIMUM_WAIT_MILLIS are not sent; such a fetch keeps the team
/// read before.
/// </summary>
public sealed class CrownTeamFetcher : ITeamFetcher
{
    /// <summary>
    /// Where the phone-system server hands out the team export.
    /// </summary>
    public const string TEAM_CSV_URL_MASK = "https://{0}/teamexport.csv";

    private readonly string url;
    private readonly Func<string> authenticationToken;
    private readonly string csvFile;
    private readonly CsvTeamFetcher csvFetcher;
    private readonly object locker = new();
    private DateTime lastRequest = DateTime.MinValue;

    public event EventHandler<TeamReceivedEventArgs> TeamReceived;
    public event EventHandler<ExceptionEventArgs> ErrorOccurred;

    /// <param name="server">The phone-system server (host and port).</param>
    /// <param name="authenticationToken">Gives the API's current authentication token.</param>
    /// <param name="csvFile">Where the export is kept.</param>
    public CrownTeamFetcher(string server, Func<string> authenticationToken, string csvFile)
    {
        url = string.Format(TEAM_CSV_URL_MASK, server);
        this.authenticationToken = authenticationToken;
        this.csvFile = csvFile;
        csvFetcher = new CsvTeamFetcher(csvFile);
        csvFetcher.TeamReceived += (s, e) => TeamReceived?.Invoke(this, e);
        csvFetcher.ErrorOccurred += (s, e) => ErrorOccurred?.Invoke(this, e);
    }

    public IEnumerable<RawTeamMember> RawMembers => csvFetcher.RawMembers;

    public async Task<IEnumerable<RawTeamMember>> FetchTeamAsync(bool fullFetch = false)
    {
        lock (locker)
        {
            if ((DateTime.UtcNow - lastRequest).TotalMilliseconds < Timings.CSV_REQUEST_SPAM_PROTECTION_MINIMUM_WAIT_MILLIS)
            {
                Log.Info("Team export requested again too soon; the request is left out.", tag: Tag.Team);
                return RawMembers;
            }
            lastRequest = DateTime.UtcNow;
        }

        var done = new TaskCompletionSource<BinaryResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        var request = BinaryWebRequest.Post(url, new Dictionary<string, string> { ["token"] = authenticationToken() ?? "" });
        request.Finished += (s, e) => done.TrySetResult(e.Item);
        request.RunParallel();
        var result = await done.Task;
        if (!result.Success)
        {
            var error = new TeamServiceHttpException($"Team export request failed: code={result.HttpResultCode}; message=\"{result.Exception?.Message ?? result.HttpResultMessage}\";");
            Log.Warn(error.Message, tag: Tag.Team);
            ErrorOccurred?.Invoke(this, new ExceptionEventArgs(error));
            return RawMembers;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(csvFile));
        var temporary = csvFile + ".part";
        await File.WriteAllBytesAsync(temporary, result.Content);
        File.Move(temporary, csvFile, true);
        return await csvFetcher.FetchTeamAsync(fullFetch);
    }

    public void Dispose()
    {
        csvFetcher.Dispose();
    }
}
