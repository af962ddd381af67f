/*
 * Keeps a snapshot of the pjsua2 audio devices, plus two added system-default entries, and exposes
 * the current capture and playback choices and the echo-cancellation settings of the wrapped
 * AudDevManager. It also owns an optional second playback device. That device's stream is opened
 * while at least one PjsipAudioPlayer is playing and closed when the last one stops, with the
 * runningPlayers set acting as the count. Device lists, echo options and the extra device share
 * one lock, and calls into pjsua2 follow Sip.Instance.CheckThread. The constructor fills the lists
 * at once through RefreshList, and a later RefreshList swaps in new lists rather than editing the
 * old ones.
 */
using pjsua2;
using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Windows;

public class PjsipAudioDeviceManager : IDisposable, ISipAudioDeviceManager
{
    /// <summary>
    /// Negative ids keep the added default entries apart from the enumerated devices, whose ids
    /// start at 0 in RefreshList.
    /// </summary>
    private const int SYSTEM_DEFAULT_CAPTURE_DEVICE_ID = -1;
    private const int SYSTEM_DEFAULT_SPEAKER_DEVICE_ID = -2;
    private const int SYSTEM_DEFAULT_EXTRA_SPEAKER_DEVICE_ID = -9;

    private const string SYSTEM_DEFAULT_CAPTURE_DEVICE_NAME = "Default";
    private const string SYSTEM_DEFAULT_SPEAKER_DEVICE_NAME = "Default";
    private const string SYSTEM_DEFAULT_EXTRA_SPEAKER_DEVICE_NAME = "None";

    /// <summary>
    /// Guards the device lists, runningPlayers, ecOptions and the extra device fields.
    /// </summary>
    private readonly object thisLock = new();

    private readonly AudDevManager audDevManager;

    /// <summary>
    /// Sink for players on the main output, read from pjsua2 on each access.
    /// </summary>
    internal AudioMedia PlaybackDeviceMedia
    {
        get
        {
            Sip.Instance.CheckThread();
            return audDevManager.getPlaybackDevMedia();
        }
    }

    /// <summary>
    /// Null when the extra speaker is "None" or was never set, so callers must check it before
    /// adding it as a sink.
    /// </summary>
    internal AudioMedia ExtraPlaybackDeviceMedia
    {
        get
        {
            Sip.Instance.CheckThread();
            return extraAudioDevice;
        }
    }

    /// <summary>
    /// Acts as the reference count for the extra device; a HashSet ignores a repeated Add of the
    /// same player, so each player counts once.
    /// </summary>
    private readonly HashSet<PjsipAudioPlayer> runningPlayers = new();

    internal void AddRunningAudioPlayer(PjsipAudioPlayer pjsipAudioPlayer)
    {
        lock (thisLock)
        {
            runningPlayers.Add(pjsipAudioPlayer);
            // Opens on the first running player; later adds find it already opened and leave it
            // alone.
            if (extraAudioDevice is { } ea && !ea.isOpened())
            {
                ea.open();
            }
        }
    }

    internal void RemoveRunningAudioPlayer(PjsipAudioPlayer pjsipAudioPlayer)
    {
        lock (thisLock)
        {
            runningPlayers.Remove(pjsipAudioPlayer);
            // Closes only when the last running player leaves; removing a player that was never
            // added still reaches this check.
            if (extraAudioDevice is { } ea && runningPlayers.Count == 0)
            {
                ea.close();
            }
        }
    }

    private EcOption ecOptions;
    private ExtraAudioDevice extraAudioDevice;

    /// <summary>
    /// Selected extra speaker entry; it stays null until the setter first runs, so the getter can
    /// return null.
    /// </summary>
    private PjsipAudioDevice extraAudioDeviceInfo;

    public PjsipAudioDeviceManager(AudDevManager audDevManager)
    {
        this.audDevManager = audDevManager;
        RefreshList();
    }

