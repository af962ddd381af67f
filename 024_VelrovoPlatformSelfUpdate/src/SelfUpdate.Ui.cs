/*
 * Declares PatchNotesViewStyle, whose two values choose whether patch notes are shown as a
 * top-most window or not.
 */
using Microsoft.Win32;
using System.IO.Compression;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Velrovo.Platform.Logging;
using System.Diagnostics.Eventing.Reader;

namespace Velrovo.Platform.SelfUpdate
{
  public enum PatchNotesViewStyle
  {
    TopMost,
    NotTopMost
  }

}
