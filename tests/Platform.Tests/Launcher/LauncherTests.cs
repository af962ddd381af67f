using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;

namespace Platform.Tests.Launcher
{
    /// <summary>
    /// The launcher (launcher.exe under Mono, on the Xvfb display the tests run on) against a
    /// local folder standing for its UNC share.
    /// </summary>
    public class LauncherTests
    {
        private static string InstalledVersion(LauncherSandbox s) => FileVersionInfo.GetVersionInfo(s.InstalledExe).ProductVersion;

        [Fact]
        public void FirstStart_InstallsTheVersionAndStartsTheAppWithTheArguments()
        {
            using (var s = new LauncherSandbox())
            {
                s.Publish("1.0.0");
                Assert.Equal(0, s.RunLauncher("--foo", "a b"));
                var log = s.WaitForAppExits(1);
                Assert.Equal("start|1.0.0|--foo|a b", log[0]);
                Assert.Contains("init|True", log);
                Assert.Contains("update|False|1.0.0", log);
                Assert.Equal("1.0.0", InstalledVersion(s));
                Assert.Contains("Hash check completed: Success=True.", s.InstallLog);
                Assert.True(File.Exists(Path.Combine(s.LocalApp, LauncherSandbox.Product + "_localConfig.xml")));
                Assert.True(File.Exists(Path.Combine(s.ProgramData, LauncherSandbox.Product, LauncherSandbox.Product + "_localUsers.xml")));
            }
        }

        [Fact]
        public void InstallMode_InstallsWithoutStartingTheApp()
        {
            using (var s = new LauncherSandbox())
            {
                s.Publish("1.0.0");
                Assert.Equal(0, s.RunLauncher("--install", "--silent"));
                Assert.Equal("1.0.0", InstalledVersion(s));
                Assert.Contains("No install script available.", s.InstallLog);
                Thread.Sleep(1000);
                Assert.False(File.Exists(s.Output));
            }
        }

        [Fact]
        public void LaterStart_CurrentVersionIsStartedWithoutDownload()
        {
            using (var s = new LauncherSandbox())
            {
                s.Publish("1.0.0");
                Assert.Equal(0, s.RunLauncher());
                s.WaitForAppExits(1);
                // Without the zip at the source a download would fail.
                File.Delete(Path.Combine(s.Source, "Production", "TestApp-1.0.0.zip"));
                Assert.Equal(0, s.RunLauncher("--second"));
                Assert.Contains("start|1.0.0|--second", s.WaitForAppExits(2));
                Assert.Contains("Installation is up-to-date. Launching.", s.InstallLog);
            }
        }

        [Fact]
        public void NewerVersion_IsAppliedAndAPatchWithWrongHashIsRefused()
        {
            using (var s = new LauncherSandbox())
            {
                s.Publish("1.0.0");
                Assert.Equal(0, s.RunLauncher());
                s.WaitForAppExits(1);

                s.Publish("1.1.0");
                Assert.Equal(0, s.RunLauncher());
                Assert.Equal("start|1.1.0|", s.WaitForAppExits(2).Last(l => l.StartsWith("start|")));
                Assert.Equal("1.1.0", InstalledVersion(s));

                s.Publish("1.2.0", goodHash: false);
                Assert.Equal(0, s.RunLauncher());
                Assert.Equal("start|1.1.0|", s.WaitForAppExits(3).Last(l => l.StartsWith("start|")));
                Assert.Equal("1.1.0", InstalledVersion(s));
                Assert.Contains("Hash check of patch failed.", s.InstallLog);
            }
        }

        [Fact]
        public void Uninstall_RemovesTheInstallationAndKeepsRoamingOnlyWhenAsked()
        {
            using (var s = new LauncherSandbox())
            {
                s.Publish("1.0.0");
                Assert.Equal(0, s.RunLauncher());
                s.WaitForAppExits(1);
                Directory.CreateDirectory(s.Roaming);
                File.WriteAllText(Path.Combine(s.Roaming, "settings.xml"), "<settings/>");

                Assert.Equal(0, s.RunLauncher("--uninstall", "--keeproaming"));
                Assert.False(Directory.Exists(Path.Combine(s.Home, ".local", "share", s.Company)));
                Assert.False(Directory.Exists(Path.Combine(s.ProgramData, LauncherSandbox.Product)));
                Assert.True(File.Exists(Path.Combine(s.Roaming, "settings.xml")));

                Assert.Equal(0, s.RunLauncher("--uninstall"));
                Assert.False(Directory.Exists(Path.Combine(s.Home, ".config", s.Company)));
            }
        }

