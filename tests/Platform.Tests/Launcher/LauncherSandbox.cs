using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.CSharp;

namespace Platform.Tests.Launcher
{
    /// <summary>
    /// One product in a private HOME: a local folder standing for the UNC share (MONO_IOMAP maps
    /// "\\tmp\x" to /tmp/x), a launcher folder with launcher.xml, and a test app built per version
    /// that uses BackgroundUpdater the way the real app does and logs what it sees.
    /// </summary>
    internal sealed class LauncherSandbox : IDisposable
    {
        internal static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        internal const string Product = "TestProduct";
        internal readonly string Root, Home, Source, LauncherDir, Output, Company;
        private readonly List<string> versions = new List<string>();

        internal string LocalApp => Path.Combine(Home, ".local", "share", Company, Product);
        internal string Roaming => Path.Combine(Home, ".config", Company, Product);
        internal string ProgramData => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company);
        internal string InstalledExe => Path.Combine(LocalApp, "bin", "TestApp.exe");

        internal LauncherSandbox()
        {
            Root = Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Home = Dir(Root, "home");
            Source = Dir(Root, "source");
            LauncherDir = Dir(Root, "launcher");
            Output = Path.Combine(Root, "app.log");
            Company = "VelrovoTest" + Path.GetFileName(Root).Substring(14);
            foreach (var f in Directory.GetFiles(Bin).Where(f => f.EndsWith(".dll") || Path.GetFileName(f).StartsWith("launcher.exe")))
                File.Copy(f, Path.Combine(LauncherDir, Path.GetFileName(f)));
            WriteLauncherXml(UncSource);
        }

        internal string UncSource => "\\\\" + Source.TrimStart('/').Replace('/', '\\');

        internal void WriteLauncherXml(string downloadSource, string domain = "") => File.WriteAllText(Path.Combine(LauncherDir, "launcher.xml"),
            $"<?xml version=\"1.0\"?>\n<LauncherConfigFile>\n  <DownloadSource>{downloadSource}</DownloadSource>\n  <Domain>{domain}</Domain>\n  <AppDisplayName_DE>Test-App</AppDisplayName_DE>\n  <AppDisplayName_EN>Test App</AppDisplayName_EN>\n  <CompanyName>{Company}</CompanyName>\n  <ProductFolder>{Product}</ProductFolder>\n</LauncherConfigFile>\n");

        private static string Dir(params string[] parts) => Directory.CreateDirectory(Path.Combine(parts)).FullName;

        /// <summary>
        /// Puts version's zip (update/TestApp.exe and TestApp.hash) at the source and makes it the
        /// production version in version.xml.
        /// </summary>
        internal void Publish(string version, bool goodHash = true, string patchNotesSource = "", string domainRule = "")
        {
            var pkg = Dir(Root, "pkg-" + version, "update");
            var exe = BuildApp(version, pkg);
            var md5 = goodHash ? Md5(exe) : new string('0', 32);
            File.WriteAllText(Path.Combine(pkg, "TestApp.hash"), "TestApp.exe;" + md5 + "\r\n");
            Dir(Source, "Production");
            var zip = Path.Combine(Source, "Production", "TestApp-" + version + ".zip");
            File.Delete(zip);
            ZipFile.CreateFromDirectory(Path.GetDirectoryName(pkg), zip, CompressionLevel.Fastest, false);
            versions.Add(version);
            File.WriteAllText(Path.Combine(Source, "version.xml"), "<?xml version=\"1.0\"?>\n<RemoteVersionFile>\n" +
                "  <DefaultAutoInstallUpdates>true</DefaultAutoInstallUpdates>\n  <ExeName>TestApp.exe</ExeName>\n" +
                $"  <ProductionVersion>{version}</ProductionVersion>\n  <ProductionDownloadRoot>Production</ProductionDownloadRoot>\n" +
                "  <ProductionArtifactPattern>TestApp-$V$.zip</ProductionArtifactPattern>\n" +
                $"  <PatchNotesSource>{patchNotesSource}</PatchNotesSource>\n  <Domains><string>{domainRule}</string></Domains>\n  <ServerVersions>\n" +
                string.Concat(versions.Select(v => $"    <ServerVersionEntry><Version>{v}</Version></ServerVersionEntry>\n")) +
                "  </ServerVersions>\n</RemoteVersionFile>\n");
        }

        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        internal static string Md5(string file)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", "").ToLowerInvariant();
        }

        private string BuildApp(string version, string folder)
        {
            var src = AppSource.Replace("$V$", version).Replace("$OUT$", Output).Replace("$BIN$", Bin);
            var p = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(folder, "TestApp.exe") };
            p.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", Path.Combine(Bin, "Velrovo.Platform.SelfUpdate.dll") });
            using (var cs = new CSharpCodeProvider())
            {
                var r = cs.CompileAssemblyFromSource(p, src);
                if (r.Errors.HasErrors) throw new Exception(string.Join("\n", r.Errors.Cast<CompilerError>()));
            }
            return p.OutputAssembly;
        }

        // The test app: reports its start, reports startup OK, waits for the update and what's-new
        // events, and with --install-update hands an available update to the launcher.
        private const string AppSource = @"
