/*
 * Holds a list of local user names, initialised empty rather than null so it can be added to
 * directly.
 */
using System;
using System.Collections.Generic;

namespace Velrovo.Platform.SelfUpdate.ConfigFiles
{
  [Serializable]
  public class LocalUsersFile
  {
    [NonSerialized]
    public static readonly string FILENAME = "_localUsers.xml";

    [NonSerialized]
    public string LocationOnDisk = "";
    public List<string> LocalUsers = new List<string>();
  }
}
