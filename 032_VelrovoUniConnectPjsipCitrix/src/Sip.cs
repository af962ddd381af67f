using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using Google.Protobuf;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Citrix;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Citrix.Proto;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Citrix
{
    /// <summary>
    /// Implements ISip remotely: no SIP work happens in this process, and each public operation
    /// becomes one request on the Citrix channel whose ack decides success.
    /// </summary>
    public class Sip : ISip, IDisposable
    {
        #region SipStatus enum
        /// <summary>
        /// Result of CheckRemoteSipStatus. VirtualChannelError comes from citrixErrorReceived,
        /// Stopped comes from a missing audio device manager, Running comes from an ok status
        /// answer, and Error covers every other outcome.
        /// </summary>
        private enum RemoteSipStatus
        {
            Stopped,
            Running,
            Error,
            VirtualChannelError
        }
        #endregion

        #region Constants
        /// <summary>
        /// Interval handed to Delayed.RunSoonest under sipStatusCheckThreadKey. With 3000 ms, one
        /// hundred consecutive ticks take about 300 seconds, which sets the pace of the throttled
        /// logging in CheckAndRepairSip.
        /// </summary>
        private const int SIP_STATUS_CHECK_INTERVAL_MS = 3000;
        public const string VIRTUAL_CHANNEL_NAME       = "MFME";
        /// <summary>
        /// Sent in the handshake. DoHandshake accepts any remote protocol version at or above this
        /// value, so a remote 2 or 3 passes and a remote 1 throws.
        /// </summary>
        public const int CITRIX_PROTOCOL_VERSION       = 2;

        // error codes for sending the message to fixedline via citrix
        internal const int ERR_COMMAND_PARSING_ERROR = 1001;
        /// <summary>
        /// Channel_CommandReceived stores the matching code before it acks a command, so a Failed
        /// ack sent from its catch block tells the remote side which kind of command was being
        /// processed.
        /// </summary>
        internal const int ERR_COMMAND_INCOMING_CALL = 1010;
        internal const int ERR_COMMAND_EARLY_CALL = 1011;
        internal const int ERR_COMMAND_CONFIRMED_CALL = 1012;
        internal const int ERR_COMMAND_TERMINATED_CALL = 1013;
        internal const int ERR_COMMAND_CALL_AUDIO_MEDIA_STATE = 1030;
        internal const int ERR_COMMAND_CALL_HOLD_STATE = 1031;
        internal const int ERR_COMMAND_ACC_REG_STATE_CHANGE_NOTIFICATION = 1040;
        internal const int ERR_COMMAND_CALL_MOS_NOTIFICATION = 1041;
        internal const int ERR_COMMAND_UNKNOWN = 1099;
        #endregion

        #region Member Variables
        /// <summary>
        /// Key object that identifies the status check in Delayed. Start schedules under this key
        /// and Stop kills it with the same key.
        /// </summary>
        private readonly object sipStatusCheckThreadKey = new object();
        /// <summary>
        /// Guards citrixErrorReceived and the read of remoteAudioDeviceManager. CheckAndRepairSip
        /// holds it for its whole run, so readers on other threads wait until a check has finished.
        /// </summary>
        private readonly object sipStatusCheckLock = new object();
        /// <summary>
        /// The last state reported through ConnectionStateChanged. It is written only in
        /// ChangeVirtualChannelConnectionState, so the event fires only on a real change.
        /// </summary>
        private bool virtualChannelConnected;
        /// <summary>
        /// Set by Channel_CitrixEvent when an error-level event arrives, and read first by
        /// CheckRemoteSipStatus. It is cleared only after the channel has been recreated and the
        /// handshake has succeeded.
        /// </summary>
        private bool citrixErrorReceived;
        /// <summary>
        /// True after a check ends with VirtualChannelError still in place. While it is true,
        /// CheckAndRepairSip logs only on every hundredth tick of the error streak.
        /// </summary>
        private bool preventTooMuchLogging;
        /// <summary>
        /// Counts consecutive checks that ended in VirtualChannelError, and is reset to 0 by any
        /// other outcome.
        /// </summary>
        private int errorCounter;
        /// <summary>
        /// Time at which the current error streak was first logged. The throttled warnings repeat
        /// this time instead of a new one.
        /// </summary>
        private DateTime firstErrorTime = DateTime.Now;
        /// <summary>
        /// True while CreateAccount waits for its answer. CheckAndRepairSip skips a whole run while
        /// this is set.
        /// </summary>
        private bool creatingAccount;
        /// <summary>
        /// Incremented after every CreateAccount attempt, whether it succeeded, failed or threw.
        /// This lets a check detect an attempt that overlapped its status query even if the attempt
        /// has already ended.
        /// </summary>
        private int createAccountCounter;
        private readonly object createAccountLock = new object();
        /// <summary>
        /// Created by Start and disposed by Stop. HandleMessageDelayed enqueues on it, so queued
        /// notifications depend on Start having run first.
        /// </summary>
        private WorkerQueue<Action> messageHandlerQueue;

        /// <summary>
        /// Accounts created through CreateAccount. Notifications look them up through the indexer
        /// by the account id they carry, and RemoveRemoteObjects empties the collection after a
        /// remote error.
        /// </summary>
        internal readonly RemoteObjectManager<RemoteAccount> remoteAccounts = new RemoteObjectManager<RemoteAccount>();
        #endregion

        #region Singleton
        /// <summary>
        /// The single instance is created on first access to Instance. Its constructor subscribes
        /// to the static CitrixChannel events, so the handlers stay attached until Dispose removes
        /// them.
        /// </summary>
        private static Lazy<Sip> instance = new Lazy<Sip>(() => new Sip());

        /// <summary>
        /// Subscribes to the channel events here rather than in Start, so events already reach this
        /// object before the stack is started.
        /// </summary>
        private Sip()
        {
            // register handler for channel events
            CitrixChannel.ChannelTimeout  += Channel_Timeout;
            CitrixChannel.AnswerReceived  += Channel_AnswerReceived;
            CitrixChannel.CitrixEvent     += Channel_CitrixEvent;
            CitrixChannel.CommandReceived += Channel_CommandReceived;
        }
        #endregion

        #region CitrixChannel Event Handler
        /// <summary>
        /// A timeout is only logged. No pending call is failed from here, so any caller that is
        /// waiting learns of the timeout through CitrixChannel itself.
        /// </summary>
        private void Channel_Timeout(object sender, TimeoutEventArgs e)
        {
            try
            {
                Log.Error($"Citrix timeout received: messageId={e.MessageId};\";", tag: LogTag.Citrix);
            }
            catch (Exception ex)
            {
                Log.Error($"Citrix timeout event could not be processed: messageId={e.MessageId};\";", tag: LogTag.Citrix, exception: ex);
            }
        }


        /// <summary>
        /// The event level is cast straight to the logging Level, which relies on the two enums
        /// having matching numeric values. An error-level event sets the flag, and the next check
        /// then treats it as a virtual channel error.
        /// </summary>
        private void Channel_CitrixEvent(object sender, CitrixEventArgs e)
        {
            try
            {
                Log.Instance.Log((Level)e.Level, $"Citrix event received: message=\"{e.Message}\";", tag: LogTag.Citrix);

                if (e.Level == CitrixEventLevel.Error)
                {
                    // only set / use this flag in this thread
                    lock (sipStatusCheckLock)
                    {
                        this.citrixErrorReceived = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Citrix event could not be processed: messageId={e.Message};\";", tag: LogTag.Citrix, exception: ex);
            }
        }

        /// <summary>
        /// Dropping the audio device manager makes the next CheckRemoteSipStatus report Stopped,
        /// which leads CheckAndRepairSip to start the stack again. Each account's calls are cleaned
        /// up before the collection is cleared.
        /// </summary>
        private void RemoveRemoteObjects()
        {
            remoteAudioDeviceManager = null;

            remoteAccounts.Loop(a => a.CleanupAllCalls());
            remoteAccounts.Clear();
        }

        /// <summary>
        /// Handles answer packets that arrive outside a pending request. Ack, status and start
        /// answers are only logged, and a MOS update is passed to its account through the queue.
        /// Answers are never acked back, so a failure here is only logged.
        /// </summary>
        private void Channel_AnswerReceived(object sender, PacketEventArgs e)
        {
            try
            {
                var msg = CitrixMessage.Parser.ParseFrom(e.Packet);

                switch (msg.InnerCase)
                {
                    case CitrixMessage.InnerOneofCase.Ack:
                        Log.Info($"Received SipStackStatusResult message: status={msg.Ack.StatusCode}; error={msg.Ack.ErrorCode}; message={msg.Ack.StatusMessage};", tag: LogTag.Citrix);
                        break;

                    case CitrixMessage.InnerOneofCase.SipStackStatusAnswer:
                        Log.Info($"Received SipStackStatusResult message: status={msg.SipStackStatusAnswer.Ack.StatusCode}; error={msg.SipStackStatusAnswer.Ack.ErrorCode}; message={msg.SipStackStatusAnswer.Ack.StatusMessage}; sipStatus={msg.SipStackStatusAnswer.Status}; sipError=\"{msg.SipStackStatusAnswer.SipError}\";", tag: LogTag.Citrix);
                        break;

                    case CitrixMessage.InnerOneofCase.AppStartAnswer:
                        Log.Info($"Received AppStartAnswer message: status={msg.AppStartAnswer.Ack.StatusCode}; error={msg.AppStartAnswer.Ack.ErrorCode}; message={msg.AppStartAnswer.Ack.StatusMessage}; remoteVersion={msg.AppStartAnswer.RemoteVersion}; remoteProtocol=\"{msg.AppStartAnswer.ProtocolVersion}\";", tag: LogTag.Citrix);
                        break;

                    case CitrixMessage.InnerOneofCase.MosUpdateAnswer:
                        // The account lookup runs inside the queued action. An unknown account id
                        // therefore throws on the worker, where HandleMessageDelayed logs it.
                        HandleMessageDelayed(e.MessageId, () => remoteAccounts[msg.MosUpdateAnswer.AccountId].MosUpdateNotification(msg.MosUpdateAnswer));
                        break;

                    default:
                        Log.Error($"Unexpected packet received: packet=\"{new ByteStream(e.Packet).ToString(16)}\"; msg=\"{msg.ToString()}\";", tag: LogTag.Citrix);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Citrix AnswerReceived event could not be processed: messageId={e.MessageId};\";", tag: LogTag.Citrix, exception: ex);
            }
        }

        /// <summary>
        /// Every recognised command is acked with Success before its handling is queued, so an ack
        /// only confirms receipt; failures in the handling are only logged. Parsing failures and
        /// unknown commands are answered with a Failed ack that carries the error code.
        /// </summary>
        private void Channel_CommandReceived(object sender, PacketEventArgs e)
        {
            // Starts at the parsing code so that an exception thrown by ParseFrom is reported as
            // 1001. Each case overwrites the code before it does anything else that could fail.
            int errorCode = ERR_COMMAND_PARSING_ERROR;

            try
            {
                var msg = CitrixMessage.Parser.ParseFrom(e.Packet);

                switch (msg.InnerCase)
                {
                    case CitrixMessage.InnerOneofCase.IncomingCallNotification:
                        errorCode = ERR_COMMAND_INCOMING_CALL;
                        Log.Info($"Received IncomingCallNotification message: accountId={msg.IncomingCallNotification.AccountId}; callId={msg.IncomingCallNotification.CallId};", tag: LogTag.Citrix);
                        // The ack is sent on the channel thread, and the account update runs later
                        // on the queue. This keeps slow account handling from delaying the remote
                        // side's wait for the ack.
                        CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Success, 0, "");

                        HandleMessageDelayed(e.MessageId, () => remoteAccounts[msg.IncomingCallNotification.AccountId].IncomingCallNotification(msg.IncomingCallNotification));
                        break;

                    case CitrixMessage.InnerOneofCase.EarlyCallNotification:
                        errorCode = ERR_COMMAND_EARLY_CALL;
                        Log.Info($"Received EarlyCallNotification message: accountId={msg.EarlyCallNotification.AccountId}; callId={msg.EarlyCallNotification.CallId};", tag: LogTag.Citrix);
                        CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Success, 0, "");

                        HandleMessageDelayed(e.MessageId, () => remoteAccounts[msg.EarlyCallNotification.AccountId].EarlyCallNotification(msg.EarlyCallNotification));
                        break;

                    case CitrixMessage.InnerOneofCase.ConfirmedCallNotification:
                        errorCode = ERR_COMMAND_CONFIRMED_CALL;
                        Log.Info($"Received ConfirmedCallNotification message: accountId={msg.ConfirmedCallNotification.AccountId}; callId={msg.ConfirmedCallNotification.CallId};", tag: LogTag.Citrix);
                        CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Success, 0, "");

                        HandleMessageDelayed(e.MessageId, () => remoteAccounts[msg.ConfirmedCallNotification.AccountId].ConfirmedCallNotification(msg.ConfirmedCallNotification));
                        break;

                    case CitrixMessage.InnerOneofCase.TerminatedCallNotification:
                        errorCode = ERR_COMMAND_TERMINATED_CALL;
                        Log.Info($"Received TerminatedCallNotification message: accountId={msg.TerminatedCallNotification.AccountId}; callId={msg.TerminatedCallNotification.CallId};", tag: LogTag.Citrix);
                        CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Success, 0, "");

                        HandleMessageDelayed(e.MessageId, () => remoteAccounts[msg.TerminatedCallNotification.AccountId].TerminatedCallNotification(msg.TerminatedCallNotification));
                        break;

                    case CitrixMessage.InnerOneofCase.CallMediaStateNotification:
                        errorCode = ERR_COMMAND_CALL_AUDIO_MEDIA_STATE;
                        Log.Info($"Received CallMediaStateNotification message: accountId={msg.CallMediaStateNotification.AccountId}; callId={msg.CallMediaStateNotification.CallId};", tag: LogTag.Citrix);
                        CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Success, 0, "");

                        HandleMessageDelayed(e.MessageId, () => remoteAccounts[msg.CallMediaStateNotification.AccountId].CallMediaStateNotification(msg.CallMediaStateNotification));
                        break;

                    case CitrixMessage.InnerOneofCase.AccountRegStateChangedNotification:
                        errorCode = ERR_COMMAND_ACC_REG_STATE_CHANGE_NOTIFICATION;
                        Log.Info($"Received AccountRegStateChangedNotification message: accountId={msg.AccountRegStateChangedNotification.AccountId}; isConnected={msg.AccountRegStateChangedNotification.IsConnected}; StatusCode=\"{msg.AccountRegStateChangedNotification.StatusCode}\";", tag: LogTag.Citrix);
                        CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Success, 0, "");

                        HandleMessageDelayed(e.MessageId, () => remoteAccounts[msg.AccountRegStateChangedNotification.AccountId].AccountRegStateChanged(msg.AccountRegStateChangedNotification));
                        break;

                    case CitrixMessage.InnerOneofCase.HoldStateChangedNotification:
                        errorCode = ERR_COMMAND_CALL_HOLD_STATE;
                        Log.Info($"Received HoldStateChangedNotification message: accountId={msg.HoldStateChangedNotification.AccountId}; isHold={msg.HoldStateChangedNotification.IsHold};", tag: LogTag.Citrix);
                        CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Success, 0, "");

                        HandleMessageDelayed(e.MessageId, () => remoteAccounts[msg.HoldStateChangedNotification.AccountId].HoldStateChangedNotification(msg.HoldStateChangedNotification));
                        break;

                    // This case keeps the parsing error code, so a failure while acking this
                    // notification is reported with 1001.
                    case CitrixMessage.InnerOneofCase.AudioDeviceNotification:
                        CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Success, 0, "");
                        HandleMessageDelayed(e.MessageId, () =>
                        {
                            RemoteAudioDeviceManager adm;

                            // The manager is read under sipStatusCheckLock because
                            // CheckAndRepairSip may replace it or set it to null. The read
                            // therefore waits for a running check to finish.
                            lock (sipStatusCheckLock)
                            {
                                adm = this.remoteAudioDeviceManager;
                            }

                            if (adm == null)
                            {
                                throw new InvalidOperationException("Attempt to assign audio devices before a device manager has been created.");
                            }

                            // The object id check makes sure the notification belongs to the
                            // current manager. A notification aimed at a manager that a repair has
                            // already replaced throws instead of updating the new list.
                            if (adm.ObjectId == msg.AudioDeviceNotification.ObjectId)
                            {
                                Log.Info($"Received remote audio device update: deviceCount={msg.AudioDeviceNotification.AudioDevices.Count};", tag: LogTag.Citrix);
                                adm.RefreshList(msg.AudioDeviceNotification);
                                OnAudioDevicesChanged(EventArgs.Empty);
                            }
                            else
                            {
                                throw new InvalidOperationException($"AudioDeviceManager status message received for object id [{msg.AudioDeviceNotification.ObjectId}] but local manager has object id [{adm.ObjectId}].");
                            }
                        });
                        break;

                    default:
                        // Unknown commands get a Failed ack with 1099 and "Unknown command"
                        // directly, without going through the catch block.
                        errorCode = ERR_COMMAND_UNKNOWN;
                        Log.Error($"Unexpected packet received: packet=\"{new ByteStream(e.Packet).ToString(16)}\"; msg=\"{msg.ToString()}\";", tag: LogTag.Citrix);
                        CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Failed, errorCode, "Unknown command");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Reports the failure with the last error code that was set, then tries to send a
                // Failed ack for the same message id. If sending that ack also throws, the second
                // exception is only logged.
                Log.Error($"Citrix CommandReceived event could not be processed: messageId={e.MessageId};\"; errorCode={errorCode};", tag: LogTag.Citrix, exception: ex);

                try
                {
                    CitrixChannel.SendAck(e.MessageId, Ack.Types.StatusCode.Failed, errorCode, ex.Message);
                }
                catch (Exception ex2)
                {
                    Log.Error($"CitrixChannel.SendAck after exception threw also an exception: messageId={e.MessageId};\"; errorCode={errorCode};", tag: LogTag.Citrix, exception: ex2);
                }
            }
        }

        /// <summary>
        /// Wraps each action so that any exception is logged with its message id and is never
        /// passed on to the worker queue.
        /// </summary>
        private void HandleMessageDelayed(ulong messageId, Action action)
        {
            messageHandlerQueue.Enqueue(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Log.Error($"Citrix CommandReceived event could not be processed: messageId={messageId};\";", tag: LogTag.Citrix, exception: ex);
                }
            });
        }

        /// <summary>
        /// Opens a separate VirtualChannel with its own name, attaches the same four handlers and
        /// sends a stack start action with UseNoVad false. It then blocks the calling thread for
        /// 5000 ms.
        /// </summary>
        public void SendTestMessage()
        {
            var citrixChannel = new VirtualChannel("UCMFFD");
            citrixChannel.CommandReceived += Channel_CommandReceived;
            citrixChannel.AnswerReceived += Channel_AnswerReceived;
            citrixChannel.CitrixEvent += Channel_CitrixEvent;
            citrixChannel.Timeout += Channel_Timeout;

            citrixChannel.Open();
            CitrixMessage app = new CitrixMessage()
            {
                SipStackStartAction = new SipStackStartAction()
                {
                    UseNoVad = false
                },
            };
            citrixChannel.SendCommandAsync(app.ToByteArray());
            Thread.Sleep(5 * 1000);
        }
        #endregion

        #region Account Management
        #region CreateAccount
        /// <summary>
        /// Reads five entries from the dictionary; a missing key throws from the indexer, and a
        /// value that is not a string becomes null through as. Username, realm and host must be
        /// non-empty, and password must be non-null but may be empty. Transport must be non-null
        /// because ToUpper is called on it; the check is case-insensitive, so "tcp" passes and is
        /// sent unchanged.
        /// </summary>
        public ISipAccount CreateAccount(Dictionary<string, object> accountParams, int timeOutMs)
        {
            var username  = accountParams[AccountConfigParamName.Username] as string;
            var realm     = accountParams[AccountConfigParamName.Realm] as string;
            var host      = accountParams[AccountConfigParamName.Host] as string;
            var password  = accountParams[AccountConfigParamName.Password] as string;
            var transport = accountParams[AccountConfigParamName.Transport] as string;

            Log.Debug($"Creating remote sip account object: username=\"{username}\"; realm=\"{realm}\";", tag: LogTag.Citrix);

            Validate.IsNotNullOrEmpty(nameof(username), username);
            Validate.IsNotNullOrEmpty(nameof(realm), realm);
            Validate.IsNotNullOrEmpty(nameof(host), host);
            Validate.IsNotNull(nameof(password), password);
            Validate.IsAnyOf(nameof(transport), transport.ToUpper(), new[] { "TCP", "UDP", "TLS" });

            try
            {
                // Raising the flag before sending makes CheckAndRepairSip stay out of the way
                // while the remote side is busy creating the account.
                lock (createAccountLock)
                {
                    creatingAccount = true;
                }

                var answer = CitrixChannel.SendMessage<CreateAccountAnswer>(new CitrixMessage()
                {
                    CreateAccountAction = new CreateAccountAction()
                    {
                        Username = username,
                        Realm = realm,
                        Host = host,
                        Password = password,
                        Transport = transport,
                    }
                },
                timeOutInMS: timeOutMs);
                // On an ok ack, the returned object id, IdUri and ContactRewrite become a
                // RemoteAccount. It is registered so that later notifications can find it by id. A
                // failed ack returns null, and an exception from SendMessage propagates after the
                // finally block.
                if (CitrixChannel.IsAckOk(answer.ObjectIdResponse.Ack))
                {
                    Log.Info($"Successfully create remote sip account object: objectId={answer.ObjectIdResponse.ObjectId};", tag: LogTag.Citrix);
                    var account = new RemoteAccount(answer.ObjectIdResponse.ObjectId, answer.IdUri, answer.ContactRewrite);
                    remoteAccounts.Add(account);
                    return account;
                }

                Log.Error($"Failed to create remote sip account object: statusCode={answer.ObjectIdResponse.Ack.StatusCode}; errorCode={answer.ObjectIdResponse.Ack.ErrorCode}; statusMessage=\"{answer.ObjectIdResponse.Ack.StatusMessage}\";", tag: LogTag.Citrix);
                return null;
            }
            finally
            {
                // Clearing the flag and bumping the counter in one locked step lets a check that
                // started before this attempt still see that an attempt happened.
                lock (createAccountLock)
                {
                    creatingAccount = false;
                    createAccountCounter++;
                }
            }
        }
        #endregion


        #region DestroyAccount
        /// <summary>
        /// Only RemoteAccount instances are deleted remotely, and any other implementation is just
        /// logged. The account leaves remoteAccounts only when the delete is acked ok, so after a
        /// failed delete it stays registered.
        /// </summary>
        public void DestroyAccount(ISipAccount account)
        {
            Log.Debug("Destroying remote sip account object: idUri=\"" + account.IdUri + "\";", tag: LogTag.Citrix);
            Validate.IsNotNull(nameof(account), account);

            if (account is RemoteAccount remoteAccount)
            {
                var status = CitrixChannel.SendMessage<Ack>(new CitrixMessage()
                {
                    DeleteAccountAction = new DeleteAccountAction()
                    {
                        AccountId = remoteAccount.ObjectId,
                    }
                },
                timeOutInMS: 5000);

                if (CitrixChannel.IsAckOk(status))
                {
                    Log.Info($"Successfully deleted remote sip account object: objectId={remoteAccount.ObjectId};", tag: LogTag.Citrix);
                    remoteAccounts.Remove(remoteAccount);
                }
                else
                {
                    Log.Error($"Failed to create remote sip account object: statusCode={status.StatusCode}; errorCode={status.ErrorCode}; statusMessage=\"{status.StatusMessage}\";", tag: LogTag.Citrix);
                }
            }
            else
            {
                Log.Error("Invalid account object supplied in call to DeleteAccount. Object is not a RemoteAccount. objectType=\"" + account.GetType().Name + "\";", tag: LogTag.Citrix);
            }
        }
        #endregion

        #region FindAccount
        /// <summary>
        /// Resolves the id through FindAccount, so an id of zero or below throws from its
        /// validation. An id that matches no account does nothing.
        /// </summary>
        public void DestroyAccount(int accountId)
        {
            ISipAccount account = FindAccount(accountId);
            if (account != null)
            {
                DestroyAccount(account);
            }
        }

        /// <summary>
        /// An unknown URI does nothing, because FindAccount returns null and no delete is sent.
        /// </summary>
        public void DestroyAccount(string accountUri)
        {
            ISipAccount account = FindAccount(accountUri);
            if (account != null)
            {
                DestroyAccount(account);
            }
        }

        /// <summary>
        /// Returns the first registered account with this id, or null if none matches.
        /// </summary>
        public ISipAccount FindAccount(int accountId)
        {
            Validate.IsGreaterThanZero(nameof(accountId), accountId);

            return remoteAccounts.Find(a => a.Id == accountId).FirstOrDefault();
        }

        /// <summary>
        /// Matches the account URI by exact string equality; the result is null when nothing
        /// matches.
        /// </summary>
        public ISipAccount FindAccount(string accountUri)
        {
            return remoteAccounts.Find(a => a.IdUri == accountUri).FirstOrDefault();
        }
        #endregion
        #endregion

        #region Sip Stack Management
        #region Public Properties
        /// <summary>
        /// Set by DoHandshake from the remote platform reported in the handshake answer.
        /// </summary>
        public int Platform { get; private set; }
        public static Sip Instance => instance.Value;
        /// <summary>
        /// Set to true only when Start completes without throwing. Stop sets it to false even when
        /// the stop request fails.
        /// </summary>
        public bool IsRunning { get; private set; }
        public bool UseNoVad { get; set; }
        #endregion


        #region Helper Methods
        /// <summary>
        /// The caller's member name comes from CallerMemberName and is passed to SendMessage. It
        /// also appears in the error text, for example "StartSipStack" or "Stop". Any answer that
        /// IsAckOk rejects throws InvalidOperationException, so callers treat a failed stack action
        /// as an exception.
        /// </summary>
        private void SendSipStackMessage(CitrixMessage msg, [CallerMemberName] string caller ="")
        {
            var answer = CitrixChannel.SendMessage<SipStackStatusAnswer>(msg, caller, timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(answer?.Ack))
            {
                Log.Info($"Remote sip action performed successfully. Sip stack state is now \"{answer?.Status}\".", tag: LogTag.Citrix);
            }
            else
            {
                throw new InvalidOperationException($"Remote sip stack action \"{caller}\" could not be performed. Remote error was \"{answer?.Ack.StatusMessage ?? "null"}\".");
            }
        }

        /// <summary>
        /// Tests reachability by recreating the channel, doing the handshake and closing the
        /// channel again. Only VirtualChannelException is turned into false, so a rejected
        /// handshake still throws InvalidOperationException to the caller.
        /// </summary>
        public bool CanStart()
        {
            try
            {
                CitrixChannel.ReCreateChannel();
                DoHandshake();

                CitrixChannel.SafeCloseChannel();
                return true;
            }
            catch (VirtualChannelException ex)
            {
                Log.Debug($"Exception when trying to open the remote channel. ErrorCode={ex.ErrorCode}", tag: LogTag.Citrix, exception: ex);
                return false;
            }
        }


        /// <summary>
        /// Sends the local app version and CITRIX_PROTOCOL_VERSION and expects an ok ack together
        /// with a remote protocol version of at least 2. On success it stores the remote platform.
        /// Otherwise it throws with both version numbers, for example local 2 and remote 1. It runs
        /// on Start, in CanStart and before each repair or restart.
        /// </summary>
        private void DoHandshake()
        {
            Log.Debug("Sending welcome message to remote service.", tag: LogTag.Citrix);
            AppStartAnswer answer = CitrixChannel.SendMessage<AppStartAnswer>(new CitrixMessage()
                                            {
                                                AppStartAction = new AppStartAction()
                                                {
                                                    AppVersion = App.Assemblies.Exe.Version3,
                                                    ProtocolVersion = CITRIX_PROTOCOL_VERSION,
                                                }
                                            },
                                            timeOutInMS: 5000);
            if (CitrixChannel.IsAckOk(answer.Ack))
            {
                int    proto = answer?.ProtocolVersion ?? -1;
                if (proto >= CITRIX_PROTOCOL_VERSION)
                {
                    this.Platform = (int)answer.RemotePlatform;

                    Log.Info($"Received welcome message from remote service: RemoteVersion=\"{answer.RemoteVersion}\"; ProtocolVersion={answer.ProtocolVersion}", tag: LogTag.Citrix);
                }
                else
                {
                    throw new InvalidOperationException($"Remote service uses unsupported protocol version: localProtocolVersion={CITRIX_PROTOCOL_VERSION}; remoteProtocolVersion={proto}");
                }
            }
            else
            {
                throw new InvalidOperationException($"Failed to send welcome message to remote service: statusCode={answer.Ack.StatusCode}; errorCode={answer.Ack.ErrorCode}; statusMessage=\"{answer.Ack.StatusMessage}\";");
            }
        }
        #endregion

        #region Start / CheckAndRepairSip / StartSipStack
        /// <summary>
        /// Order matters: the queue must exist before commands can be handled, and the channel must
        /// be recreated before the handshake. Then the recurring check is scheduled, and one check
        /// runs at once on the calling thread. That first check normally starts the stack, because
        /// no audio device manager exists yet.
        /// </summary>
        public void Start(string userAgentString, uint consoleLogLevel)
        {
            messageHandlerQueue = new WorkerQueue<Action>((s,e) => e.Item());
            CitrixChannel.ReCreateChannel();
            DoHandshake();

            Log.Debug("Starting CheckSipStatusTimer", tag: LogTag.Citrix);
            Delayed.RunSoonest(sipStatusCheckThreadKey, SIP_STATUS_CHECK_INTERVAL_MS, CheckSipStatusTimer);

            CheckAndRepairSip();
            IsRunning = true;
        }

        /// <summary>
        /// Sends the current values of UseNoVad, CodecG729Enabled, SipLogEnabled and
        /// SipMessageTraceEnabled, so changes to these take effect only at the next start or
        /// restart. A failed start throws before the audio device manager is created, and the next
        /// check then still sees Stopped.
        /// </summary>
        private void StartSipStack()
        {
            SendSipStackMessage(new CitrixMessage()
            {
                SipStackStartAction = new SipStackStartAction()
                {
                    UseNoVad = UseNoVad,
                    UserAgent = UserAgent.USER_AGENT_STRING,
                    G729Enabled = CodecG729Enabled,
                    SipLogEnabled = SipLogEnabled,
                    SipMessageTraceEnabled = SipMessageTraceEnabled,
                }
            });

            CreateAudioDeviceManager();
        }

        /// <summary>
        /// Callback for Delayed. Both arguments are ignored, and each tick runs one full check.
        /// </summary>
        private void CheckSipStatusTimer(object state, int elapsedMillis)
        {
            CheckAndRepairSip();
        }

        // moving between running/stopped and error state should only happen in here
        // the CheckAndRepairSip function should always be called from the same thread
        // so we do not have raise conditions
        // all other methods e.g. CheckRemoteSipStatus should not be called from elsewhere
        //
        // remoteErrorReceived is checked, set and reset here to avoid raise conditions
        // all locks on "sipStatusCheckLock" should reside in here and not other methods
        // otherwise we might ended into deadlock situations
        private void CheckAndRepairSip()
        {
            // The whole check runs under this lock, so a timer tick and a queued audio device
            // notification never see a half-finished repair.
            lock (sipStatusCheckLock)
            {
                // Throttles logging during an error streak, where only counters divisible by 100
                // log. With counters of 1 to 99 the run is silent, and with 100 it logs again. A
                // counter of 0 means no streak, so the run always logs.
                bool prevent = preventTooMuchLogging && (errorCounter % 100 != 0);
                if (!prevent) Log.Debug("Entering CheckAndRepairSip", tag: LogTag.Citrix);

                // if we are creating at the moment do not check for possible create account errors
                int createAccountCounterBefore;
                // Taking createAccountLock while sipStatusCheckLock is held is the only nesting of
                // the two locks, because CreateAccount takes createAccountLock on its own.
                lock (createAccountLock)
                {
                    if (creatingAccount)
                    {
                        Log.Debug("Leaving CheckAndRepairSip (creating account right now)", tag: LogTag.Citrix);
                        return;
                    }

                    // Snapshot of the attempt counter, compared after the status query to spot an
                    // account attempt that overlapped it.
                    createAccountCounterBefore = createAccountCounter;
                }

                // Starts at Error so that the streak update at the end has a defined value.
                // CheckRemoteSipStatus catches its own exceptions, so this value is replaced as
                // soon as it returns.
                RemoteSipStatus remoteSipStatus = RemoteSipStatus.Error;
                try
                {
                    remoteSipStatus = CheckRemoteSipStatus();

                    // do not throw errors if one of the account was attempted to create ad the moment of the error
                    lock (createAccountLock)
                    {
                        // An Error status is ignored when an attempt is running or has finished
                        // since the snapshot, for example a counter of 4 before and 5 after. This
                        // early return also skips the streak update at the end of the method.
                        if (remoteSipStatus == RemoteSipStatus.Error)
                        {
                            if (creatingAccount || createAccountCounter != createAccountCounterBefore)
                            {
                                Log.Debug("Ignoring Citrix error because an account has been created or is being created right now", tag: LogTag.Citrix);
                                return;
                            }
                        }
                    }

                    // This is reached only through citrixErrorReceived. The repair below reopens
                    // the channel and hands the result to the Stopped path, so the stack is
                    // restarted in the same run.
                    if (remoteSipStatus == RemoteSipStatus.VirtualChannelError)
                    {
                        if (!prevent)
                        {
                            // The first failure of a streak logs an Error and records its time.
                            // Later throttled runs log a Warn that repeats the recorded time.
                            if (preventTooMuchLogging)
                            {
                                Log.Warn($"Detected Citrix virtual channel error. Destroying remote objects and recreating virtual channel. The Citrix session might still be closed: closeTime={firstErrorTime}", tag: LogTag.Citrix);
                            }
                            else
                            {
                                firstErrorTime = DateTime.Now;
                                Log.Error($"Detected Citrix virtual channel error. Destroying remote objects and recreating virtual channel. The Citrix session might have been closed: closeTime={firstErrorTime}", tag: LogTag.Citrix);
                            }
                        }

                        // recreate everything
                        ChangeVirtualChannelConnectionState(false);
                        // While the error repeats, reopening logs nothing, so a closed session does
                        // not log on every tick.
                        CitrixChannel.ReCreateChannel(suppressLog: prevent);
                        // If the channel is still down, the handshake throws, and the catch below
                        // logs it. In that case the remote objects are kept and
                        // citrixErrorReceived stays set, so the next tick repeats the whole
                        // repair.
                        DoHandshake();
                        // Objects are removed only after a successful handshake, and the flag is
                        // cleared after that. The status re-read that follows then finds no
                        // manager and returns Stopped, which leads into the restart below.
                        RemoveRemoteObjects();
                        citrixErrorReceived = false;
                        remoteSipStatus = CheckRemoteSipStatus();
                    }

                    // A failed status query means the remote stack cannot be trusted. Dropping all
                    // objects makes the re-read return Stopped, so the stack is rebuilt further
                    // down in the same run.
                    if (remoteSipStatus == RemoteSipStatus.Error)
                    {
                        Log.Error("Detected Citrix error. Destroying remote objects.", tag: LogTag.Citrix);
                        ChangeVirtualChannelConnectionState(false);
                        RemoveRemoteObjects();

                        // recheck session state
                        remoteSipStatus = CheckRemoteSipStatus();
                    }

                    // start sip stack if not running
                    if (remoteSipStatus == RemoteSipStatus.Stopped)
                    {
                        // The handshake is repeated before starting because the remote side may
                        // have restarted. A failed handshake or start throws into the catch, and
                        // the status stays Stopped until the next tick.
                        Log.Error("Detected stopped remote SIP stack. Starting SIP stack.", tag: LogTag.Citrix);
                        DoHandshake();
                        StartSipStack();
                        // recheck session state
                        remoteSipStatus = CheckRemoteSipStatus();
                    }

                    // Reports connected only after the stack has been seen running.
                    // ChangeVirtualChannelConnectionState ignores repeats, so a healthy tick
                    // raises no event.
                    if (remoteSipStatus == RemoteSipStatus.Running)
                    {
                        ChangeVirtualChannelConnectionState(true);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions end this run and are logged only when logging is not throttled.
                    // The next tick retries from the current state.
                    if (!prevent) Log.Error("Exception occured while checking remote SIP status.", tag: LogTag.Citrix, exception: ex);
                }

                if (!prevent) Log.Debug("Leaving CheckAndRepairSip", tag: LogTag.Citrix);

                // The status still equals VirtualChannelError here only when the repair threw
                // before the re-read. A streak therefore counts consecutive ticks whose channel
                // repair failed: the first such tick sets the flag and the counter to 1.
                if (remoteSipStatus == RemoteSipStatus.VirtualChannelError)
                {
                    preventTooMuchLogging = true;
                    errorCounter++;
                }
                else
                {
                    preventTooMuchLogging = false;
                    errorCounter = 0;
                }
            }
        }

        /// <summary>
        /// Checks in a fixed order: first the Citrix error flag, then the existence of the manager
        /// (without contacting the remote side), and only then a status query. Any answer other
        /// than an ok ack with Running, including a timeout or other exception, becomes Error.
        /// </summary>
        private RemoteSipStatus CheckRemoteSipStatus()
        {
            // error received from citrix
            if (citrixErrorReceived)
                return RemoteSipStatus.VirtualChannelError;

            // sip stack is not running
            if (remoteAudioDeviceManager == null)
                return RemoteSipStatus.Stopped;

            try
            {
                Log.Debug("Querying remote SIP stack status", tag: LogTag.Citrix);
                var answer = CitrixChannel.SendMessage<SipStackStatusAnswer>(new CitrixMessage()
                {
                    SipStackStatusQuery = new SipStackStatusQuery()
                },
                timeOutInMS: 5000);

                if (CitrixChannel.IsAckOk(answer?.Ack) && answer?.Status == SipStackStatusAnswer.Types.SipStatus.Running)
                {
                    return RemoteSipStatus.Running;
                }
                else
                {
                    Log.Error($"Detected remote SIP stack error: sipStatus={answer?.Status}", tag: LogTag.Citrix);
                    return RemoteSipStatus.Error;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Caught exception when querying remote SIP stack status", tag: LogTag.Citrix, exception: ex);
                return RemoteSipStatus.Error;
            }
        }
        #endregion

        #region Stop
        /// <summary>
        /// The check is killed first so that no tick restarts the stack while it is being stopped.
        /// The finally block runs even when the stop request throws, which clears IsRunning, closes
        /// the channel and disposes the queue, and the exception then propagates to the caller.
        /// </summary>
        public void Stop()
        {
            try
            {
                Log.Debug("Stopping CheckSipStatusTimer", tag: LogTag.Citrix);
                Delayed.Kill(sipStatusCheckThreadKey);

                SendSipStackMessage(new CitrixMessage()
                {
                    SipStackStopAction = new SipStackStopAction()
                    {
                    }
                });
            }
            finally
            {
                IsRunning = false;

                CitrixChannel.SafeCloseChannel();

                messageHandlerQueue.Dispose();
            }
        }
        #endregion


        #region SIP Codecs
        /// <summary>
        /// Read only when StartSipStack sends the start action, so setting it on a running stack
        /// has no effect until a restart.
        /// </summary>
        public bool CodecG729Enabled { get; set; }

        /// <summary>
        /// Returns the ack result. Exceptions from SendMessage, such as timeouts, propagate to the
        /// caller.
        /// </summary>
        public bool SetCodecPriority(string codecName, int priority)
        {
            return CitrixChannel.IsAckOk(
                CitrixChannel.SendMessage<Ack>(new CitrixMessage()
                    {
                        SipStackCodecPrioAction = new SipStackCodecPrioAction()
                        {
                            CodecName = codecName,
                            Priority = priority,
                        }
                    },
                    timeOutInMS: 5000));
        }
        #endregion


        #region Conference Handling
        public bool IsConferenceActive { get; private set; } = false;

        /// <summary>
        /// A null account returns false without contacting the remote side. Only that one account
        /// id is placed into the action's list of account ids.
        /// </summary>
        public bool StartConference(ISipAccount confAccount)
        {
            if (confAccount == null)
                return false;

            StartConferenceAction startConferenceAction = new StartConferenceAction();
            startConferenceAction.AccountIds.Add(confAccount.Id);
            Ack status = CitrixChannel.SendMessage<Ack>(new CitrixMessage()
                            {
                                StartConferenceAction = startConferenceAction,
                            },
                            timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(status))
            {
                Log.Info($"Successfully performed StartConferenceAction.", tag: LogTag.Citrix);
                return true;
            }
            else
            {
                Log.Error($"Remote StartConferenceAction failed: message=\"{status?.StatusMessage}\"; status={status?.StatusCode};", tag: LogTag.Citrix);
                return false;
            }
        }

        /// <summary>
        /// Returns false on any ack that IsAckOk rejects, and the status message from that ack is
        /// logged.
        /// </summary>
        public bool StopConference()        
        {
            Ack status = CitrixChannel.SendMessage<Ack>(new CitrixMessage()
                            {
                                StopConferenceAction = new StopConferenceAction(),
                            },
                            timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(status))
            {
                Log.Info($"Successfully performed StopConferenceAction.", tag: LogTag.Citrix);
                return true;
            }
            else
            {
                Log.Error($"Remote StopConferenceAction failed: message=\"{status?.StatusMessage}\"; status={status?.StatusCode};", tag: LogTag.Citrix);
                return false;
            }
        }

        /// <summary>
        /// Identifies the call by its account id and call id. The outcome is only logged, so the
        /// caller cannot tell whether the join succeeded.
        /// </summary>
        public void JoinConference(ISipCall call)
        {
            Ack status = CitrixChannel.SendMessage<Ack>(new CitrixMessage()
                            {
                                JoinConferenceAction = new JoinConferenceAction()
                                {
                                    AccountId = call.Account.Id,
                                    CallId = call.Id,
                                },
                            },
                            timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(status))
            {
                Log.Info($"Successfully performed JoinConferenceAction on remote call: id=\"{call.Id}\";", tag: LogTag.Citrix);
            }
            else
            {
                Log.Error($"Remote JoinConferenceAction of call failed: id=\"{call.Id}\"; message=\"{status?.StatusMessage}\"; status={status?.StatusCode};", tag: LogTag.Citrix);
            }
        }

        /// <summary>
        /// Mirrors JoinConference with a leave action, and its result is likewise only logged.
        /// </summary>
        public void LeaveConference(ISipCall call)
        {
            Ack status = CitrixChannel.SendMessage<Ack>(new CitrixMessage()
                            {
                                LeaveConferenceAction = new LeaveConferenceAction()
                                {
                                    AccountId = call.Account.Id,
                                    CallId = call.Id,
                                },
                            },
                            timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(status))
            {
                Log.Info($"Successfully performed LeaveConferenceAction on remote call: id=\"{call.Id}\";", tag: LogTag.Citrix);
            }
            else
            {
                Log.Error($"Remote LeaveConferenceAction of call failed: id=\"{call.Id}\"; message=\"{status?.StatusMessage}\"; status={status?.StatusCode};", tag: LogTag.Citrix);
            }
        }
        #endregion

        #region Log Transfer
        /// <summary>
        /// Returns the number of log parts the remote side has prepared. A failed ack or an
        /// exception both give 0, so 0 means either no parts or failure.
        /// </summary>
        public int InitiateGetClientLog()
        {
            try
            {
                Log.Info("Getting client log parts count.", tag: LogTag.SipManager);
                var answer = CitrixChannel.SendMessage<AppStartLogTransferAnswer>(new CitrixMessage()
                                    {
                                        AppStartLogTransferAction = new AppStartLogTransferAction()
                                        {
                                        }
                                    },
                                    timeOutInMS: 5000);

                if (CitrixChannel.IsAckOk(answer.Ack))
                {
                    return answer.Count;
                }
                else
                {
                    Log.Error($"Failed to initiate log transfer: message=\"{answer?.Ack.StatusMessage}\"; status={answer?.Ack.StatusCode};", tag: LogTag.SipManager);
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error initializing client log transfer.", tag: LogTag.SipManager, exception: ex);
                return 0;
            }
        }

        /// <summary>
        /// Fetches one part by index and copies its bytes into a new array. A failed ack or an
        /// exception returns null.
        /// </summary>
        public byte[] GetClientLogPart(int part)
        {
            try
            {
                var answer = CitrixChannel.SendMessage<AppTransferLogPartAnswer>(new CitrixMessage
                                {
                                    AppTransferLogPartAction = new AppTransferLogPartAction
                                    {
                                        Index = part,
                                    }
                                },
                                timeOutInMS: 5000);
                if (!CitrixChannel.IsAckOk(answer.Ack))
                {
                    Log.Error($"Failed to get log part: part={part}; message=\"{answer?.Ack.StatusMessage}\"; status={answer?.Ack.StatusCode};", tag: LogTag.SipManager);
                    return null;
                }
                return answer.Log.ToArray();
            }
            catch (Exception ex)
            {
                Log.Error($"Error getting client log part [{part}].", tag: LogTag.SipManager, exception: ex);
                return null;
            }
        }

        /// <summary>
        /// The answer is not checked, and failures are only logged, so ending a transfer never
        /// throws to the caller.
        /// </summary>
        public void EndGetClientLog()
        {
            try
            {
                CitrixChannel.SendMessage<Ack>(new CitrixMessage
                                    {
                                        AppStopLogTransferAction = new AppStopLogTransferAction()
                                    },
                                    timeOutInMS: 5000);

                Log.Debug("Finished getting client log.", tag: LogTag.SipManager);
            }
            catch (Exception ex)
            {
                Log.Error("Error calling EndGetClientLog.", tag: LogTag.SipManager, exception: ex);
            }
        }

        /// <summary>
        /// Like the codec flag, both trace settings are sent only with the stack start action.
        /// </summary>
        public bool SipMessageTraceEnabled { get; set; } = false;
        public bool SipLogEnabled          { get; set; } = false;
        #endregion

        #region GuiUpdate
        /// <summary>
        /// The remote stack does not need calls on a GUI thread, so this check has nothing to
        /// enforce.
        /// </summary>
        public void CheckThread()
        {
            // do nothing in citrix implementation
        }
        #endregion
        #endregion

        #region Audio and Video Devices
        #region AudioDevicesChanged event
        /// <summary>
        /// Sends the level as given, and the outcome is only logged. Exceptions from SendMessage
        /// propagate.
        /// </summary>
        public void SetPlaybackAudioLevel(float level)
        {
            Ack status = CitrixChannel.SendMessage<Ack>(new CitrixMessage()
                            {
                                PlaybackLevelAction = new PlaybackLevelAction()
                                {
                                    Level = level,
                                },
                            },
                            timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(status))
            {
                Log.Info($"Successfully performed PlaybackLevelAction: level=\"{level}\";", tag: LogTag.SipManager);
            }
            else
            {
                Log.Error($"Remote PlaybackLevelAction failed: level=\"{level}\"; message=\"{status?.StatusMessage}\"; status={status?.StatusCode};", tag: LogTag.SipManager);
            }
        }

        /// <summary>
        /// Same pattern as the playback level, applied to the capture side.
        /// </summary>
        public void SetCaptureAudioLevel(float level)
        {
            Ack status = CitrixChannel.SendMessage<Ack>(new CitrixMessage()
                            {
                                CaptureLevelAction = new CaptureLevelAction()
                                {
                                    Level = level,
                                },
                            },
                            timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(status))
            {
                Log.Info($"Successfully performed CaptureLevelAction: level=\"{level}\";", tag: LogTag.SipManager);
            }
            else
            {
                Log.Error($"Remote CaptureLevelAction failed: level=\"{level}\"; message=\"{status?.StatusMessage}\"; status={status?.StatusCode};", tag: LogTag.SipManager);
            }
        }

        /// <summary>
        /// The mute state is applied remotely, and a failed ack is only logged, so the local caller
        /// gets no error.
        /// </summary>
        public void SetMicrophoneMuted(bool mute)
        {
            Ack status = CitrixChannel.SendMessage<Ack>(new CitrixMessage()
                            {
                                MuteMicrophoneAction = new MuteMicrophoneAction()
                                {
                                    Mute = mute,
                                },
                            },
                            timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(status))
            {
                Log.Info($"Successfully performed MuteMicrophoneAction: mute=\"{mute}\";", tag: LogTag.SipManager);
            }
            else
            {
                Log.Error($"Remote MuteMicrophoneAction failed: mute=\"{mute}\"; message=\"{status?.StatusMessage}\"; status={status?.StatusCode};", tag: LogTag.SipManager);
            }
        }
        #endregion
        #endregion

        #region ConnectionStateChanged
        /// <summary>
        /// Raised on the thread that runs CheckAndRepairSip, while that thread holds
        /// sipStatusCheckLock.
        /// </summary>
        public event EventHandler<SipConnectionStateEventArgs> ConnectionStateChanged;

        protected virtual void OnConnectionStateChanged(SipConnectionStateEventArgs e)
        {
            Log.Debug($"Raising event \"ConnectionStateChanged\". isConnected={e.IsConnected};", tag: LogTag.Citrix);
            ConnectionStateChanged?.Invoke(this, e);
        }

        /* 
         * pre-conditions for this function:
         * - virtual channel object is set up
         * - virtual channel is in connected state
         */
        private void ChangeVirtualChannelConnectionState(bool connected)
        {
            // changed connection state of virtual channel
            if (virtualChannelConnected != connected)
            {
                // Handler exceptions are swallowed, and the new state is stored anyway. This way a
                // throwing handler does not cause the same transition to be reported again on the
                // next tick.
                try
                {
                    OnConnectionStateChanged(new SipConnectionStateEventArgs(connected));
                }
                catch
                {
                    // ignore errors because many variables are not set up right now
                }
                virtualChannelConnected = connected;
            }
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Guards Dispose so that the unsubscription and queue disposal happen only once.
        /// </summary>
        private bool disposedValue = false;
        /// <summary>
        /// Besides serving audio devices, its presence is the marker CheckRemoteSipStatus uses for
        /// a started stack. It is written by CreateAudioDeviceManager and set to null by
        /// RemoveRemoteObjects.
        /// </summary>
        internal RemoteAudioDeviceManager remoteAudioDeviceManager;

        /// <summary>
        /// Detaches the static channel handlers and disposes the queue. The Lazy singleton is not
        /// reset, so Instance keeps returning this disposed object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Log.Debug("Disposing Sip.", tag: LogTag.System);

                    // unregister handler for channel events
                    CitrixChannel.ChannelTimeout  -= Channel_Timeout;
                    CitrixChannel.AnswerReceived  -= Channel_AnswerReceived;
                    CitrixChannel.CitrixEvent     -= Channel_CitrixEvent;
                    CitrixChannel.CommandReceived -= Channel_CommandReceived;

                    // Null-conditional because Start may never have run, and then no queue exists.
                    messageHandlerQueue?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Runs the same cleanup as Dispose(true). Repeat calls do nothing once disposedValue
            // is set.
            Dispose(true);
        }
        #endregion

        #region AudioDeviceManager
        /// <summary>
        /// Raised after a manager is created and after each matching device notification. The
        /// second case runs on the message queue's worker.
        /// </summary>
        public event EventHandler AudioDevicesChanged;
        public bool HasCamera { get; private set; }
        /// <summary>
        /// Null until the stack has started, and null again after any repair that removed the
        /// remote objects.
        /// </summary>
        public ISipAudioDeviceManager AudioDeviceManager => remoteAudioDeviceManager;

        protected virtual void OnAudioDevicesChanged(EventArgs e)
        {
            AudioDevicesChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Does nothing if a manager already exists. On an ok ack it builds the manager from the
        /// device list included in the answer and raises AudioDevicesChanged. On failure the
        /// manager stays null, so the next check reports Stopped and tries the start again.
        /// </summary>
        private void CreateAudioDeviceManager()
        {
            if (remoteAudioDeviceManager == null)
            {
                var answer = CitrixChannel.SendMessage<AudioDeviceManagerCreateAnswer>(new CitrixMessage()
                                {
                                    AudioDeviceManagerCreateAction = new AudioDeviceManagerCreateAction()
                                },
                                timeOutInMS: 5000);

                if (CitrixChannel.IsAckOk(answer.Ack))
                {
                    Log.Info($"Successfully created remote audio device manager: objectId={answer.AudioDeviceNotification.ObjectId};", tag: LogTag.SipManager);
                    remoteAudioDeviceManager = new RemoteAudioDeviceManager()
                    {
                        ObjectId = answer.AudioDeviceNotification.ObjectId,
                    };
                    remoteAudioDeviceManager.RefreshList(answer.AudioDeviceNotification);
                    OnAudioDevicesChanged(EventArgs.Empty);
                }
                else
                {
                    Log.Error($"Failed to create remote audio device manager: statusCode={answer.Ack.StatusCode}; errorCode={answer.Ack.ErrorCode}; statusMessage=\"{answer.Ack.StatusMessage}\";", tag: LogTag.SipManager);
                    remoteAudioDeviceManager = null;
                }
            }
        }
        #endregion

        #region Users
        /// <summary>
        /// Only the file name is sent, without its directory, so "C:\sounds\ring.wav" goes out as
        /// "ring.wav" and must be resolvable by that name remotely. A missing call is sent as call
        /// id -1. A failed ack returns null.
        /// </summary>
        public ISipAudioPlayer CreatePlayer(string audioFile, ISipCall call = null, bool loop = false, bool extraAudioDevice = false)
        {
            var answer = CitrixChannel.SendMessage<ObjectIdResponse>(new CitrixMessage()
                        {
                            AudioPlayerCreateAction = new AudioPlayerCreateAction()
                            {
                                FileName = System.IO.Path.GetFileName(audioFile),
                                CallId = call != null ? call.Id : -1,
                                Loop = loop,
                                ExtraPlaybackDevice = extraAudioDevice,
                            }
                        },
                        timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(answer.Ack))
            {
                Log.Info($"Successfully created remote audio player: objectId={answer.ObjectId};", tag: LogTag.SipManager);
                return new RemoteAudioPlayer()
                {
                    ObjectId = answer.ObjectId,
                };
            }
            else
            {
                Log.Error($"Failed to create remote audio player: statusCode={answer.Ack.StatusCode}; errorCode={answer.Ack.ErrorCode}; statusMessage=\"{answer.Ack.StatusMessage}\";", tag: LogTag.SipManager);
                return null;
            }
        }

        /// <summary>
        /// Sends an empty create action and wraps the returned object id. A failed ack returns
        /// null.
        /// </summary>
        public ISipAudioRecorder CreateRecorder(string fileName)
        {
            var answer = CitrixChannel.SendMessage<ObjectIdResponse>(new CitrixMessage()
                        {
                            AudioRecorderCreateAction = new AudioRecorderCreateAction
                            {
                            }
                        },
                        timeOutInMS: 5000);

            if (CitrixChannel.IsAckOk(answer.Ack))
            {
                Log.Info($"Successfully created remote audio recorder: objectId={answer.ObjectId};", tag: LogTag.SipManager);
                return new RemoteAudioRecorder()
                {
                    ObjectId = answer.ObjectId,
                };
            }
            else
            {
                Log.Error($"Failed to create remote audio recorder: statusCode={answer.Ack.StatusCode}; errorCode={answer.Ack.ErrorCode}; statusMessage=\"{answer.Ack.StatusMessage}\";", tag: LogTag.SipManager);
                return null;
            }
        }

        /// <summary>
        /// Video is not available over this channel. A warning is logged and null is returned for
        /// every device id.
        /// </summary>
        public ISipVideoPreview CreateVideoPreview(int deviceId)
        {
            Log.Warn("Remote video currently not supported. This method should not be called.", tag: LogTag.SipManager);
            return null;
        }
        #endregion
    }
}
