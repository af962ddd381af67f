/*
 * Holds launcher settings and derives the installer's name and location from them, choosing how to
 * join the path by whether the download source is a UNC share.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Velrovo.Platform.SelfUpdate.ConfigFiles
{
  [Serializable]
  public class LauncherConfigFile
  {
    [NonSerialized]
    public static readonly string FILENAME = "launcher.xml";

    [NonSerialized]
    public string LocationOnDisk = "";

    public string DownloadSource = "";

    public string AppDisplayName_DE = "";
    public string AppDisplayName_EN = "";
    public string CompanyName = "";
    public string ProductFolder = "";
    public string Domain = "";
    public string LauncherVersion = "1.0.0";

    public bool IsWebSource { get { return DownloadSource.StartsWith("http://") || DownloadSource.StartsWith("https://"); } }
    public bool IsUNCSource { get { return DownloadSource.StartsWith(@"\\"); } }
    public string MsiFileName { get { return CompanyName + "_" + ProductFolder + ".msi"; } }
    /// <summary>
    /// Sources starting with two backslashes go through Path.Combine; any other source, web or not,
    /// gets '/' only if it is missing, so source S with Co and Tool gives S/Co_Tool.msi.
    /// </summary>
    public string MsiFullDownloadFilename { get { return IsUNCSource ? Path.Combine(DownloadSource, MsiFileName) : DownloadSource + (DownloadSource.EndsWith("/") ? "" : "/") + MsiFileName; } }
  }
}
