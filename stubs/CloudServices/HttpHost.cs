// Stand-in plumbing for the outside web services: a small HTTP/1.1 server on 127.0.0.1 that also
// acts as HTTP proxy. A CONNECT to a fixed host name (zoom.us, graph.microsoft.com, ...) is
// answered with a TLS certificate for that name, issued by this server's own test authority.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CloudServices
{
    public sealed class Request
    {
        public string Method;
        public string Scheme = "http";
        public string Host;
        public string Path;
        public Dictionary<string, string> Query = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Headers = new(StringComparer.OrdinalIgnoreCase);
        public string Body = "";

        public string Header(string name) => Headers.TryGetValue(name, out var v) ? v : "";

        /// <summary>The form fields of an application/x-www-form-urlencoded body.</summary>
        public Dictionary<string, string> Form => ParseQuery(Body);

        public static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in (query ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
                result[Decode(i < 0 ? pair : pair[..i])] = i < 0 ? "" : Decode(pair[(i + 1)..]);
            }
            return result;
        }
    }

    public sealed class Response
    {
        public int Status = 200;
        public string Body = "";
        public string ContentType = "application/json; charset=utf-8";

        public Response(int status, string body) { Status = status; Body = body; }
    }

    public abstract class HttpHost : IDisposable
    {
        private TcpListener listener;
        private readonly CancellationTokenSource stop = new();
        private readonly ConcurrentDictionary<TcpClient, bool> clients = new();
        private readonly ConcurrentDictionary<string, X509Certificate2> hostCertificates = new();
        private readonly X509Certificate2 authority;

        /// <summary>The test certificate authority that signs the certificates for tunnelled hosts (public part).</summary>
        public X509Certificate2 Authority { get; }

        public int Port { get; private set; }

        protected HttpHost()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=CloudServices test authority", key, HashAlgorithmName.SHA256);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            authority = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
            Authority = X509CertificateLoader.LoadCertificate(authority.RawData);
        }

        protected abstract Response Handle(Request request);

        public void Start(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(stop.Token); }
                catch { return; }
                clients[client] = true;
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient client)
        {
            try
            {
                Stream stream = client.GetStream();
                string tunnelHost = null;
                while (!stop.IsCancellationRequested)
                {
                    var (line, headers) = await ReadHead(stream);
                    if (line == null) return;
                    var parts = line.Split(' ');
                    if (parts[0] == "CONNECT")
                    {
                        tunnelHost = parts[1].Split(':')[0];
                        await Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                        var ssl = new SslStream(stream, false);
                        await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions { ServerCertificate = CertificateFor(tunnelHost) });
                        stream = ssl;
                        continue;
                    }

                    var request = new Request { Method = parts[0], Headers = headers, Scheme = tunnelHost == null ? "http" : "https" };
                    var target = parts[1];
                    if (target.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    {
                        // Absolute form: a plain HTTP request sent through this server as proxy.
                        var uri = new Uri(target);
                        request.Host = uri.Authority;
                        target = uri.PathAndQuery;
                    }
                    else
                    {
                        request.Host = tunnelHost ?? request.Header("Host");
                    }
                    var q = target.IndexOf('?');
                    request.Path = Uri.UnescapeDataString(q < 0 ? target : target[..q]);
                    request.Query = Request.ParseQuery(q < 0 ? "" : target[(q + 1)..]);

                    if (request.Header("Expect").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        await Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    if (int.TryParse(request.Header("Content-Length"), out var length) && length > 0)
                    {
                        var body = new byte[length];
                        await stream.ReadExactlyAsync(body);
                        request.Body = Encoding.UTF8.GetString(body);
                    }

                    Response response;
                    try { response = Handle(request); }
                    catch (Exception e) { response = new Response(500, "{\"error\":{\"code\":\"InternalError\",\"message\":" + System.Text.Json.JsonSerializer.Serialize(e.Message) + "}}"); }

                    var bytes = Encoding.UTF8.GetBytes(response.Body);
                    var reason = response.Status switch { 200 => "OK", 201 => "Created", 204 => "No Content", 400 => "Bad Request", 401 => "Unauthorized", 404 => "Not Found", _ => "Error" };
                    await Write(stream, $"HTTP/1.1 {response.Status} {reason}\r\nContent-Type: {response.ContentType}\r\nContent-Length: {bytes.Length}\r\n\r\n");
                    await stream.WriteAsync(bytes);
                    await stream.FlushAsync();
                    if (request.Header("Connection").Equals("close", StringComparison.OrdinalIgnoreCase)) return;
                }
            }
            catch
            {
                // A client that goes away ends its connection only.
            }
            finally
            {
                clients.TryRemove(client, out _);
                client.Dispose();
            }
        }

        private static async Task<(string, Dictionary<string, string>)> ReadHead(Stream stream)
        {
            var head = new List<byte>();
            var one = new byte[1];
            while (true)
            {
                if (await stream.ReadAsync(one) == 0) return (null, null);
                head.Add(one[0]);
                var n = head.Count;
                if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n') break;
            }
            var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines[1..])
            {
                var i = line.IndexOf(':');
                if (i > 0) headers[line[..i].Trim()] = line[(i + 1)..].Trim();
            }
            return (lines[0], headers);
        }

        private static Task Write(Stream stream, string text) => stream.WriteAsync(Encoding.ASCII.GetBytes(text)).AsTask();

        private X509Certificate2 CertificateFor(string host) => hostCertificates.GetOrAdd(host, h =>
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=" + h, key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(h);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(Authority, true, false));
            var serial = RandomNumberGenerator.GetBytes(16);
            serial[0] &= 0x7f;
            using var certificate = request.Create(authority, DateTimeOffset.UtcNow.AddHours(-1), DateTimeOffset.UtcNow.AddDays(29), serial);
            using var withKey = certificate.CopyWithPrivateKey(key);
            return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
        });

        public virtual void Dispose()
        {
            stop.Cancel();
            listener?.Stop();
            foreach (var client in clients.Keys) client.Dispose();
        }
    }
}