using System; using System.IO; using System.Linq; using System.Reflection; using System.Threading;
[assembly: AssemblyVersion(""$V$.0"")] [assembly: AssemblyInformationalVersion(""$V$"")]
static class TestApp {
  static void Log(string s) { lock (typeof(TestApp)) File.AppendAllText(@""$OUT$"", s + ""\n""); }
  static void Main(string[] a) {
    Log(""start|$V$|"" + string.Join(""|"", a));
    AppDomain.CurrentDomain.AssemblyResolve += (s, e) => { var f = Path.Combine(@""$BIN$"", new AssemblyName(e.Name).Name + "".dll""); return File.Exists(f) ? Assembly.LoadFrom(f) : null; };
    try { Run(a.Contains(""--install-update"")); } catch (Exception e) { Log(""error|"" + e.Message); }
    Log(""exit|$V$"");
  }
  static void Run(bool install) {
    var u = new Velrovo.Platform.SelfUpdate.BackgroundUpdater();
    var upd = new ManualResetEvent(false); var wn = new ManualResetEvent(false);
    u.UpdateInformation += (s, e) => { Log(""update|"" + e.UpdateAvailable + ""|"" + e.LatestUsableVersion); if (install && e.UpdateAvailable) Log(""install|"" + u.InstallUpdate()); upd.Set(); };
    u.WhatsNewInformation += (s, e) => { Log(""whatsnew|"" + e.PatchNotesInfo.PatchNotesAvailable + ""|"" + e.PatchNotesInfo.Version); wn.Set(); };
    Log(""init|"" + u.Initialize());
    u.SetStartupOK(true);
    upd.WaitOne(10000); if (install) wn.WaitOne(10000);
    u.Dispose();
  }
}";

        private ProcessStartInfo Psi(string exe, IEnumerable<string> args, string workDir)
        {
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(s => "\"" + s + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = workDir,
            };
            psi.EnvironmentVariables["HOME"] = Home;
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Home, ".local", "share");
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Home, ".config");
            psi.EnvironmentVariables["LANG"] = "en_US.UTF-8";
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return psi;
        }

        /// <summary>
        /// Runs the launcher to its end and returns its exit code. With pressEnter, Return is
        /// typed into the display every second (dismissing a message box) and the count is
        /// handed back.
        /// </summary>
        internal int RunLauncher(string[] args, out int enterPresses, bool pressEnter = false)
        {
            enterPresses = 0;
            var psi = Psi(Path.Combine(LauncherDir, "launcher.exe"), args, LauncherDir);
            psi.RedirectStandardOutput = psi.RedirectStandardError = true;
            var output = new System.Text.StringBuilder();
            using (var p = Process.Start(psi))
            {
                p.OutputDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
                p.ErrorDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
                p.BeginOutputReadLine(); p.BeginErrorReadLine();
                var until = DateTime.Now.AddSeconds(90);
                while (!p.WaitForExit(1000) && DateTime.Now < until)
                    if (pressEnter && X11.PressReturn()) enterPresses++;
                if (!p.HasExited) { Process.Start("kill", "-QUIT " + p.Id).WaitForExit(); Thread.Sleep(2000); p.Kill(); Thread.Sleep(500); throw new TimeoutException("launcher did not end: " + LogTail + "\n" + output); }
                return p.ExitCode;
            }
        }

        internal int RunLauncher(params string[] args) => RunLauncher(args, out _);

        internal void StartApp(params string[] args) => Process.Start(Psi(InstalledExe, args, Root)).Dispose();

        /// <summary>
        /// Waits until the app has logged its count-th exit and returns all lines logged so far.
        /// </summary>
        internal string[] WaitForAppExits(int count)
        {
            var until = DateTime.Now.AddSeconds(90);
            string[] lines = new string[0];
            while (DateTime.Now < until)
            {
                lines = File.Exists(Output) ? File.ReadAllLines(Output) : lines;
                if (lines.Count(l => l.StartsWith("exit|")) >= count) return lines;
                Thread.Sleep(250);
            }
            throw new TimeoutException("app log: " + string.Join(" / ", lines));
        }

        private string LogTail => File.Exists(Path.Combine(LocalApp, Product + "_install.log")) ? InstallLog.Substring(Math.Max(0, InstallLog.Length - 3000)) : "";

        internal string InstallLog => File.ReadAllText(Path.Combine(LocalApp, Product + "_install.log"));

        /// <summary>
        /// Waits until the launcher started by the app (InstallUpdate) has written its last line.
        /// </summary>
        internal void WaitForLauncherExit(string mode)
        {
            var until = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < until && !(InstallLog.Contains(mode) && InstallLog.Contains("AppInstaller exiting."))) Thread.Sleep(250);
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch { }
            try { Directory.Delete(ProgramData, true); } catch { }
        }
    }

    /// <summary>
    /// Types a key into the X display the tests run on (Xvfb), the way a user answers a dialog.
    /// </summary>
    internal static class X11
    {
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern byte XKeysymToKeycode(IntPtr display, UIntPtr keysym);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool isPress, UIntPtr delay);

        internal static bool PressReturn()
        {
            var d = XOpenDisplay(null);
            if (d == IntPtr.Zero) return false;
            uint key = XKeysymToKeycode(d, (UIntPtr)0xff0d);
            XTestFakeKeyEvent(d, key, true, UIntPtr.Zero);
            XTestFakeKeyEvent(d, key, false, UIntPtr.Zero);
            XFlush(d);
            XCloseDisplay(d);
            return true;
        }
    }
}
