using System.Xml;
using Velrovo.UniConnect.Crown.Channels;

namespace Velrovo.UniConnect.Crown;

public delegate void ApiErrorEventHandler(object sender, ApiErrorEventArgs e);
public delegate void ApiMonitorEventHandler(object sender, ApiMonitorEventArgs e);
public delegate void ChannelStateChangedEventHandler(object sender, ChannelStateChangedEventArgs e);

/// <summary>
/// Core states: NotLoggedIn before authentication, OK when working, FailedTemp and FailedPerm for
/// temporary and permanent failure.
/// </summary>
public enum CoreState
{
    NotLoggedIn,
    OK,
    FailedTemp,
    FailedPerm,
    FactoryDefaults
}

public enum MonitorEventType
{
    RequestFrequency,
    Errors
}

public enum MonitorLevel
{
    Information,
    Warning,
    Critical,
    None
}

public enum ParsingMode
{
    Xml,
    Json
}

/// <summary>
/// Chosen by callers of Pause and Stop: either let requests in flight complete, or abort them at
/// once.
/// </summary>
public enum StateChangeStrategy
{
    WaitForCurrentRequestsToFinish,
    AbortAllRunningRequestsImmediately
}

/// <summary>
/// Main class, which initializes the library.
/// </summary>
public interface IApiCore : IDisposable
{
    #region Events
    /// <summary>
    /// Raised on error
    /// </summary>
    event ApiErrorEventHandler ApiError;

    /// <summary>
    /// Raised when Core changes state
    /// </summary>
    event ChannelStateChangedEventHandler ChannelStateChanged;
    /// <summary>
    /// Raised when a request result is returned to the application.
    /// </summary>
    event RequestFinishedEventHandler RequestFinished;

    /// <summary>
    /// Raised when state of the connection is changed
    /// </summary>
    event EventHandler StateChanged;
    #endregion

    #region Properties
    /// <summary>
    /// Set through ChangeParsingMode; it decides whether responses are read as XML or JSON.
    /// </summary>
    ParsingMode ParsingMode { get; }

    /// <summary>
    /// Returns true if the authentication channel is running and is in running state. 
    /// Useful for checking if it is currently authenticated with the server.
    /// </summary>
    bool ChannelsCanStart { get; }

    ///<summary>
    ///Immediate channel used to send requests at the time they are added to the queue. Does not wait for existing requests to finish.
    /// This channel is always open and shows a warning on the debug channel if it is handled differently in some cases.
    ///</summary>
    ISynchronousChannel ImmediateChannel { get; }

    /// <summary>
    /// Command channel used to send requests after all other requests have finished.
    /// </summary>
    ISynchronousChannel CommandChannel { get; }

    /// <summary>
    /// Long polling channel to send a long polling request to the server
    /// </summary>
    ILongPollingChannel LongPollingChannel { get; }

    /// <summary>
    /// Current state of the Core
    /// </summary>
    CoreState State { get; }

    /// <summary>
    /// Props to extend objects
    /// </summary>
    TypeExtender TypeExtender { get; }

    /// <summary>
    /// Base url of Business Services API
    /// </summary>
    public string ApiBaseUrl { get; }

    /// <summary>
    /// Name of user used to log in
    /// </summary>
    public string LoginName { get; }

    /// <summary>
    /// Named by type only; its role is not defined in this interface.
    /// </summary>
    ApiManager Manager { get; }

    /// <summary>
    /// Token of the current authenticated session or empty if not authenticated yet.
    /// </summary>
    string AuthToken { get; }

    /// <summary>
    /// Target of monitor events, reported by MonitorEventType and MonitorLevel.
    /// </summary>
    ApiMonitor Monitor { get; }
    #endregion

    /// <summary>
    /// Declared apart from Dispose and the Methods region; the interface gives no rule on how the
    /// two relate.
    /// </summary>
    void Destroy();

    #region Methods
    /// <summary>
    /// Checks if all channels are in a specific state.
    /// </summary>
    bool AreAllChannelsInState(ChannelState state);

    /// <summary>
    /// Change the parsing mode used to query the BS API
    /// </summary>
    void ChangeParsingMode(ParsingMode newParsingMode);


    /// <summary>
    /// Authenticates this API session against the server. DO NOT call this method in the channel's RequestFinished method or in the RequestFinished event.
    /// It will result in an immediate deadlock!
    /// </summary>
    void Login(RequestFinishedCallback finishedCallback);

    /// <summary>
    /// Pauses the all channels
    /// </summary>
    void PauseAllChannels(StateChangeStrategy strategy);

    /// <summary>
    /// Sign up for an API key and secret
    /// This needs to be done one time by the user by calling this method with the supplied username and password.
    /// </summary>
    void SignUp(string username, string password, string hotdeskingid, string platform, RequestFinishedCallback finishedCallback, string principalName = "");

    /// <summary>
    /// Starts all either immediate or laongPolling channels
    /// </summary>
    void StartAllChannels();

    /// <summary>
    /// Stops the channel from processing requests in queue and clears the queue.
    /// </summary>
    void StopAllChannels(StateChangeStrategy strategy);

    /// <summary>
    /// Waits for all channels to reach the specified state.
    /// </summary>
    void WaitForChannelState(ChannelState state);
    #endregion
}