    /// <summary>
    /// Each read builds a new instance, so comparisons against these properties go through
    /// PjsipAudioDevice equality.
    /// </summary>
    public PjsipAudioDevice SystemDefaultCaptureDevice => new(SYSTEM_DEFAULT_CAPTURE_DEVICE_ID, SYSTEM_DEFAULT_CAPTURE_DEVICE_NAME, true, false, false);

    public PjsipAudioDevice SystemDefaultSpeakerDevice => new(SYSTEM_DEFAULT_SPEAKER_DEVICE_ID, SYSTEM_DEFAULT_SPEAKER_DEVICE_NAME, false, true, true);

    public PjsipAudioDevice SystemDefaultExtraSpeakerDevice => new(SYSTEM_DEFAULT_EXTRA_SPEAKER_DEVICE_ID, SYSTEM_DEFAULT_EXTRA_SPEAKER_DEVICE_NAME, false, true, true);

    private IEnumerable<PjsipAudioDevice> audioDevices = new List<PjsipAudioDevice>();
    /// <summary>
    /// Returns the list reference under the lock; a later RefreshList replaces the field, so a
    /// caller still enumerating an older result keeps seeing the old snapshot.
    /// </summary>
    public IEnumerable<PjsipAudioDevice> AudioDevices
    {
        get
        {
            lock (thisLock)
            {
                return audioDevices;
            }
        }
    }

    private IEnumerable<PjsipAudioDevice> microphoneDevices = new List<PjsipAudioDevice>();
    public IEnumerable<PjsipAudioDevice> MicrophoneDevices
    {
        get
        {
            lock (thisLock)
            {
                return microphoneDevices;
            }
        }
    }

    private IEnumerable<PjsipAudioDevice> speakerDevices = new List<PjsipAudioDevice>();
    public IEnumerable<PjsipAudioDevice> SpeakerDevices
    {
        get
        {
            lock (thisLock)
            {
                return speakerDevices;
            }
        }
    }

    public PjsipAudioDevice DefaultMicrophoneDevice
    {
        get
        {
            Sip.Instance.CheckThread();
            // pjsua2 reports the current capture id, which is then looked up and converted; the
            // setter passes the entry's PjsipDeviceId straight through, so a default entry hands
            // over its negative id.
            int id = audDevManager.getCaptureDev();
            return Convert(id, audDevManager.getDevInfo(id));
        }
        set
        {
            Sip.Instance.CheckThread();
            audDevManager.setCaptureDev(value.PjsipDeviceId);
        }
    }

    public PjsipAudioDevice DefaultSpeakerDevice
    {
        get
        {
            Sip.Instance.CheckThread();
            int id = audDevManager.getPlaybackDev();
            return Convert(id, audDevManager.getDevInfo(id));
        }
        set
        {
            Sip.Instance.CheckThread();
            audDevManager.setPlaybackDev(value.PjsipDeviceId);
        }
    }

    public PjsipAudioDevice DefaultExtraSpeakerDevice
    {
        get
        {
            return extraAudioDeviceInfo;
        }
        set
        {
            Sip.Instance.CheckThread();

            lock (thisLock)
            {
                // Do nothing if nothing changes
                if (value == extraAudioDeviceInfo)
                {
                    return;
                }

                extraAudioDeviceInfo = value;

                // Dispose of the old device (if it exists)
                if (extraAudioDevice is not null)
                {
                    extraAudioDevice.Dispose();
                    extraAudioDevice = null;
                }

                // If not "none", create the new device
                if (extraAudioDeviceInfo != SystemDefaultExtraSpeakerDevice)
                {
                    extraAudioDevice = new ExtraAudioDevice(extraAudioDeviceInfo.PjsipDeviceId, -1);
                }

                // If any of our players are in use, open the device to match the ongoing stream
                if (runningPlayers.Count > 0)
                {
                    // When "None" was chosen, extraAudioDevice is null here and nothing opens;
                    // without this step a device swapped in during playback would stay closed
                    // until the next player started.
                    extraAudioDevice?.open();
                }
            }
        }
    }

