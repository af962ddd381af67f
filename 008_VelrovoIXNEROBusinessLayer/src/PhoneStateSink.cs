using System;
using System.IO;
using System.Threading.Tasks;
using Velrovo.IXNERO.Skype;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Teams;
using static Velrovo.IXNERO.Resources.Const;
using TeamsPresence = Velrovo.UniConnect.Teams.Presence;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// Hands the own phone state to Skype for Business and to Microsoft Teams, each where the
/// settings enable it (the Skype integration setting; a Teams id).
/// </summary>
internal sealed class PhoneStateSink : IPresenceSink, IDisposable
{
    private readonly bool skype;
    private readonly TeamsConnector teams;
    private PresenceStates last = PresenceStates.None;

    public PhoneStateSink()
    {
        skype = Settings.Instance.GetBool(SettingNames.SKYPE4BUSINESS_INTEGRATION, false);
        if (Settings.Instance.GetString(SettingNames.MSTEAMSID, "") != "")
        {
            teams = new TeamsConnector(Path.Combine(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME, FilesAndFolders.TOKENCACHE_FILENAME));
            teams.LoginRequired += (s, e) => Log.Warn("Teams asks for a new login.", tag: Tag.Feature);
            teams.Connect();
        }
    }

    /// <summary>
    /// Whether any client gets the phone state.
    /// </summary>
    public bool IsEnabled => skype || teams != null;

    public void SetPresence(PresenceStates presenceStates)
    {
        if (presenceStates == last)
        {
            return;
        }
        last = presenceStates;
        var (skypePresence, availability, activity) = presenceStates.HasFlag(PresenceStates.OnThePhone) || presenceStates.HasFlag(PresenceStates.Ringing)
            ? (SkypePresence.Busy, "Busy", "InACall")
            : (SkypePresence.Free, "Available", "Available");
        if (skype)
        {
            SkypeIntegration.Instance.SetSkypePresence(skypePresence);
        }
        if (teams != null)
        {
            Task.Run(async () =>
            {
                try
                {
                    await teams.SetPresence(new TeamsPresence { Availability = availability, Activity = activity });
                }
                catch (Exception ex)
                {
                    Log.Error("Error setting the Teams presence.", tag: Tag.Feature, exception: ex);
                }
            });
        }
    }

    public void Dispose()
    {
        teams?.Dispose();
    }
}
