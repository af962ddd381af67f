/*
 * Declares the public update-check-finished and internal progress delegates and the
 * UpdateCheckResult codes, which cover success, install, hash and launch failures, reinstall
 * prompts, aborts and uninstall outcomes.
 */
using Microsoft.Win32;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Velrovo.Platform.Logging;

namespace Velrovo.Platform.SelfUpdate
{
  public delegate void UpdateCheckFinishedEventHandler(object sender, UpdateCheckFinishedEventArgs e);
  internal delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

  #region Enums
  /// <summary>
  /// Explicit values keep each code's number stable if members are reordered.
  /// </summary>
  public enum UpdateCheckResult
  {
    Success = 0,
    InstallFailed = 1,
    AskForReinstall = 2,
    FailedLocalFileAccess = 3,
    FailedWithException = 4,
    FailedHashCheck = 5,
    FailedAppNotLaunchable = 6,
    Aborted = 7,
    UninstallSuccess = 8,
    UninstallFailed = 9
  }
  #endregion

}