    public int EcTailLength
    {
        get
        {
            Sip.Instance.CheckThread();
            // pjsua2 reports the tail as unsigned, and the cast narrows it to int.
            return (int)audDevManager.getEcTail();
        }
        set
        {
            lock (thisLock)
            {
                Sip.Instance.CheckThread();
                // Tail and options are set in one call, so the stored ecOptions is resent with the
                // new tail; for example, tail 200 with stored options 3 calls setEcOptions(200,
                // 3).
                audDevManager.setEcOptions((uint)value, (uint)ecOptions);
            }
        }
    }

    public EcOption EcOptions
    {
        get
        {
            lock (thisLock)
            {
                return ecOptions;
            }
        }
        set
        {
            lock (thisLock)
            {
                ecOptions = value;
                Sip.Instance.CheckThread();
                // Keeps the current tail from pjsua2 and changes only the options; ecOptions is
                // stored first, so the field holds the new value even if the call throws.
                audDevManager.setEcOptions(audDevManager.getEcTail(), (uint)value);
            }
        }
    }

    public void RefreshList()
    {
        Sip.Instance.CheckThread();

        // Re-enumerates before any index is read, because getDevInfo(i) below follows the index
        // order of this refresh.
        audDevManager.refreshDevs();

        List<PjsipAudioDevice> pjsipAudioDevices = new();

        /*
         * Lock the object while fulfilling two purposes:
         * 
         * 1.  Our properties are thread-safe
         * 2.  Our pjsipId is in sync with the PJSIP audio device manager
         */
        lock (thisLock)
        {
            // Add system default devices manually since they are not returned by the PJSIP audio device manager
            pjsipAudioDevices.Add(new(SYSTEM_DEFAULT_CAPTURE_DEVICE_ID, SYSTEM_DEFAULT_CAPTURE_DEVICE_NAME, true, false, true));
            pjsipAudioDevices.Add(new(SYSTEM_DEFAULT_SPEAKER_DEVICE_ID, SYSTEM_DEFAULT_SPEAKER_DEVICE_NAME, false, true, true));

            // Add the rest of the audio devices
            for (int i = 0; i < (int)audDevManager.getDevCount(); i++)
            {
                AudioDevInfo devInfo = audDevManager.getDevInfo(i);

                // The "Wave mapper" device is not exposed
                if (devInfo.name != "Wave mapper")
                {
                    pjsipAudioDevices.Add(Convert(i, devInfo));
                }
            }
            // All three fields are replaced together under the lock, so readers never pair a
            // microphone list from one refresh with a speaker list from another.
            audioDevices = pjsipAudioDevices;
            // Example: a device with inputCount 2 and outputCount 0 lands in microphoneDevices
            // only; the Default capture entry lands there too, and the Default speaker entry lands
            // in speakerDevices.
            microphoneDevices = [.. pjsipAudioDevices.Where(d => d.IsInputDevice)];
            speakerDevices = [.. pjsipAudioDevices.Where(d => d.IsOutputDevice)];
        }
    }

    private PjsipAudioDevice Convert(int id, AudioDevInfo devInfo)
    {
        Sip.Instance.CheckThread();
        // Any nonzero channel count marks a direction, so a device with both counts nonzero
        // appears in both lists.
        bool isInputDevice = devInfo.inputCount != 0;
        bool isOutputDevice = devInfo.outputCount != 0;
        return new(id, devInfo.name, isInputDevice, isOutputDevice, true);
    }

    private bool disposedValue;

    protected virtual void Dispose(bool disposing)
    {
        // disposedValue turns repeated Dispose calls into no-ops; in this class only Dispose()
        // calls here, always with true.
        if (!disposedValue)
        {
            if (disposing)
            {
                Log.Debug("Disposing PjsipAudioDeviceManager.", tag: Tag.Disposal);
                extraAudioDevice?.Dispose();
                extraAudioDevice = null;
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
