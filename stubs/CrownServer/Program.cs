// Start command of the stand-in for the phone system's server API (see CrownServer.cs):
//   dotnet run --project stubs/CrownServer -- <port> <data.xml> [certificate.pfx [password]]
// Without a certificate it makes its own for 127.0.0.1 and writes the authority that signed it
// to crownserver-ca.crt in the working folder; clients must trust that authority.
using System.Security.Cryptography.X509Certificates;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: CrownServer <port> <data.xml> [certificate.pfx [password]]");
    return 2;
}
X509Certificate2 certificate;
if (args.Length > 2)
{
    certificate = X509CertificateLoader.LoadPkcs12FromFile(args[2], args.Length > 3 ? args[3] : null);
}
else
{
    certificate = CrownServer.CrownServer.CreateCertificate(out var authority);
    File.WriteAllText("crownserver-ca.crt", authority.ExportCertificatePem());
    Console.WriteLine("Certificate authority written to " + Path.GetFullPath("crownserver-ca.crt"));
}
using var server = new CrownServer.CrownServer(int.Parse(args[0]), args[1], certificate);
Console.WriteLine($"CrownServer listening on https://127.0.0.1:{server.Port}{CrownServer.CrownServer.EndpointPath}; Ctrl+C stops it.");
var done = new ManualResetEventSlim();
Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
done.Wait();
return 0;
