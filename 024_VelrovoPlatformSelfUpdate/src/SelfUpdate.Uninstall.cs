using System.Windows.Forms;
using Microsoft.Win32;
using Velrovo.Platform.SelfUpdate.ConfigFiles;

namespace Velrovo.Platform.SelfUpdate
{
#pragma warning disable CS8602 // Dereference of a possibly null reference.
#pragma warning disable CS8604 // Possible null reference argument.

  internal enum UninstallResult
  {
    /// <summary>
    /// Zero means success, like UpdateCheckResult.
    /// </summary>
    Success = 0,
    /// <summary>
    /// The app was still running, so the uninstall could not go ahead.
    /// </summary>
    FailedProcessRunning = 1,
    FailedCleanup = 2
  }

}
