// Stand-in for the phone system's web server (HTTPS on 127.0.0.1): a small HTTP/1.1 server over
// TLS that hands each POST body to a handler and writes its reply.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CrownServer;

public record HttpReply(int Status, string ContentType, byte[] Body);

public sealed class HttpsServer : IDisposable
{
    private readonly TcpListener listener;
    private readonly X509Certificate2 certificate;
    private readonly Func<string, string, CancellationToken, Task<HttpReply>> handler;
    private readonly CancellationTokenSource stop = new();
    private readonly List<TcpClient> clients = new();

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public HttpsServer(int port, X509Certificate2 certificate, Func<string, string, CancellationToken, Task<HttpReply>> handler)
    {
        this.certificate = certificate;
        this.handler = handler;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _ = AcceptLoop();
    }

    private async Task AcceptLoop()
    {
        while (!stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(stop.Token); }
            catch { return; }
            lock (clients) clients.Add(client);
            _ = Serve(client);
        }
    }

    private async Task Serve(TcpClient client)
    {
        try
        {
            using var ssl = new SslStream(client.GetStream());
            await ssl.AuthenticateAsServerAsync(certificate, false, false);
            var input = new BufferedStream(ssl);
            while (!stop.IsCancellationRequested)
            {
                var requestLine = await ReadLine(input);
                if (string.IsNullOrEmpty(requestLine)) break;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (var line = await ReadLine(input); !string.IsNullOrEmpty(line); line = await ReadLine(input))
                {
                    var colon = line.IndexOf(':');
                    if (colon > 0) headers[line[..colon].Trim()] = line[(colon + 1)..].Trim();
                }
                var body = await ReadBody(input, headers);
                var path = requestLine.Split(' ')[1];
                HttpReply reply;
                try { reply = await handler(path, Encoding.UTF8.GetString(body), stop.Token); }
                catch (OperationCanceledException) { break; }
                catch (Exception e) { reply = new HttpReply(500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
                var head = $"HTTP/1.1 {reply.Status} {(HttpStatusCode)reply.Status}\r\nContent-Type: {reply.ContentType}\r\nContent-Length: {reply.Body.Length}\r\n\r\n";
                await ssl.WriteAsync(Encoding.ASCII.GetBytes(head), stop.Token);
                await ssl.WriteAsync(reply.Body, stop.Token);
                await ssl.FlushAsync(stop.Token);
                if (headers.TryGetValue("Connection", out var c) && c.Equals("close", StringComparison.OrdinalIgnoreCase)) break;
            }
        }
        catch
        {
            // The client went away (an aborted long poll, a closed connection).
        }
        finally
        {
            lock (clients) clients.Remove(client);
            client.Dispose();
        }
    }

    private static async Task<byte[]> ReadBody(Stream input, Dictionary<string, string> headers)
    {
        if (headers.TryGetValue("Content-Length", out var length))
        {
            var body = new byte[int.Parse(length)];
            await input.ReadExactlyAsync(body);
            return body;
        }
        var chunks = new MemoryStream();
        if (headers.TryGetValue("Transfer-Encoding", out var te) && te.Contains("chunked", StringComparison.OrdinalIgnoreCase))
        {
            for (var size = Convert.ToInt32((await ReadLine(input)).Split(';')[0], 16); size > 0; size = Convert.ToInt32((await ReadLine(input)).Split(';')[0], 16))
            {
                var chunk = new byte[size];
                await input.ReadExactlyAsync(chunk);
                chunks.Write(chunk);
                await ReadLine(input);
            }
            while (!string.IsNullOrEmpty(await ReadLine(input))) { }
        }
        return chunks.ToArray();
    }

    private static async Task<string> ReadLine(Stream input)
    {
        var line = new StringBuilder();
        var one = new byte[1];
        while (await input.ReadAsync(one) == 1)
        {
            if (one[0] == '\n') return line.ToString().TrimEnd('\r');
            line.Append((char)one[0]);
        }
        return line.Length > 0 ? line.ToString() : null;
    }

    public void Dispose()
    {
        stop.Cancel();
        listener.Stop();
        lock (clients)
        {
            foreach (var c in clients) c.Dispose();
            clients.Clear();
        }
    }
}
