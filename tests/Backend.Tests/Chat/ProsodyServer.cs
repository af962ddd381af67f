using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Backend.Tests.Chat;

/// <summary>
/// Debian's prosody run from a temp folder on a free 127.0.0.1 port: plain c2s with SASL PLAIN,
/// carbons and the message archive; the users given share one roster group (mod_groups).
/// </summary>
public sealed class ProsodyServer : IDisposable
{
    public const string Host = "localhost";
    public const string Password = "secret";
    private Process _process = null!;
    public string Folder { get; } = Directory.CreateTempSubdirectory("prosody").FullName;
    public int Port { get; private set; }

    public ProsodyServer(params string[] users)
    {
        File.WriteAllText(Path.Combine(Folder, "groups.txt"), "[Team]\n" + string.Concat(users.Select(u => $"{u}@{Host}\n")));
        // Another program may take the free port first: then prosody logs that it could not open it, and a new one is tried.
        for (var attempt = 0; ; attempt++)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var config = WriteConfig();
            if (attempt == 0)
                foreach (var user in users) Run("prosodyctl", $"--config {config} register {user} {Host} {Password}").WaitForExit();

            _process = Run("prosody", $"--config {config}");
            var log = Path.Combine(Folder, "prosody.log");
            var deadline = DateTime.Now.AddSeconds(20);
            string text;
            do
            {
                Thread.Sleep(100);
                text = File.Exists(log) ? File.ReadAllText(log) : "";
                if (text.Contains($"Activated service 'c2s' on [127.0.0.1]:{Port}")) return;
            } while (!text.Contains("Failed to open server port") && !_process.HasExited && DateTime.Now < deadline);

            Stop();
            if (attempt == 2) throw new InvalidOperationException("prosody did not start: " + text);
        }
    }

    private string WriteConfig()
    {
        var config = Path.Combine(Folder, "prosody.cfg.lua");
        File.Delete(Path.Combine(Folder, "prosody.log"));
        File.WriteAllText(config, $$"""
            run_as_root = true
            daemonize = false
            data_path = "{{Folder}}"
            interfaces = { "127.0.0.1" }
            c2s_ports = { {{Port}} }
            c2s_require_encryption = false
            allow_unencrypted_plain_auth = true
            authentication = "internal_plain"
            modules_enabled = { "roster", "saslauth", "disco", "carbons", "mam", "groups", "pep", "ping" }
            modules_disabled = { "s2s", "tls", "posix" }
            groups_file = "{{Folder}}/groups.txt"
            archive_expires_after = "never"
            log = { debug = "{{Folder}}/prosody.log" }
            VirtualHost "{{Host}}"
            """);
        return config;
    }

    private static Process Run(string file, string arguments) =>
        Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false })!;

    private void Stop()
    {
        if (!_process.HasExited) _process.Kill();
        _process.WaitForExit(5000);
    }

    public void Dispose()
    {
        Stop();
        try
        {
            Directory.Delete(Folder, true);
        }
        catch (IOException)
        {
            // a store file reopened meanwhile; the temp folder is left behind
        }
    }
}
