// Stand-in for the host's Citrix virtual channel (Velrovo.UniConnect.Citrix.VirtualChannel). The real
// channel runs inside a Citrix session to the client device; this one opens a TCP connection to a peer
// on 127.0.0.1 at the port the environment setting CITRIX_VC_PORT names. Without that setting there is
// no session, and Open throws VirtualChannelException as the real channel does outside Citrix.
// Frames both ways: kind (1 byte: 0 open, 1 command, 2 answer), message id (8 bytes), length (4 bytes),
// payload; the open frame carries the channel name, and the peer sends it back if it serves the channel.
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;

namespace Velrovo.UniConnect.Citrix;

public class VirtualChannel
{
    public const string PortSetting = "CITRIX_VC_PORT";
    public const byte KindOpen = 0, KindCommand = 1, KindAnswer = 2;

    private readonly object writeLock = new();
    private readonly ConcurrentDictionary<ulong, TaskCompletionSource<byte[]>> pendingSync = new();
    private readonly ConcurrentDictionary<ulong, Timer> pendingAsync = new();
    private TcpClient client;
    private NetworkStream stream;
    private long lastMessageId;

    public VirtualChannel(string name)
    {
        Name = name;
    }

    public string Name { get; }

    /// <summary>Time an answer to SendCommandAsync may take before Timeout is raised.</summary>
    public int AsyncTimeoutMs { get; set; } = 5000;

    public event EventHandler<PacketEventArgs> CommandReceived;
    public event EventHandler<PacketEventArgs> AnswerReceived;
    public event EventHandler<CitrixEventArgs> CitrixEvent;
    public event EventHandler<TimeoutEventArgs> Timeout;

    public void Open()
    {
        Close();
        if (!int.TryParse(Environment.GetEnvironmentVariable(PortSetting), out int port))
            throw new VirtualChannelException(1, $"No Citrix session: virtual channel \"{Name}\" can not be opened.");
        try
        {
            var c = new TcpClient { NoDelay = true };
            c.Connect("127.0.0.1", port);
            client = c;
            stream = c.GetStream();
            Write(KindOpen, 0, Encoding.UTF8.GetBytes(Name));
            // The peer answers the open frame when it serves the channel, and hangs up otherwise.
            c.ReceiveTimeout = 5000;
            if (ReadFrame(stream) is not { kind: KindOpen })
                throw new IOException("the remote side does not serve this channel");
            c.ReceiveTimeout = 0;
        }
        catch (Exception ex) when (ex is SocketException or IOException)
        {
            Close();
            throw new VirtualChannelException((ex as SocketException)?.ErrorCode ?? 5, $"Virtual channel \"{Name}\" could not be opened: {ex.Message}");
        }
        var s = stream;
        new Thread(() => ReadLoop(s)) { IsBackground = true, Name = "VirtualChannel " + Name }.Start();
    }

    public void Close()
    {
        var c = client;
        client = null;
        stream = null;
        c?.Close();
        foreach (var id in pendingSync.Keys)
            if (pendingSync.TryRemove(id, out var tcs))
                tcs.TrySetException(new VirtualChannelException(2, "Virtual channel closed."));
        foreach (var id in pendingAsync.Keys)
            if (pendingAsync.TryRemove(id, out var t))
                t.Dispose();
    }

    /// <summary>Sends a command and blocks until its answer arrives; throws when none comes in time.</summary>
    public byte[] SendCommand(byte[] data, int timeOutMs)
    {
        ulong id = NextId();
        var tcs = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
        pendingSync[id] = tcs;
        try
        {
            Write(KindCommand, id, data);
            if (!tcs.Task.Wait(timeOutMs))
                throw new VirtualChannelException(3, $"No answer on virtual channel \"{Name}\" within {timeOutMs} ms: messageId={id}");
            return tcs.Task.Result;
        }
        catch (AggregateException ex)
        {
            throw ex.InnerException;
        }
        finally
        {
            pendingSync.TryRemove(id, out _);
        }
    }

    /// <summary>Sends a command and returns its id; the answer comes through AnswerReceived, or Timeout.</summary>
    public ulong SendCommandAsync(byte[] data)
    {
        ulong id = NextId();
        pendingAsync[id] = new Timer(_ =>
        {
            if (pendingAsync.TryRemove(id, out var t))
            {
                t.Dispose();
                Timeout?.Invoke(this, new TimeoutEventArgs(id));
            }
        }, null, AsyncTimeoutMs, System.Threading.Timeout.Infinite);
        Write(KindCommand, id, data);
        return id;
    }

    public void SendAnswer(byte[] data, ulong messageId) => Write(KindAnswer, messageId, data);

    private ulong NextId() => (ulong)Interlocked.Increment(ref lastMessageId);

    private void Write(byte kind, ulong id, byte[] data)
    {
        lock (writeLock)
        {
            var s = stream ?? throw new VirtualChannelException(2, $"Virtual channel \"{Name}\" is not open.");
            try
            {
                WriteFrame(s, kind, id, data);
            }
            catch (IOException ex)
            {
                throw new VirtualChannelException(4, $"Virtual channel \"{Name}\" write failed: {ex.Message}");
            }
        }
    }

    /// <summary>Writes one frame; the peer stand-in uses the same framing.</summary>
    public static void WriteFrame(Stream s, byte kind, ulong id, byte[] data)
    {
        var frame = new byte[13 + data.Length];
        frame[0] = kind;
        BitConverter.GetBytes(id).CopyTo(frame, 1);
        BitConverter.GetBytes(data.Length).CopyTo(frame, 9);
        data.CopyTo(frame, 13);
        s.Write(frame, 0, frame.Length);
        s.Flush();
    }

    /// <summary>Reads one frame; null when the stream has ended.</summary>
    public static (byte kind, ulong id, byte[] data)? ReadFrame(Stream s)
    {
        var head = new byte[13];
        if (!ReadExactly(s, head))
            return null;
        var data = new byte[BitConverter.ToInt32(head, 9)];
        if (!ReadExactly(s, data))
            return null;
        return (head[0], BitConverter.ToUInt64(head, 1), data);
    }

    private static bool ReadExactly(Stream s, byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = s.Read(buffer, read, buffer.Length - read);
            if (n <= 0)
                return false;
            read += n;
        }
        return true;
    }

    private void ReadLoop(NetworkStream s)
    {
        try
        {
            while (ReadFrame(s) is { } f)
            {
                if (f.kind == KindCommand)
                {
                    CommandReceived?.Invoke(this, new PacketEventArgs(f.id, f.data));
                }
                else if (f.kind == KindAnswer)
                {
                    if (pendingSync.TryRemove(f.id, out var tcs))
                    {
                        tcs.TrySetResult(f.data);
                        continue;
                    }
                    if (pendingAsync.TryRemove(f.id, out var t))
                        t.Dispose();
                    AnswerReceived?.Invoke(this, new PacketEventArgs(f.id, f.data));
                }
            }
        }
        catch (Exception) when (!ReferenceEquals(s, stream))
        {
            return; // closed by this side
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        if (ReferenceEquals(s, stream))
            CitrixEvent?.Invoke(this, new CitrixEventArgs(CitrixEventLevel.Error, $"Virtual channel \"{Name}\" was closed by the remote side."));
    }
}
