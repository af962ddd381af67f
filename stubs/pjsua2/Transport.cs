// Replacement for the SIP stack's transports behind pjsua2: SIP over UDP and TCP sockets.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace pjsua2
{
    /// <summary>Where a message goes to or came from; for TCP also the connection it uses.</summary>
    internal sealed class Peer
    {
        public string Transport = "UDP";
        public IPEndPoint Remote;
        public TcpConnection Connection;

        public override string ToString() => $"{Transport}:{Remote}";
    }

    internal sealed class TcpConnection
    {
        private readonly Socket socket;
        private readonly object sendLock = new();

        public TcpConnection(Socket socket, SipTransport owner)
        {
            this.socket = socket;
            var peer = new Peer { Transport = "TCP", Remote = (IPEndPoint)socket.RemoteEndPoint, Connection = this };
            new Thread(() => ReadLoop(owner, peer)) { IsBackground = true, Name = "pjsua2-tcp" }.Start();
        }

        public bool Connected => socket.Connected;

        public void Send(byte[] data)
        {
            lock (sendLock) socket.Send(data);
        }

        public void Close()
        {
            try { socket.Shutdown(SocketShutdown.Both); } catch { }
            socket.Close();
        }

        private void ReadLoop(SipTransport owner, Peer peer)
        {
            var buffer = new byte[65536];
            string pending = "";
            try
            {
                while (true)
                {
                    int n = socket.Receive(buffer);
                    if (n <= 0) break;
                    pending += SipMessage.Wire.GetString(buffer, 0, n);
                    while (true)
                    {
                        pending = pending.TrimStart('\r', '\n');
                        int end = pending.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                        if (end < 0) break;
                        var head = SipMessage.Parse(pending.Substring(0, end + 4));
                        int length = int.TryParse(head["Content-Length"], out var l) ? l : 0;
                        if (pending.Length < end + 4 + length) break;
                        owner.Deliver(pending.Substring(0, end + 4 + length), peer);
                        pending = pending.Substring(end + 4 + length);
                    }
                }
            }
            catch (Exception) { }
            owner.Forget(peer);
        }
    }

    internal sealed class SipTransport : IDisposable
    {
        private readonly Action<SipMessage, Peer> received;
        private readonly ConcurrentDictionary<string, TcpConnection> connections = new();
        private Socket udp;
        private TcpListener listener;
        private volatile bool closed;

        public int UdpPort { get; private set; }
        public int TcpPort { get; private set; }

        public SipTransport(Action<SipMessage, Peer> received) => this.received = received;

        public void StartUdp(int port)
        {
            udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            udp.Bind(new IPEndPoint(IPAddress.Any, port));
            UdpPort = ((IPEndPoint)udp.LocalEndPoint).Port;
            new Thread(UdpLoop) { IsBackground = true, Name = "pjsua2-udp" }.Start();
        }

        public void StartTcp(int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            TcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(() =>
            {
                try
                {
                    while (!closed)
                    {
                        var s = listener.AcceptSocket();
                        connections[s.RemoteEndPoint.ToString()] = new TcpConnection(s, this);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true, Name = "pjsua2-tcp-accept" }.Start();
        }

        private void UdpLoop()
        {
            var buffer = new byte[65536];
            try
            {
                while (!closed)
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int n = udp.ReceiveFrom(buffer, ref from);
                    Deliver(SipMessage.Wire.GetString(buffer, 0, n), new Peer { Transport = "UDP", Remote = (IPEndPoint)from });
                }
            }
            catch (Exception) { }
        }

        internal void Deliver(string text, Peer peer)
        {
            if (text.Trim().Length == 0) return; // keep-alive
            SipMessage m;
            try { m = SipMessage.Parse(text); } catch (Exception) { return; }
            received(m, peer);
        }

        internal void Forget(Peer peer) => connections.TryRemove(peer.Remote.ToString(), out _);

        public Peer Resolve(string host, int port, string transport)
        {
            var address = IPAddress.TryParse(host, out var ip) ? ip : Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
            return new Peer { Transport = transport, Remote = new IPEndPoint(address, port) };
        }

        /// <summary>Address of this machine as seen on the route to the given peer.</summary>
        public static string LocalAddressFor(IPEndPoint remote)
        {
            using var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            s.Connect(remote);
            return ((IPEndPoint)s.LocalEndPoint).Address.ToString();
        }

        public int LocalPort(string transport) => transport == "TCP" ? TcpPort : UdpPort;

        public void Send(SipMessage message, Peer peer)
        {
            var data = SipMessage.Wire.GetBytes(message.ToString());
            switch (peer.Transport)
            {
                case "UDP":
                    if (udp == null) throw new InvalidOperationException("No UDP transport");
                    udp.SendTo(data, peer.Remote);
                    break;
                case "TCP":
                    if (listener == null) throw new InvalidOperationException("No TCP transport");
                    var conn = peer.Connection;
                    if (conn == null || !conn.Connected)
                    {
                        conn = connections.GetOrAdd(peer.Remote.ToString(), _ =>
                        {
                            var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                            s.Connect(peer.Remote);
                            return new TcpConnection(s, this);
                        });
                        peer.Connection = conn;
                    }
                    conn.Send(data);
                    break;
                default:
                    throw new NotSupportedException($"Transport {peer.Transport} is not available");
            }
        }

        public void Dispose()
        {
            closed = true;
            udp?.Close();
            listener?.Stop();
            foreach (var c in connections.Values) c.Close();
            connections.Clear();
        }
    }
}
