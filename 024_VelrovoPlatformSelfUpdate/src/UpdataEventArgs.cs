/*
 * Declares the public delegates for update information and progress, and UpdateProgressState, the
 * states an update can report.
 */
using Velrovo.Platform.SelfUpdate.ConfigFiles;

namespace Velrovo.Platform.SelfUpdate
{
  public delegate void UpdateInformationEventHandler(object sender, UpdateInformationEventArgs e);
  public delegate void UpdateProgressEventHandler(object sender, UpdateProgressEventArgs e);

  public enum UpdateProgressState
  {
    WaitingForProcessExit,
    UninstallingApp,
    ContactingUpdateServer,
    PerformingVersionCompare,
    DownloadingUpdate,
    UnzippingUpdate,
    VerifyingUpdate,
    VerifyingInstallation,
    ApplyingUpdate,
    RemovingOldVersion,
    DisplayPatchnotes,
    DisplayMsiWarning,
    LaunchingApplication,
    /// <summary>
    /// Its value, 13, equals the count of real states, so it can bound loops or arrays over them.
    /// </summary>
    MAX_VALUE  // keep this last (since it is not a real value).
  }



}
