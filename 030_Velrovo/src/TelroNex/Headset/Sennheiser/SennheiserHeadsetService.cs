/*
 * Starts the external SenncomSDK helper process, writes its config file from an embedded resource
 * if that file is absent, reads the port from the config, and opens a SennheiserConnection on it.
 * Incoming messages drive a handshake: a socket-connected event sends ReqEstablishConnection, and
 * the returned SFID is stored and then sent in ReqSFLoggedIn. Headset connect and disconnect
 * events keep a path-keyed dictionary and a current headset, and each headset's button presses are
 * re-raised as this service's events. thisLock guards the headsets, the current headset,
 * softphoneId and the disposed flag. When the connection closes, the headsets are dropped, the
 * process is restarted if it has exited, and the port is read again; disposal logs out, waits for
 * the reply chain, then stops the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;

using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.TelroNex.Headset;
using Velrovo.TelroNex.Headset.Sennheiser.Messages;

using static Velrovo.TelroNex.Logging.Tag;

namespace Velrovo.TelroNex.Headset.Sennheiser
{
    public class SennheiserHeadsetService : IHeadsetService, IDisposable
    {
        private readonly string sennheiserConfigFileName;
        private readonly string sennheiserProcessFileName;
        /// <summary>
        /// Time Dispose waits for the helper to exit on its own before killing it.
        /// </summary>
        private readonly TimeSpan sennheiserGracePeriod = TimeSpan.FromSeconds(2.0);
        private readonly object thisLock = new object();
        /// <summary>
        /// Set by the LogOut reply callbacks; Dispose blocks on it so the connection is not
        /// disposed while those replies are pending.
        /// </summary>
        private readonly ManualResetEventSlim connectionTerminated = new ManualResetEventSlim(false);
        /// <summary>
        /// Keyed by HeadsetPath; a second connect event with the same path overwrites the earlier
        /// entry.
        /// </summary>
        private readonly Dictionary<string, SennheiserHeadset> headsets = new Dictionary<string, SennheiserHeadset>();

        private Process sennheiserProcess;
        private SennheiserHeadset currentHeadset;
        private SennheiserConnection connection;
        /// <summary>
        /// SFID from AckEstablishConnection; it holds the int default of 0 until that reply
        /// arrives, and headsets created before then receive 0.
        /// </summary>
        private int softphoneId;
        private bool disposedValue;

        public event EventHandler<HeadsetEventArgs> AnswerCallButtonPressed;
        public event EventHandler<HeadsetEventArgs> TerminateCallButtonPressed;
        public event EventHandler<HeadsetEventArgs> RejectCallButtonPressed;

        /// <summary>
        /// Every failure is logged rather than thrown, so the object can exist without a connection
        /// or process.
        /// </summary>
        public SennheiserHeadsetService()
        {
            try
            {
                Log.Info($"Initializing {nameof(SennheiserHeadsetService)}", tag: Sybiant);

                var localApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                sennheiserConfigFileName = Path.Combine(localApplicationDataPath, @"Sennheiser\SDKCore\config.dat");

                var programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                sennheiserProcessFileName = Path.Combine(programFilesPath, @"Sennheiser\SenncomSDK\SenncomSDK.exe");

                if (!File.Exists(sennheiserProcessFileName))
                {
                    Log.Warn($"Could not initialize {nameof(SennheiserHeadsetService)} because SenncomSDK does not exist: filename=\"{sennheiserProcessFileName}\"", tag: Sybiant);
                    // Returning here leaves connection null, which later makes Dispose skip the
                    // logout.
                    return;
                }

                if (!File.Exists(sennheiserConfigFileName))
                {
                    CreateSennheiserConfig();
                }

                EnsureSennheiserProcessStarted();
                Thread.Sleep(1000);
                connection = new SennheiserConnection(ReadSennheiserPort());
                connection.MessageReceived += Connection_MessageReceived;
                connection.ConnectionClosed += Connection_ConnectionClosed;
                // Handlers are attached before Open so that messages raised after opening reach
                // them.
                connection.Open();

                Log.Info($"Successfully initialized {nameof(SennheiserHeadsetService)}", tag: Sybiant);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to initialize {nameof(SennheiserHeadsetService)}", tag: Sybiant, exception: ex);
            }
        }

        /// <summary>
        /// A null process counts as exited through "?? true", so the first call starts it; a
        /// still-running process is left alone, while one that has exited is disposed and replaced.
        /// </summary>
        private void EnsureSennheiserProcessStarted()
        {
            if (sennheiserProcess?.HasExited ?? true)
            {
                sennheiserProcess?.Dispose();

                var processStartInfo = new ProcessStartInfo
                {
                    FileName = sennheiserProcessFileName,
                    UseShellExecute = true
                };

                sennheiserProcess = Process.Start(processStartInfo);
                Log.Debug($"Successfully started {Path.GetFileNameWithoutExtension(sennheiserProcessFileName)}: PID={sennheiserProcess.Id}", tag: Sybiant);
            }
        }

        /// <summary>
        /// The directory is created first because File.WriteAllText does not create missing
        /// folders.
        /// </summary>
        private void CreateSennheiserConfig()
        {
            Log.Debug($"Creating {nameof(Sennheiser)} configuration file: filename=\"{sennheiserConfigFileName}\"", tag: Sybiant);

            using (var resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Velrovo.TelroNex.Headset.Resources.config.dat"))
            using (var reader = new StreamReader(resource))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sennheiserConfigFileName));
                File.WriteAllText(sennheiserConfigFileName, reader.ReadToEnd());
            }
        }

        private int ReadSennheiserPort()
        {
            Log.Debug($"Reading port from {nameof(Sennheiser)} configuration file: filename=\"{sennheiserConfigFileName}\"", tag: Sybiant);

            var document = new XmlDocument();
            document.Load(sennheiserConfigFileName);

            // Only the first PortNumber element is used; a missing element or non-numeric text
            // throws, and both callers catch and log that exception.
            return int.Parse(document.GetElementsByTagName("PortNumber")[0].InnerText);
        }

        /// <summary>
        /// Dispatches on the runtime message type; any other message type is ignored here.
        /// </summary>
        private void Connection_MessageReceived(object sender, ItemEventArgs<SennheiserMessage> e)
        {
            if (e.Item is EvtSocketConnected evtSocketConnected)
            {
                HandleReqEstablishConnection(evtSocketConnected);
            }
            else if (e.Item is EvtHeadsetConnected evtHeadsetConnected)
            {
                HandleEvtHeadsetConnected(evtHeadsetConnected);
            }
            else if (e.Item is EvtHeadsetDisconnected evtHeadsetDisconnected)
            {
                HandleEvtHeadsetDisconnected(evtHeadsetDisconnected);
            }
        }

        private void Connection_ConnectionClosed(object sender, EventArgs e)
        {
            try
            {
                lock (thisLock)
                {
                    // Once Dispose has set the flag, a close is expected and nothing is restarted.
                    if (disposedValue)
                    {
                        return;
                    }

                    // Headsets hold the old softphone id; the helper reports them again after the
                    // new handshake.
                    headsets.ForEach(pair => pair.Value.Dispose());
                    headsets.Clear();
                    currentHeadset = null;

                    // Restart SenncomSDK
                    EnsureSennheiserProcessStarted();

                    // SenncomSDK might chose another port
                    connection.Port = ReadSennheiserPort();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to start SenncomSDK", tag: Sybiant, exception: ex);
            }
        }

        /// <summary>
        /// Sends the current process name as SFName; on a failed reply nothing more happens and
        /// softphoneId keeps its previous value.
        /// </summary>
        private void HandleReqEstablishConnection(EvtSocketConnected message)
        {
            connection.SendRequestAsync
            (
                new ReqEstablishConnection
                {
                    SFName = Process.GetCurrentProcess().ProcessName
                },
                (success, response) =>
                {
                    if (success)
                    {
                        lock (thisLock)
                        {
                            softphoneId = ((AckEstablishConnection)response).SFID;
                        }

                        // Called only after the SFID is stored, so the login carries the new id.
                        SendReqSFLoggedIn();
                    }
                }
            );
        }

        private void SendReqSFLoggedIn()
        {
            // We don't care about this response really, So don't send a response handler
            connection.SendRequestAsync(new ReqSFLoggedIn
            {
                SFID = softphoneId
            }, null);
        }

        /// <summary>
        /// Each headset is built with the softphoneId current at that moment; the lambdas capture
        /// this headset so the re-raised events carry it rather than the sender.
        /// </summary>
        private void HandleEvtHeadsetConnected(EvtHeadsetConnected message)
        {
            SennheiserHeadset headset;

            lock (thisLock)
            {
                headset = new SennheiserHeadset(connection, softphoneId, message.HeadsetName, message.HeadsetPath);
                headset.TerminateCallButtonPressed += (s, e) => OnTerminateCallButtonPressed(new HeadsetEventArgs(headset, e.CallId));
                headset.AnswerCallButtonPressed += (s, e) => OnAnswerCallButtonPressed(new HeadsetEventArgs(headset, e.CallId));
                headset.RejectCallButtonPressed += (s, e) => OnRejectCallButtonPressed(new HeadsetEventArgs(headset, e.CallId));

                headsets[message.HeadsetPath] = headset;

                // The first headset to connect while none is current becomes the active one.
                if (currentHeadset == null)
                {
                    SetActiveHeadset(headset);
                }
            }
        }

        private void HandleEvtHeadsetDisconnected(EvtHeadsetDisconnected message)
        {
            lock (thisLock)
            {
                if (headsets.TryGetValue(message.HeadsetPath, out var headset))
                {
                    headset.Dispose();
                    headsets.Remove(message.HeadsetPath);
                }

                // If the active headset left, the fallback is whichever remaining headset the
                // dictionary enumerates first; with none left, SetActiveHeadset(null) clears the
                // current headset.
                if (currentHeadset?.Path == message.HeadsetPath)
                {
                    // Select another headset
                    SetActiveHeadset(headsets.Values.FirstOrDefault());
                }
            }
        }

        /// <summary>
        /// Callers hold thisLock. A null headset clears the current one without sending anything;
        /// otherwise the helper is told the new path with HSSTATUS set to
        /// MediaEngineState.Connected.
        /// </summary>
        private void SetActiveHeadset(SennheiserHeadset headset)
        {
            currentHeadset = headset;

            if (headset == null)
            {
                return;
            }

            // We don't care about this response really, So don't send a response handler
            connection.SendRequestAsync
            (
                new ReqActiveDeviceChanged
                {
                    SFID = softphoneId,
                    HSSTATUS = (int)MediaEngineState.Connected,
                    HeadsetPath = headset.Path
                },
                null
            );
        }

        public IHeadset CurrentHeadset
        {
            get
            {
                lock (thisLock)
                {
                    return currentHeadset;
                }
            }
        }

        /// <summary>
        /// Called from the per-headset lambdas with args that already name the headset and call id.
        /// </summary>
        protected virtual void OnAnswerCallButtonPressed(HeadsetEventArgs e)
        {
            Log.Debug($"Rasising event \"{nameof(AnswerCallButtonPressed)}\".", tag: Ui);
            AnswerCallButtonPressed?.Invoke(this, e);
        }

        protected virtual void OnTerminateCallButtonPressed(HeadsetEventArgs e)
        {
            Log.Debug($"Rasising event \"{nameof(TerminateCallButtonPressed)}\".", tag: Ui);
            TerminateCallButtonPressed?.Invoke(this, e);
        }

        protected virtual void OnRejectCallButtonPressed(HeadsetEventArgs e)
        {
            Log.Debug($"Rasising event \"{nameof(RejectCallButtonPressed)}\".", tag: Ui);
            RejectCallButtonPressed?.Invoke(this, e);
        }

        /// <summary>
        /// The flag is checked and set under the lock, so a second Dispose returns at once and a
        /// later ConnectionClosed does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (thisLock)
            {
                if (disposedValue)
                {
                    return;
                }

                disposedValue = true;
            }

            Log.Debug($"Disposing {nameof(SennheiserHeadsetService)}.", tag: Initialization);

            if (disposing)
            {
                if (connection != null)
                {
                    // Blocks until the logout reply chain signals connectionTerminated, so the
                    // connection is still usable for those replies.
                    LogOut();
                    connection.Dispose();
                    connection = null;
                }

                // Disposed only after LogOut has returned from its wait on this event.
                connectionTerminated.Dispose();

                if (sennheiserProcess != null)
                {
                    try
                    {
                        // Waits up to 2000 ms, from the two-second grace period, then kills the
                        // process if it is still running.
                        if (!sennheiserProcess.WaitForExit((int)sennheiserGracePeriod.TotalMilliseconds))
                        {
                            sennheiserProcess.Kill();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Failed to kill {nameof(Sennheiser)} process", tag: Initialization, exception: ex);
                    }

                    sennheiserProcess.Dispose();
                }

                lock (thisLock)
                {
                    // Headsets are disposed last, after the connection is gone.
                    headsets.ForEach(pair => pair.Value.Dispose());
                    headsets.Clear();

                    currentHeadset = null;
                }
            }
        }

        /// <summary>
        /// The ReqSFLoggedOut reply decides the path: success chains into TerminateConnection,
        /// failure sets the event directly. Exceptions from sending are logged, not rethrown.
        /// </summary>
        private void LogOut()
        {
            try
            {
                connection.SendRequestAsync
                (
                    new ReqSFLoggedOut
                    {
                        SFID = softphoneId
                    },
                    (success, response) =>
                    {
                        if (success)
                        {
                            TerminateConnection();
                        }
                        else
                        {
                            connectionTerminated.Set();
                        }
                    }
                );

                connectionTerminated.Wait();
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to log out properly on the {nameof(Sennheiser)} process.", tag: Sybiant, exception: ex);
            }
        }

        /// <summary>
        /// Its reply callback sets connectionTerminated whether or not the request succeeded, which
        /// ends the wait in LogOut.
        /// </summary>
        private void TerminateConnection()
        {
            connection.SendRequestAsync
            (
                new ReqTerminateConnection
                {
                    SFID = softphoneId
                },
                (success, response) =>
                {
                    connectionTerminated.Set();
                }
            );
        }

        /// <summary>
        /// Calls Dispose(true) only.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
