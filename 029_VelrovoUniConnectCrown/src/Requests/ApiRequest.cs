using System;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Channels;

namespace Velrovo.UniConnect.Crown.Requests {
  
  /// <summary>
  /// Base class for all requests.
  /// </summary>
  public abstract class ApiRequest : ApiDisposable {
    /// <summary>
    /// Enables typeExtension for requests.
    /// </summary>
    public TypeExtender TypeExtender { get; } = new TypeExtender();
    
    /// <summary>
    /// The timeout for this request in milliseconds.
    /// </summary>
    public int TimeoutMillis { get; protected set; } = 30000;

    /// <summary>
    /// A non-unique, human readable string degribing the request. (easier to find in debug outputs.
    /// </summary>
    public string Name { get; protected set; } = "";

    /// <summary>
    /// Assigned only through Channel, which also links this request's TypeExtender to the
    /// channel's.
    /// </summary>
    private IApiChannel channel;

    /// <summary>
    /// The state the request is currently in.
    /// </summary>
    public abstract RequestState State { get; }

    /// <summary>
    /// If set to true the request will log all tcp/http communication to
    /// the connected crown server  HAST TO BE SET HERE, channel look-up is 
    /// only executed when this request is added using session extensions.
    /// </summary>
    internal bool DebugMode { get; set; }

    /// <summary>
    /// If set to true, channel derrived classes should execute this 
    /// request in their primary thread.
    /// </summary>
    internal bool RunningInSynchronousMode { get; set; }

    /// <summary>
    /// Static and shared by all requests, so only one re-authentication can run at a time in the
    /// process.
    /// </summary>
    private static bool reAuthRunning = false;
    private static readonly object reAuthLock = new object();

    protected ApiRequest() { }

    /// <summary>
    /// Event send on async requests after finish.
    /// </summary>
    public event RequestFinishedEventHandler Finished;

    protected virtual void OnFinished(RequestFinishedEventArgs e) {
      Finished?.Invoke(this, e);
    }

    /// <summary>
    /// Query wheter the request is being executed right now.
    /// </summary>
    public bool Executing {
      get; 
      protected set;
    }

    public abstract string BuildXml();
    public virtual string BuildJson() => throw new NotImplementedException("Json formatting not yet implemented.");
    internal abstract void Failed(Exception exception = null);
    internal abstract void ExecuteInternal(string requestData);
    public abstract void Abort(string reason);

    internal static readonly TimeSpan zeroSpan = new TimeSpan(0);

    /// <summary>
    /// Returns false if another request already holds it. Whoever gets true must call
    /// ReleaseReAuthLock, or every later attempt fails.
    /// </summary>
    protected static bool TryEnterReAuthLock() {
      lock (reAuthLock) {
        if (reAuthRunning) { return false; } else { reAuthRunning = true; return true; }
      }
    }

    protected static void ReleaseReAuthLock() {
      lock (reAuthLock) { reAuthRunning = false; }
    }

    protected DateTime startTime = DateTime.MinValue;
    protected DateTime endTime = DateTime.MinValue;

    public TimeSpan RunningTime {
      get {
        // A request that has not started reports zero rather than the time since
        // DateTime.MinValue.
        if (startTime != DateTime.MinValue) {
          return MinAwareTimeSpan;
        } else {
          return zeroSpan;
        }
      }
    }

    private TimeSpan MinAwareTimeSpan {
      get {
        if (endTime != DateTime.MinValue) {
          return (endTime - startTime);
        } else {
          // While still running, it measures against the current local time. For example, a start
          // at 10:00:00 gives 5 seconds at 10:00:05.
          return (DateTime.Now - startTime);
        }
      }
    }

    /// <summary>
    /// The api channel this request is sent on.
    /// </summary>
    public IApiChannel Channel { 
      get { return channel; }
      internal set { 
        channel = value; 
        // Assigning null clears the channel but keeps the previous parent extender.
        if (channel != null) {
          this.TypeExtender.ParentExtender = channel.TypeExtender;
        }
      }
    }
  }
}
