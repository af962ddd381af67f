using System;
using System.IO;

namespace Backend.Tests.Data
{
    /// <summary>
    /// Points ApplicationData (XDG_CONFIG_HOME) at one temp folder for the whole run, before the
    /// app database (016) or the search cache (037) first read it.
    /// </summary>
    internal static class TestConfigHome
    {
        internal static readonly string Folder = Create();

        private static string Create()
        {
            var folder = Path.Combine(Path.GetTempPath(), "confighome-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            return folder;
        }
    }
}
