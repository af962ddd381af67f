/*
 * Declares the internal delegate type for handlers notified when uninstallation completes.
 */
using Microsoft.Win32;
using System.Security.Cryptography;
using Velrovo.Platform.SelfUpdate.ConfigFiles;

namespace Velrovo.Platform.SelfUpdate
{
  internal delegate void UninstallCompletedEventHandler(object sender, UninstallCompletedEventArgs e);
}
