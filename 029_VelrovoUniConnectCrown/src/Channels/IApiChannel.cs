/*
 * Declares the contract for a request channel. Requests are queued with Enqueue and processed
 * while the channel's State is Running, and Start, Pause and Stop move it between states.
 * Completions and state changes are reported through events.
 */
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.Channels;

public delegate void RequestFinishedEventHandler(object sender, RequestFinishedEventArgs e);

/// <summary>
/// Completion callback that receives the finished request and its result directly, instead of
/// through event arguments.
/// </summary>
public delegate void RequestFinishedCallback(ApiRequest request, RequestResult result);

public enum ChannelState
{
    /// <summary>Channel processes no requests</summary>
    Stopped,
    /// <summary>Channel waits before starting to process a new request</summary>
    Paused,
    /// <summary>Channel is processing requests</summary>
    Running
}


public interface IApiChannel
{
    IApiCore ApiCore { get; }

    bool DebugMode { get; set; }
    string Name { get; }

    bool logTraffic { get; set; }

    ChannelState State { get; }
    TypeExtender TypeExtender { get; }
    event RequestFinishedEventHandler RequestFinished;
    event EventHandler StateChanged;
    void AddTrafficLogEntry(string log);
    void DumpTrafficLog();
    void Enqueue(ApiRequest request);
    /// <summary>
    /// The strategy chooses whether running requests may finish or are aborted before the state
    /// changes.
    /// </summary>
    void Pause(StateChangeStrategy strategy);
    void Start();
    void Stop(StateChangeStrategy strategy);
}
