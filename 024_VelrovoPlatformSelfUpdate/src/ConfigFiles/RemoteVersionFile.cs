/*
 * Describes the server's version file: production and alpha versions and download roots, artifact
 * patterns, domains, alpha users and a list of ServerVersionEntry items. Entries order by numeric
 * major, minor and patch, and any version not made of three integers compares as equal to every
 * other.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Velrovo.Platform.SelfUpdate.ConfigFiles
{
  [Serializable]
  public class RemoteVersionFile
  {
    [NonSerialized]
    public static readonly string FILENAME = "version.xml";
 
    public bool ShowWelcomeAfterInstall = false;
    public bool DefaultAutoInstallUpdates = false;
    public string ExeName = "";

    public string ProductionVersion = "";
    public string AlphaVersion = "";
    public string ProductionDownloadRoot = "";
    public string AlphaDownloadRoot = "";
    public string ProductionArtifactPattern = "";
    public string AlphaArtifactPattern = "";

    public List<string> Domains = new List<string>();
    public List<string> AlphaUsers = new List<string>();

    public bool HashCheckEnforced = true;
    public string PatchNotesSource = "";

    public List<ServerVersionEntry> ServerVersions = new List<ServerVersionEntry>();
  }

  [Serializable]
  public class ServerVersionEntry : IComparable, IComparable<ServerVersionEntry>
  {
    public string Version = "";
    public bool Release = true;
    public bool RequiresMsi = false;
    public bool Locked = false;

    /// <summary>
    /// Wraps the string in a temporary entry to reuse the numeric comparison; a malformed string on
    /// either side makes this and IsLessThanOrEqualTo both true.
    /// </summary>
    public bool IsGreaterThanOrEqualTo(string version)
    {
      ServerVersionEntry tmp = new ServerVersionEntry() { Version = version };
      return this.CompareTo(tmp) >= 0;
    }
    public bool IsLessThanOrEqualTo(string version)
    {
      ServerVersionEntry tmp = new ServerVersionEntry() { Version = version };
      return this.CompareTo(tmp) <= 0;
    }

    public int CompareTo(object obj)
    {
      if(obj is ServerVersionEntry)
      {
        return this.CompareTo((ServerVersionEntry)obj);
      }
      else
      {
        // Any other object falls back to culture-sensitive string comparison of Version, which
        // throws ArgumentException unless the object is a string.
        return this.Version.CompareTo(obj);
      }
    }

    public int CompareTo(ServerVersionEntry other)
    {
      int[] lV = this.SplitVersion();
      int[] rV = other.SplitVersion();

      // Example: 1.10.0 against 1.9.3 gives major 0 and minor 1, so 1 is returned and 1.10.0 ranks
      // higher, unlike plain string order.
      if (lV.Length == 3 && rV.Length == 3)
      {
        int major = lV[0] - rV[0];
        int minor = lV[1] - rV[1];
        int patch = lV[2] - rV[2];

        if (major == 0)
        {
          if (minor == 0)
          {
            return patch;
          }
          else
          {
            return minor;
          }
        }
        else
        {
          return major;
        }
      }
      else
      {
        return 0;
      }
    }

    private int[] SplitVersion()
    {
      string[] parts = this.Version.Split('.');
      if (parts.Length == 3)
      {
        try
        {
          // A non-numeric or overflowing part makes Convert throw; the catch turns that into the
          // empty array, which CompareTo treats as equal.
          return new int[] { Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]) };
        }
        catch
        {
        }
      }
      return new int[] { };
    }

    public override string ToString()
    {
      return $"{GetType().Name} {Version} {((Release) ? "release" : "alpha")}{((RequiresMsi) ? " with msi" : "")}";
    }
  }
}
