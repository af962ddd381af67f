// Stand-in for the outside web services of the CRM, meeting and presence connectors: start it with
// `dotnet run --project stubs/CloudServices -- <port> <data.json> [ca.pem]`. It serves plain HTTP on
// 127.0.0.1:<port>, and, used as HTTP proxy, answers CONNECT for the fixed host names with TLS
// certificates of its own test authority, which it writes to ca.pem.
using System;
using System.IO;
using System.Threading;

namespace CloudServices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: CloudServices <port> <data.json> [ca.pem]");
                return 2;
            }
            using var server = new CloudServer(args[1]);
            server.Start(int.Parse(args[0]));
            if (args.Length > 2)
                File.WriteAllText(args[2], server.Authority.ExportCertificatePem());
            Console.WriteLine($"listening on http://127.0.0.1:{server.Port}/");
            using var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            return 0;
        }
    }
}
