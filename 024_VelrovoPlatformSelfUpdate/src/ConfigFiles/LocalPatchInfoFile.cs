/*
 * Records the outcome of an update check as five plain properties, filled either one by one or
 * copied at once from UpdateInformationEventArgs.
 */
using System;

namespace Velrovo.Platform.SelfUpdate.ConfigFiles
{
  [Serializable]
  public class LocalPatchInfoFile
  {
    [NonSerialized]
    public static readonly string FILENAME = "patchInfo.xml";

    public LocalPatchInfoFile()
    {
    }

    /// <summary>
    /// Copies the five values at construction; a null argument throws NullReferenceException.
    /// </summary>
    public LocalPatchInfoFile(UpdateInformationEventArgs e)
    {
      UpdateAvailable = e.UpdateAvailable;
      MsiUpdateRequired = e.MsiUpdateRequired;
      LatestVersionOnServer = e.LatestVersionOnServer;
      LatestUsableVersion = e.LatestUsableVersion;
      IsEligibleForAlpha = e.IsEligibleForAlpha;
    }


    public bool UpdateAvailable { get; set; }
    public bool MsiUpdateRequired { get; set; }
    public string LatestVersionOnServer { get; set; }
    public string LatestUsableVersion { get; set; }
    public bool IsEligibleForAlpha { get; set; }
  }
}
