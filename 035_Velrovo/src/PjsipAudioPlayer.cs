/*
 * Plays one audio file through pjsua2, either to the local playback device (optionally mirrored to
 * the extra device) or into a call's audio stream. Construction registers the player with
 * Sip.Instance and creates the file player. Play connects it to each sink and joins the device
 * manager's running set, while Stop disconnects, rewinds and leaves that set. In non-loop mode the
 * underlying end-of-file event triggers Stop, which raises this class's EofReached; in loop mode
 * only an explicit Stop raises it. One lock guards playing, the player and disposal.
 */
using pjsua2;
using System;
using System.Collections.Generic;
using System.IO;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Windows;

public class PjsipAudioPlayer : ISipAudioPlayer, IDisposable
{
    public event EventHandler? EofReached;
    protected virtual void OnEofReached(EventArgs e)
    {
        EofReached?.Invoke(this, e);
    }

    private readonly object thisLock = new();

    /// <summary>
    /// Divisor for the transmit level set in Play.
    /// </summary>
    private readonly float baseRxLevel;

    private PjsipAudioMediaPlayer? player;
    private bool playing;
    private string? soundLocation;

    /// <summary>
    /// Fixed at construction; Play and Stop walk the same list, so every sink that was started is
    /// also stopped.
    /// </summary>
    private List<AudioMedia> sinks;
    private bool isLoop;

    public PjsipAudioPlayer(string path, float baseRxLevel, bool loop = false, bool extraAudioDevice = false)
    {
        Log.Debug($"Creating PjsipAudioPlayer: path=\"{path}\"; baseRxLevel={baseRxLevel}; loop={loop}; extraAudioDevice={extraAudioDevice}", tag: Tag.PoorCode);

        this.baseRxLevel = baseRxLevel;

        PjsipAudioDeviceManager audioDeviceManager = (PjsipAudioDeviceManager)Sip.Instance.AudioDeviceManager;

        List<AudioMedia> sinks =
        [
            audioDeviceManager.PlaybackDeviceMedia
        ];

        // The extra sink is added only if a device exists at this moment; choosing an extra
        // speaker later does not add it to this player.
        if (extraAudioDevice)
        {
            AudioMedia ea = audioDeviceManager.ExtraPlaybackDeviceMedia;
            if (ea is not null)
            {
                Log.Debug("Using extra audio device on PjsipAudioPlayer", tag: Tag.PoorCode);
                sinks.Add(ea);
            }
        }

        Initialize(path, sinks, loop);
    }

    public PjsipAudioPlayer(string path, float baseRxLevel, PjsipCall call, bool loop = false)
    {
        this.baseRxLevel = baseRxLevel;

        Sip.Instance.CheckThread();
        // Audio goes into the call's media, so it is sent to the call rather than to the local
        // speaker.
        Initialize(path, [call.FindAudioMedia()], loop);
    }

    private void Initialize(string path, List<AudioMedia> sinks, bool loop)
    {
        Sip.Instance.CheckThread();
        // Registration happens before the file check, so even a player whose file is missing is
        // tracked and must be disposed to be removed.
        Sip.Instance.AddPjsipAudioPlayer(this);

        // A missing file is only logged, and createPlayer still runs with the path.
        if (!File.Exists(path))
        {
            Log.Error($"Initialized PjsipAudioPlayer with non-existant audio path: {path}", tag: Tag.PoorCode);
        }

        this.sinks = sinks;
        soundLocation = path;
        player = new PjsipAudioMediaPlayer();

        // Player_EofReached reads isLoop, and the handler is attached in both modes.
        isLoop = loop;
        if (loop)
        {
            player.createPlayer(path);
        }
        else
        {
            player.createPlayer(path, 1U);
        }

        // In non-loop mode, let us know when playback is done
        player.EofReached += Player_EofReached;
    }

    private void Player_EofReached(object? sender, EventArgs e)
    {
        // In loop mode end-of-file is ignored and playback goes on; otherwise Stop runs, which
        // also raises EofReached.
        if (!isLoop)
        {
            Stop();
        }
    }

    public string? SoundLocation
    {
        get
        {
            lock (thisLock)
            {
                return soundLocation;
            }
        }
    }

    public bool IsPlaying
    {
        get
        {
            lock (thisLock)
            {
                return playing;
            }
        }
    }

    public void Play()
    {
        Sip.Instance.CheckThread();

        lock (thisLock)
        {
            // Do nothing if we are already started
            if (playing)
            {
                return;
            }

            try
            {
                // Set before the pjsua2 calls, so if one of them throws the player still counts as
                // playing and a later Stop still disconnects and releases the extra device.
                playing = true;

                // This will help manage the extra audio device, etc
                PjsipAudioDeviceManager manager = (PjsipAudioDeviceManager)Sip.Instance.AudioDeviceManager;
                // Joining the running set may open the extra device before any audio is sent to
                // it.
                manager.AddRunningAudioPlayer(this);

                // Scale down the playback volume to match our reference level
                player.adjustTxLevel(1 / baseRxLevel);

                // Start transmitting our audio to all the sinks
                foreach (AudioMedia s in sinks)
                {
                    // Each sink gets its own connection, and the level set just before applies to
                    // all of them; for example, baseRxLevel 2 gives a level of 1/2 = 0.5.
                    player.startTransmit(s);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to start playback: soundLocation=\"{soundLocation}\"", null, Tag.PoorCode, null, ex);
            }
        }
    }

    public void Stop()
    {
        Sip.Instance.CheckThread();

        lock (thisLock)
        {
            // Do nothing if we are already stopped
            if (!playing)
            {
                return;
            }

            playing = false;

            // Raised while the lock is held and before transmission stops, so handlers run inside
            // the lock; it fires both from an explicit Stop and from end-of-file in non-loop mode.
            OnEofReached(EventArgs.Empty);

            try
            {
                // Stop transmitting audio and go back to the beginning in case of looping
                foreach (AudioMedia s in sinks)
                {
                    player?.stopTransmit(s);
                    // Rewinding puts the next Play at the start of the file; with two sinks the
                    // position is set to 0 twice, with the same result.
                    player?.setPos(0);
                }

                PjsipAudioDeviceManager manager = (PjsipAudioDeviceManager)Sip.Instance.AudioDeviceManager;
                // Leaving the set closes the extra device when no other player is running.
                manager.RemoveRunningAudioPlayer(this);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to stop playback: soundLocation=\"{soundLocation}\"", null, Tag.PoorCode, null, ex);
            }
        }
    }

    private bool disposedValue;

    protected virtual void Dispose(bool disposing)
    {
        // Dispose does not call Stop; it releases the player, leaves the running set and
        // unregisters from Sip without raising EofReached.
        lock (thisLock)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Log.Debug("Disposing PjsipAudioPlayer.", tag: Tag.Disposal);
                    Sip.Instance.CheckThread();
                    player?.Dispose();
                    player = null;
                    PjsipAudioDeviceManager manager = (PjsipAudioDeviceManager)Sip.Instance.AudioDeviceManager;
                    manager.RemoveRunningAudioPlayer(this);
                    Sip.Instance.RemovePjsipAudioPlayer(this);
                }

                disposedValue = true;
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
