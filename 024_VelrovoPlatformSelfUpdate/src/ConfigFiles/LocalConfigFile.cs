/*
 * Holds per-user launcher state: update preferences, the last known user and domain, the launcher
 * location and startup status.
 */
using System;

namespace Velrovo.Platform.SelfUpdate.ConfigFiles
{
  [Serializable]
  public class LocalConfigFile
  {
    [NonSerialized]
    public static readonly string FILENAME = "_localConfig.xml";

    [NonSerialized]
    public string LocationOnDisk = "";
    public bool CheckForUpdatesOnStartup = false;
    public bool IsUsingAlpha = false;
    public string BackgroundUpdateCheckTimeHour = "";

    public string LastKnownUser = "";
    public string LastKnownDomain = "";
    /// <summary>
    /// Lowercases both parts around '@', so User1 and DOM give user1@dom; with the empty defaults
    /// it yields just '@'.
    /// </summary>
    internal string AlphaUsername { get { return LastKnownUser.ToLower() + "@" + LastKnownDomain.ToLower(); } }

    public string LauncherLocation = "";

    public string ExeName = "";
    public bool LastStartupOk = false;
  }
}
