 using System;
using System.IO;
using System.Threading.Tasks;
using Const = Velrovo.IXNERO.Resources.Const;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;
using static Velrovo.UniConnect.Pjsip.SIP;

namespace Velrovo.IXNERO.BusinessLayer
{
    public class Sounds : IDisposable
    {
        #region "Description"

        /**
         * \class       Sounds
         * \brief       Class for playback of ring tones e.g. of incoming of called parties.
         * This class offers routines to start and stop the playback of sounds.
         * This class uses the player functionality of Velrovo.UniConnect.Pjsip.
        */

        #endregion "Description"

        #region "Attributes"

        /// <summary>
        /// Singleton instance of the Sounds class.
        /// </summary>
        private static volatile Sounds instance = null;

        /// <summary>
        /// Lock object to synchronize access to the singleton instance.
        /// </summary>
        private static readonly object lockObject = new object();

        private ISipAudioPlayer player;

        private readonly WorkerQueue<AudioOptions> soundQueue;

        #endregion "Attributes"

        #region "Properties"

        /// <summary>
        /// Gets the singleton instance of the Sounds class.
        /// </summary>
        public static Sounds Instance
        {
            get
            {
                // Double-checked locking: the volatile field lets the common path skip the lock
                // once the instance exists.
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new Sounds();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion "Properties"

        #region "Events"

        /// <summary>
        /// Occurs when a sound starts.
        /// </summary>
        public event ItemEventHandler<string> SoundStarted;

        /// <summary>
        /// Permits to raise the <see cref="SoundStarted"/> event.
        /// </summary>
        protected virtual void OnSoundStarted(ItemEventArgs<string> e) { SoundStarted?.Invoke(this, e); }

        /// <summary>
        /// Occurs when the sound finished.
        /// </summary>
        public event EventHandler SoundStopped;

        /// <summary>
        /// Permits to raise the <see cref="SoundStopped"/> event.
        /// </summary>
        protected virtual void OnSoundStopped(EventArgs e) => SoundStopped?.Invoke(this, e);

        #endregion "Events"

        #region "Constructor | Destructor"

        /// <summary>
        /// Private constructor to prevent instantiation without using the singleton instance.
        /// </summary>
        private Sounds() 
        {
            // Each queued request is handed to SoundManager in order, so requests are handled one
            // after another in the background.
            soundQueue = new(SoundManager);
        }

        private void SoundManager(object sender, ItemEventArgs<AudioOptions> e)
        {
            // An item with no name is a stop request. StopSound enqueues a default AudioOptions,
            // so its Name is null.
            if (string.IsNullOrEmpty(e.Item.Name))
            {
                Log.Debug("Waiting to stop sounds.", tag: Tag.Audio);
                // This is the same lock object as the one guarding singleton creation, so stopping
                // and playing never overlap with each other.
                lock (lockObject)
                {
                    StopSoundUnlocked();
                }
                Log.Debug("Sound stopped.", tag: Tag.Audio);
            }
            else
            {
                PlaySound(e.Item.Name, e.Item.Repeat, e.Item.ExtraAudioDevice);
            }
        }
        #endregion "Methods"

        #region "Public Methods"

        /// <summary>
        /// Play a ringtone or stop playing a ringtone.
        /// Important: Only one ring tone may be played at a time.
        /// Note: this is part of the interface of Velrovo.IXNERO.
        /// </summary>
        /// <param name="ringTone">The path to the sound file to use as a ringtone.</param>
        public void PlayRingTone(string ringTone = "")
        {
            Log.Debug("Play Ringtone: [\"" + (ringTone == "" ? "Default" : ringTone) + "\"]", tag: Tag.Audio);
            // Paths starting with ".\Resource" skip the file check because they are resolved
            // against the executable folder later. Any other path that does not exist, including
            // the empty default, falls back to the default ringtone.
            if ((!ringTone.StartsWith(@".\Resource")) && !File.Exists(ringTone))
            {
                ringTone = Const.Sounds.DEFAULTRINGTONE;
            }
            // Ringtones repeat until stopped and are played on the extra audio device.
            soundQueue.Enqueue(new AudioOptions(ringTone, true, true));
        }
        public void PlaySoundFile(string soundFile)
        {
            if (string.IsNullOrEmpty(soundFile))
                return;
            
            soundQueue.Enqueue(new AudioOptions(soundFile, false, false));
        }
        public void PlayFreeLine()
        {
            Log.Debug("Play FreeLine", tag: Tag.Audio);
            soundQueue.Enqueue(new AudioOptions(Const.Sounds.FREELINETONE, true, false));
        }
        public void PlayBusyHere()
        {
            Log.Debug("Play BusyHere", tag: Tag.Audio);
            soundQueue.Enqueue(new AudioOptions(Const.Sounds.BUSYHERETONE, false, false));
        }
        public void PlayKnocking()
        {
            Log.Debug("Play Knocking", tag: Tag.Audio);
            soundQueue.Enqueue(new AudioOptions(Const.Sounds.KNOCKINGTONE, true, false));
        }
        public void PlayTerminated()
        {
            Log.Debug("Play Terminated", tag: Tag.Audio);

            // The hang-up tone is enqueued on a thread-pool continuation after about 100 ms.
            // Requests enqueued in that window are handled before it.
            Task.Delay(100).ContinueWith(t => {
                soundQueue.Enqueue(new AudioOptions(Const.Sounds.TERMINATEDTONE, false, false));
            });
        }
        /// <summary>
        /// Plays DTMF sounds
        /// </summary>
        /// <param name="digit"></param>
        public void PlayDtmf(string digit)
        {
            Log.Debug("Play DTMF: [\"" + digit + "\"]", tag: Tag.Audio);
            if (!("0123456789*#".Contains(digit)))
                return;

             // "*" and "#" become "star" and "hash" before being put into the DTMF sound name,
             // e.g. "#" fills the placeholder with "hash".
             soundQueue.Enqueue(new AudioOptions(string.Format(Const.Sounds.DTMFSOUND, digit.Replace("*", "star").Replace("#", "hash")), false, false));
        }

        /// <summary>
        /// Stop the sound.
        /// Important: Only one sound may be played at a time.
        /// </summary>
        public void StopSound()
        {
            soundQueue.Enqueue(new AudioOptions());
        }
        #endregion "Methods"

        #region "Private Methods"
        private void StopSoundUnlocked()
        {
            Log.Debug("Stop playing sounds.", tag: Tag.Audio);
            try
            {
                // player may still be null before the first sound. Stop is skipped then, but
                // SoundStopped is still raised.
                player?.Stop();
                OnSoundStopped(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Error("Could not stop sound.", tag: Tag.Audio, exception: ex);
            }
        }

        /// <summary>
        /// Starts playback of a sound
        /// </summary>
        /// <param name="name">sound in resources or path of file to play</param>
        /// <param name="repeat">if true the sound is repeated until stopped</param>
        private void PlaySound(string name, bool repeat = true, bool extraAudioDevice = false)
        {
            Log.Debug("Waiting to play Sound [\"" + name + "\"].", tag: Tag.Audio);
            try
            {
                lock (lockObject)
                {
                    // The current sound is always stopped first, so SoundStopped is raised before
                    // every new SoundStarted, even when nothing was playing.
                    StopSoundUnlocked();
                    
                    if (name.StartsWith(@".\"))
                    {
                        // A name starting with ".\" is made relative to the executable folder. The
                        // slice drops those two characters, e.g. ".\Resource\a.wav" becomes Folder
                        // + "Resource\a.wav".
                        name = App.Assemblies.Exe.Folder + name[2..];
                    }

                    Log.Debug("Getting soundplayer.", tag: Tag.Audio);

                    // The previous player is released before it is replaced. Only one player
                    // exists at a time.
                    player?.Dispose();

                    player = Factory.CreatePlayer(name, loop:repeat, extraAudioDevice:extraAudioDevice);

                    if (player != null)
                    {
                        // Only non-repeating sounds end on their own. At end of file the player
                        // disposes itself and reports the stop. Repeating sounds run until the
                        // next queue item stops them.
                        if (!repeat)
                        {
                            var current = player;
                            player.EofReached += (s, e) => {
                                if (System.Threading.Interlocked.CompareExchange(ref player, null, current) == current)
                                    current.Dispose();
                                OnSoundStopped(EventArgs.Empty);
                            };
                        }
                        Log.Debug("Start playing sound: name=\"" + name + "\";", tag: Tag.Audio);
                        // SoundStarted is raised before Play, while the lock is held. Handlers run
                        // inside the lock.
                        OnSoundStarted(new(name));
                        player.Play();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Could not play sound: soundName=\"" + name + "\";", tag: Tag.Audio, exception: ex);
            }
            Log.Debug("Leaving PlaySound.", tag: Tag.Audio);
        }

        private class AudioOptions
        {
            public AudioOptions() { }

            public AudioOptions(string name, bool repeat = true, bool extraAudioDevice = false)
            {
                this.Name = name;
                this.Repeat = repeat;
                this.ExtraAudioDevice = extraAudioDevice;
            }

            public string Name { get; set; }
            /// <summary>
            /// Repeat defaults to true, so a request built without arguments would repeat. Stop
            /// requests never reach the player, so their Repeat value is unused.
            /// </summary>
            public bool Repeat { get; set; } = true;
            public bool ExtraAudioDevice { get; set; }
        }
        #endregion "Private Methods"

        #region "IDisposable Support"

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Log.Debug("Disposing Sound.", tag: Tag.Lifecycle);

                    // The stop request is only queued. The player is also disposed directly below
                    // so it does not depend on the queue running.
                    StopSound();
                    player?.Dispose();
                    player = null;
                    soundQueue.Dispose();
                    // Clearing the field lets Instance create a fresh object after disposal.
                    instance = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion "IDisposable Support"
    }
}