        [Fact]
        public void MissingOrBrokenConfig_ShowsTheErrorAndEndsWithFailedConfig()
        {
            using (var s = new LauncherSandbox())
            {
                File.Delete(Path.Combine(s.LauncherDir, "launcher.xml"));
                Assert.Equal(2, s.RunLauncher(new string[0], out var presses, pressEnter: true)); // ReturnCode.FAILED_CONFIG
                Assert.True(presses > 0);

                File.WriteAllText(Path.Combine(s.LauncherDir, "launcher.xml"), "<LauncherConfigFile><DownloadSource>");
                Assert.Equal(2, s.RunLauncher(new string[0], out presses, pressEnter: true));
                Assert.True(presses > 0);
                Assert.False(Directory.Exists(s.LocalApp));
            }
        }

        [Fact]
        public void BackgroundUpdater_FindsTheUpdateAndPatchNotesAndHandsTheUpdateToTheLauncher()
        {
            var port = LauncherSandbox.FreePort();
            using (var notes = new HttpListener())
            using (var s = new LauncherSandbox())
            {
                // Patch notes exist for 1.0.0 only: the launcher finds none to show for 1.1.0.
                notes.Prefixes.Add($"http://127.0.0.1:{port}/notes/");
                notes.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var c = notes.GetContext();
                            var found = c.Request.Url.AbsolutePath.EndsWith("/whatsnew.php") && c.Request.QueryString["ver"] == "1.0.0";
                            c.Response.StatusCode = found ? 200 : 404;
                            var body = System.Text.Encoding.UTF8.GetBytes(found ? "<html>notes</html>" : "");
                            c.Response.OutputStream.Write(body, 0, body.Length);
                            c.Response.Close();
                        }
                    }
                    catch { }
                }) { IsBackground = true }.Start();

                s.Publish("1.0.0");
                Assert.Equal(0, s.RunLauncher());
                s.WaitForAppExits(1);

                s.Publish("1.1.0", patchNotesSource: $"http://127.0.0.1:{port}/notes/");
                s.StartApp("--install-update");
                var log = s.WaitForAppExits(3);
                Assert.Contains("update|True|1.1.0", log);
                Assert.Contains("install|True", log);
                Assert.Contains("whatsnew|True|1.0.0", log);
                Assert.Equal("start|1.1.0|", log.Last(l => l.StartsWith("start|")));
                Assert.Equal("1.1.0", InstalledVersion(s));
                s.WaitForLauncherExit("AppInstaller starting in apply update mode.");
                Assert.Contains("AppInstaller exiting.", s.InstallLog);
            }
        }

        [Fact]
        public void DomainRule_KeepsTheDomainOnItsVersion()
        {
            using (var s = new LauncherSandbox())
            {
                s.WriteLauncherXml(s.UncSource, "corp");
                s.Publish("1.0.0");
                Assert.Equal(0, s.RunLauncher());
                s.WaitForAppExits(1);

                s.Publish("1.1.0", domainRule: "corp=1.0.0");
                Assert.Equal(0, s.RunLauncher());
                Assert.Equal("start|1.0.0|", s.WaitForAppExits(2).Last(l => l.StartsWith("start|")));
                Assert.Equal("1.0.0", InstalledVersion(s));
                Assert.Contains("Domain restrictions apply.", s.InstallLog);
            }
        }

        [Fact]
        public void SourceUnreachable_LaterStartLaunchesTheInstalledVersionAndSilentFirstStartFailsWithoutDialog()
        {
            using (var s = new LauncherSandbox())
            {
                s.Publish("1.0.0");
                Assert.Equal(0, s.RunLauncher());
                s.WaitForAppExits(1);
                File.Delete(Path.Combine(s.Source, "version.xml"));
                Assert.Equal(0, s.RunLauncher("--again"));
                Assert.Contains("start|1.0.0|--again", s.WaitForAppExits(2));
                Assert.Contains("Did not receive a remote version file.", s.InstallLog);
            }
            using (var s = new LauncherSandbox())
            {
                // Silent: no dialog, and FAILED_OTHER as there is nothing to start.
                Assert.Equal(5, s.RunLauncher("--silent"));
                Assert.Contains("Error message can not be displayed due to silent mode.", s.InstallLog);
            }
        }

        [Fact]
        public void LastStartupFailed_TheUserIsAskedAndYesReinstalls()
        {
            using (var s = new LauncherSandbox())
            {
                s.Publish("1.0.0");
                Assert.Equal(0, s.RunLauncher());
                s.WaitForAppExits(1);
                // As if the app had not come up: it never reported its startup as OK.
                var config = Path.Combine(s.LocalApp, LauncherSandbox.Product + "_localConfig.xml");
                File.WriteAllText(config, File.ReadAllText(config).Replace("<LastStartupOk>true</LastStartupOk>", "<LastStartupOk>false</LastStartupOk>"));

                Assert.Equal(0, s.RunLauncher(new[] { "--after-crash" }, out var presses, pressEnter: true));
                Assert.True(presses > 0);
                Assert.Contains("start|1.0.0|--after-crash", s.WaitForAppExits(2));
                Assert.Contains("AskForReinstall: User decided to reinstall the app.", s.InstallLog);
                Assert.Contains("Deleting app bin folder.", s.InstallLog);
            }
        }
    }
}
