using System.Security.Cryptography.X509Certificates;
using Velrovo.UniConnect.Crown;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.Channels;
using Velrovo.UniConnect.Crown.Requests;
using Backend.Tests.Connectors;
using Xunit;

namespace Backend.Tests.Crown;

/// <summary>
/// Makes a server certificate at run time and lets this user trust the authority that signed it;
/// removed again at the end.
/// </summary>
public sealed class CrownTrust : IDisposable
{
    private readonly X509Certificate2 authority;
    public X509Certificate2 Certificate { get; }

    public CrownTrust()
    {
        Certificate = CrownServer.CrownServer.CreateCertificate(out authority);
        RootStore.Trust(authority);
    }

    public void Dispose() => RootStore.Trust(authority, false);
}

[CollectionDefinition("Crown")]
public class CrownCollection : ICollectionFixture<CrownTrust> { }

public class TestManager : ApiManager
{
    public readonly List<CoreState> States = new();
    public override void ConfigurationChanged(string apiConfiguration) { }
    protected override void ApiStateChanged(CoreState newState) { lock (States) States.Add(newState); }
    protected override void SpamFrequencyWarning(MonitorEventType eventType, int eventsLastMinute, int eventsLastSecond, ChannelSnapshot snapshot) { }
}

/// <summary>A stand-in server on 127.0.0.1 and an ApiCore pointed at it.</summary>
public sealed class CrownSession : IDisposable
{
    public CrownServer.CrownServer Server { get; }
    public TestManager Manager { get; } = new();
    public ApiCore Core { get; }

    public CrownSession(CrownTrust trust)
    {
        Server = new CrownServer.CrownServer(0, Path.Combine(AppContext.BaseDirectory, "crown-data.xml"), trust.Certificate);
        Core = ApiCore.CreateNew(Manager, "127.0.0.1:" + Server.Port);
    }

    /// <summary>
    /// Starts SignUp or Login and waits until the core has also handled the last request's result
    /// (the callback runs before the core's RequestFinished).
    /// </summary>
    public RequestResult Await(Action<RequestFinishedCallback> start)
    {
        var done = new TaskCompletionSource<RequestResult>();
        ApiRequest last = null;
        RequestFinishedEventHandler handler = (sender, e) => { if (e.Request == Volatile.Read(ref last)) done.TrySetResult(e.Result); };
        Core.RequestFinished += handler;
        start((request, result) => Volatile.Write(ref last, request));
        Assert.True(done.Task.Wait(20000), "request did not finish");
        Core.RequestFinished -= handler;
        return done.Task.Result;
    }

    public RequestResult SignUp(string user, string password) => Await(cb => Core.SignUp(user, password, "desk-7", "Linux", cb));

    public RequestResult Login() => Await(Core.Login);

    public CrownSession LoggedIn(string user = "anna", string password = "anna-secret")
    {
        Assert.True(SignUp(user, password).Success);
        Assert.True(Login().Success);
        return this;
    }

    public RequestResult<T> Send<T>(ApiRequest<T> request) where T : ApiObject => Core.CommandChannel.EnqueueAndWait(request);

    public CommandResult Command(ApiRequest<CommandResult> request)
    {
        var result = Send(request);
        Assert.True(result.Success, result.Exception?.Message);
        return result.Response;
    }

    public T List<T>(ApiParam param) where T : ApiObject
    {
        var result = Core.ImmediateChannel.EnqueueAndWait(new ObjectListRequest().AddParam(param));
        Assert.True(result.Success, result.Exception?.Message);
        return result.Response.Objects.OfType<T>().Single();
    }

    /// <summary>
    /// The server goes first, so a running long poll ends with an error (and its retry delay)
    /// before the core is destroyed.
    /// </summary>
    public void Dispose()
    {
        Server.Dispose();
        Thread.Sleep(300);
        Core.Destroy();
    }
}
