// Replacement for pjsua2's media classes. Audio and video devices are a plain stand-in: the conference
// bridge only keeps its connections, a player runs for the length of its file and then ends, a recorder
// writes a silent WAV file as long as it was fed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace pjsua2
{
    public class Media : IDisposable
    {
        public virtual void Dispose() { }
    }

    public class AudioMedia : Media
    {
        private static readonly object bridge = new();
        private static readonly HashSet<(AudioMedia Source, AudioMedia Sink)> connections = new();
        private float rxLevel = 1, txLevel = 1;

        public static AudioMedia typecastFromMedia(Media media) => media as AudioMedia ?? throw new Error("Media is no audio media");

        public void startTransmit(AudioMedia sink)
        {
            bool first;
            lock (bridge)
            {
                first = !connections.Any(c => c.Source == this);
                connections.Add((this, sink));
            }
            if (first) TransmitStarted();
            sink.Fed(true);
        }

        public void stopTransmit(AudioMedia sink)
        {
            bool last;
            lock (bridge)
            {
                if (!connections.Remove((this, sink))) return;
                last = !connections.Any(c => c.Source == this);
            }
            if (last) TransmitStopped();
            sink.Fed(false);
        }

        internal void DisconnectAll()
        {
            List<(AudioMedia Source, AudioMedia Sink)> mine;
            lock (bridge) mine = connections.Where(c => c.Source == this || c.Sink == this).ToList();
            foreach (var c in mine) c.Source.stopTransmit(c.Sink);
        }

        internal bool HasSources()
        {
            lock (bridge) return connections.Any(c => c.Sink == this);
        }

        private protected virtual void TransmitStarted() { }
        private protected virtual void TransmitStopped() { }
        private protected virtual void Fed(bool on) { }

        public void adjustRxLevel(float level) => rxLevel = level;
        public void adjustTxLevel(float level) => txLevel = level;

        public override void Dispose() => DisconnectAll();
    }

    public class AudioMediaPlayer : AudioMedia
    {
        private const uint PJMEDIA_FILE_NO_LOOP = 1;
        private readonly object gate = new();
        private TimeSpan length, position;
        private DateTime startedAt;
        private bool loop, running, ended;
        private Timer timer;

        public void createPlayer(string file_name, uint options = 0)
        {
            if (!File.Exists(file_name)) throw new Error($"createPlayer: file not found: {file_name}");
            length = WaveLength(file_name);
            loop = (options & PJMEDIA_FILE_NO_LOOP) == 0;
        }

        public void setPos(uint samples)
        {
            lock (gate)
            {
                position = TimeSpan.FromSeconds(samples / 8000.0);
                ended = false;
                if (running) { startedAt = DateTime.UtcNow; Arm(); }
            }
        }

        public virtual void onEof2() { }

        private protected override void TransmitStarted()
        {
            lock (gate)
            {
                if (running || ended) return;
                running = true;
                startedAt = DateTime.UtcNow;
                Arm();
            }
        }

        private protected override void TransmitStopped()
        {
            lock (gate)
            {
                if (!running) return;
                running = false;
                position += DateTime.UtcNow - startedAt;
                timer?.Dispose();
                timer = null;
            }
        }

        private void Arm()
        {
            timer?.Dispose();
            var left = length - position;
            timer = new Timer(_ => EndOfFile(), null, left < TimeSpan.Zero ? TimeSpan.Zero : left, Timeout.InfiniteTimeSpan);
        }

        private void EndOfFile()
        {
            lock (gate)
            {
                if (!running) return;
                position = TimeSpan.Zero;
                startedAt = DateTime.UtcNow;
                if (loop) Arm(); else { running = false; ended = true; }
            }
            onEof2();
        }

        /// <summary>Playing time of a WAV file from its header; other files count 16 kB per second.</summary>
        private static TimeSpan WaveLength(string file)
        {
            using var reader = new BinaryReader(File.OpenRead(file));
            if (reader.BaseStream.Length >= 44 && new string(reader.ReadChars(4)) == "RIFF")
            {
                reader.BaseStream.Position = 28;
                uint byteRate = reader.ReadUInt32();
                reader.BaseStream.Position = 12;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string id = new string(reader.ReadChars(4));
                    uint size = reader.ReadUInt32();
                    if (id == "data" && byteRate > 0) return TimeSpan.FromSeconds(Math.Min(size, reader.BaseStream.Length - reader.BaseStream.Position) / (double)byteRate);
                    reader.BaseStream.Position += size;
                }
            }
            return TimeSpan.FromSeconds(reader.BaseStream.Length / 16000.0);
        }

        public override void Dispose()
        {
            lock (gate) { running = false; timer?.Dispose(); timer = null; }
            base.Dispose();
        }
    }

    public class AudioMediaRecorder : AudioMedia
    {
        private const int Rate = 16000;
        private string file;
        private TimeSpan recorded;
        private DateTime since;
        private bool fed;

        public void createRecorder(string file_name, uint enc_type = 0, int max_size = 0, uint options = 0)
        {
            file = file_name;
            Write(0);
        }

        private protected override void Fed(bool on)
        {
            bool now = HasSources();
            if (now && !fed) since = DateTime.UtcNow;
            if (!now && fed) recorded += DateTime.UtcNow - since;
            fed = now;
        }

        /// <summary>16-bit mono PCM at 16 kHz, silent.</summary>
        private void Write(int samples)
        {
            using var w = new BinaryWriter(File.Create(file));
            w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt ".ToCharArray());
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(samples * 2); w.Write(new byte[samples * 2]);
        }

        public override void Dispose()
        {
            if (file == null) return;
            base.Dispose();
            if (fed) recorded += DateTime.UtcNow - since;
            fed = false;
            Write((int)(recorded.TotalSeconds * Rate));
            file = null;
        }
    }

    public class ExtraAudioDevice : AudioMedia
    {
        private bool opened;

        public ExtraAudioDevice(int playdev, int recdev) { PlaybackDevice = playdev; CaptureDevice = recdev; }

        internal int PlaybackDevice { get; }
        internal int CaptureDevice { get; }

        public void open() => opened = true;
        public void close() => opened = false;
        public bool isOpened() => opened;

        public override void Dispose()
        {
            close();
            base.Dispose();
        }
    }

    public class AudDevManager
    {
        // The stand-in sound system: one capture and one playback device.
        private static readonly AudioDevInfo[] devices =
        {
            new() { name = "Null Capture Device", inputCount = 1, outputCount = 0, driver = "null" },
            new() { name = "Null Playback Device", inputCount = 0, outputCount = 2, driver = "null" },
        };
        private readonly AudioMedia capture = new(), playback = new();
        private int captureDev = -1, playbackDev = -2;
        private uint ecTail = 200, ecOptions;

        public int getCaptureDev() => captureDev;
        public void setCaptureDev(int capture_dev) => captureDev = Check(capture_dev, true);
        public int getPlaybackDev() => playbackDev;
        public void setPlaybackDev(int playback_dev) => playbackDev = Check(playback_dev, false);
        public uint getDevCount() => (uint)devices.Length;
        public void refreshDevs() { }
        public AudioMedia getCaptureDevMedia() => capture;
        public AudioMedia getPlaybackDevMedia() => playback;
        public uint getEcTail() => ecTail;
        public void setEcOptions(uint tail_msec, uint options) { ecTail = tail_msec; ecOptions = options; }

        /// <summary>-1 and -2 stand for the default capture and playback device.</summary>
        public AudioDevInfo getDevInfo(int id)
        {
            int index = id == -1 ? Array.FindIndex(devices, d => d.inputCount > 0) : id == -2 ? Array.FindIndex(devices, d => d.outputCount > 0) : id;
            if (index < 0 || index >= devices.Length) throw new Error($"getDevInfo: invalid device id {id}");
            var d = devices[index];
            return new AudioDevInfo { name = d.name, inputCount = d.inputCount, outputCount = d.outputCount, driver = d.driver };
        }

        private int Check(int id, bool input)
        {
            var info = getDevInfo(id);
            if ((input ? info.inputCount : info.outputCount) == 0) throw new Error($"Device {id} has no {(input ? "input" : "output")}");
            return id;
        }
    }

    /// <summary>No camera in the stand-in.</summary>
    public class VidDevManager
    {
        public uint getDevCount() => 0;
    }

    public class VideoPreview : IDisposable
    {
        private readonly int deviceId;
        private int windowId = -1;

        public VideoPreview(int dev_id) => deviceId = dev_id;

        public void start(VideoPreviewOpParam param)
        {
            if (deviceId < 0 || deviceId >= new VidDevManager().getDevCount()) throw new Error($"VideoPreview: no video device {deviceId}");
            windowId = 0;
        }

        public void stop() => windowId = -1;

        public VideoWindow getVideoWindow() => new VideoWindow(windowId);

        public void Dispose() => stop();
    }
}
