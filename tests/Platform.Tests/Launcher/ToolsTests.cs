using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Platform.Tests.Launcher
{
    /// <summary>
    /// HashChecker.exe and IxnoTec.exe, run under Mono as the console programs they are.
    /// </summary>
    public class ToolsTests : IDisposable
    {
        private readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tools-test-" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;

        public void Dispose() => Directory.Delete(root, true);

        private static string Run(string exe, string args, string tmpDir = null)
        {
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true };
            if (tmpDir != null) psi.EnvironmentVariables["TMPDIR"] = tmpDir;
            using (var p = Process.Start(psi))
            {
                var output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                return output;
            }
        }

        [Fact]
        public void HashChecker_WritesTheHashFileOfAFolderAndReportsAChangedFile()
        {
            var exe = Path.Combine(LauncherSandbox.Bin, "HashChecker.exe");
            var dir = Directory.CreateDirectory(Path.Combine(root, "app")).FullName;
            File.WriteAllText(Path.Combine(dir, "a.txt"), "alpha");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "beta");

            Assert.Contains("2 files checked", Run(exe, $"-dir \"{dir}\" -o app.hash"));
            var lines = File.ReadAllLines(Path.Combine(dir, "app.hash"));
            Assert.Contains("a.txt;" + LauncherSandbox.Md5(Path.Combine(dir, "a.txt")), lines);
            Assert.Contains(Path.Combine("sub", "b.txt") + ";" + LauncherSandbox.Md5(Path.Combine(dir, "sub", "b.txt")), lines);

            Assert.Contains("Failed files  : 0", Run(exe, $"-i app.hash -dir \"{dir}\""));

            File.WriteAllText(Path.Combine(dir, "a.txt"), "changed");
            var check = Run(exe, $"-dir \"{dir}\" -i app.hash");
            Assert.Contains("ERROR: Hash check failed for file: \"" + Path.Combine(dir, "a.txt") + "\"", check);
            Assert.Contains("Failed files  : 1", check);

            Assert.Contains("Specify only either -i or -o", Run(exe, $"-dir \"{dir}\" -i app.hash -o x.hash"));
            Assert.Contains("Usage", Run(exe, $"-dir \"{dir}\" -o"));

            // Generated again, the hash file leaves itself out, so the next check still passes.
            Assert.Contains("2 files checked", Run(exe, $"-dir \"{dir}\" -o app.hash"));
            Assert.Contains("Failed files  : 0", Run(exe, $"-dir \"{dir}\" -i app.hash"));
        }

        [Fact]
        public void IxnoTec_TheTempCopyDeletesTheFolderOnlyWithTheMatchingToken()
        {
            var tmp = Directory.CreateDirectory(Path.Combine(root, "tmp")).FullName;
            var product = Directory.CreateDirectory(Path.Combine(root, "product")).FullName;
            File.Copy(Path.Combine(LauncherSandbox.Bin, "IxnoTec.exe"), Path.Combine(product, "IxnoTec.exe"));
            File.WriteAllText(Path.Combine(product, "data.bin"), "x");

            // A wrong token: nothing is deleted, and both token files are used up.
            var other = Directory.CreateDirectory(Path.Combine(root, "other")).FullName;
            File.WriteAllText(Path.Combine(other, "ixnotec.dat"), "right");
            File.WriteAllText(Path.Combine(tmp, "ixnotec.dat"), "right");
            File.Copy(Path.Combine(LauncherSandbox.Bin, "IxnoTec.exe"), Path.Combine(tmp, "IxnoTec.exe"));
            Run(Path.Combine(tmp, "IxnoTec.exe"), $"\"{other}/\" \"wrong\"", tmp);
            Assert.True(Directory.Exists(other));
            Assert.False(File.Exists(Path.Combine(other, "ixnotec.dat")));
            Assert.False(File.Exists(Path.Combine(tmp, "ixnotec.dat")));

            // Started from the product folder, it copies itself to temp and the copy deletes it.
            Assert.Contains("PID", Run(Path.Combine(product, "IxnoTec.exe"), "", tmp));
            var until = DateTime.Now.AddSeconds(30);
            while (Directory.Exists(product) && DateTime.Now < until) Thread.Sleep(200);
            Assert.False(Directory.Exists(product));
            Assert.True(Directory.Exists(other));
            Thread.Sleep(1500); // the copy pauses once more after deleting
        }
    }
}
