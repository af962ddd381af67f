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
    private readonly Process _process;
    public string Folder { get; } = Directory.CreateTempSubdirectory("prosody").FullName;
    public int Port { get; }

    public ProsodyServer(params string[] users)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var config = Path.Combine(Folder, "prosody.cfg.lua");
        File.WriteAllText(Path.Combine(Folder, "groups.txt"), "[Team]\n" + string.Concat(users.Select(u => $"{u}@{Host}\n")));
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
        foreach (var user in users) Run("prosodyctl", $"--config {config} register {user} {Host} {Password}").WaitForExit();

        _process = Run("prosody", $"--config {config}");
        var deadline = DateTime.Now.AddSeconds(20);
        while (true)
        {
            try
            {
                using var probe = new TcpClient("127.0.0.1", Port);
                return;
            }
            catch (SocketException) when (DateTime.Now < deadline && !_process.HasExited)
            {
                Thread.Sleep(100);
            }
        }
    }

    private static Process Run(string file, string arguments) =>
        Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false })!;

    public void Dispose()
    {
        if (!_process.HasExited) _process.Kill();
        _process.WaitForExit(5000);
        Directory.Delete(Folder, true);
    }
}
