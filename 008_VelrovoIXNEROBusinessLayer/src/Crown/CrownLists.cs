using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.Channels;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer.Crown;

/// <summary>
/// The phone-system server's lists as the logged-in person sees them: read once through the
/// immediate channel, then followed through long polling. The latest state of each list is kept
/// and every change is announced through ListChanged; the identity's services read from here and
/// send their commands through Send.
/// </summary>
public sealed class CrownLists : IDisposable
{
    private const string ANSWERING_MACHINE_DEVICE_TYPE = "AnsweringMachine";

    private readonly IApiCore core;
    private readonly string sipUsername;
    private readonly object locker = new();
    private readonly Dictionary<Type, TimecodedList> lists = new();

    /// <summary>
    /// A list arrived that differs from the one kept before (the item is the new list).
    /// </summary>
    public event ItemEventHandler<TimecodedList> ListChanged;

    /// <summary>
    /// The logged-in person's id on the phone-system server.
    /// </summary>
    public long PersonId { get; }

    public CrownLists(IApiCore core, long personId, string sipUsername)
    {
        this.core = core;
        PersonId = personId;
        this.sipUsername = sipUsername ?? "";
    }

    public PersonList Persons => Get<PersonList>();
    public DeviceList Devices => Get<DeviceList>();
    public RouteList Routes => Get<RouteList>();
    public ProfileList Profiles => Get<ProfileList>();
    public TeamList Teams => Get<TeamList>();
    public ActiveCallsList ActiveCalls => Get<ActiveCallsList>();
    public PersonPresence PersonPresences => Get<PersonPresence>();
    public RoutePresence RoutePresences => Get<RoutePresence>();

    /// <summary>
    /// The own person's routes (group routes are not the person's own).
    /// </summary>
    public List<PersonRoute> OwnRoutes => Routes?.PersonRoutes.Where(r => r.PersonId == PersonId).ToList() ?? [];

    /// <summary>
    /// The own phone device that team bookings and pick-ups use: the CTI device the settings name,
    /// else the device of the SIP account, else the first own device that is no answering machine.
    /// </summary>
    public long? OwnDeviceId
    {
        get
        {
            var own = OwnDevices;
            long ctiDevice = Settings.Instance.GetLong(SettingNames.Cti.CTI_DEVICEID, 0);
            var device = own.FirstOrDefault(d => d.Id == ctiDevice)
                ?? own.FirstOrDefault(d => d.SipAccount == sipUsername)
                ?? own.FirstOrDefault();
            return device?.Id;
        }
    }

    /// <summary>
    /// The person's own phone devices, answering machines aside.
    /// </summary>
    public List<Device> OwnDevices => Devices?.Devices.Where(d => d.PersonId == PersonId && d.Type != ANSWERING_MACHINE_DEVICE_TYPE).ToList() ?? [];

    public bool IsAnsweringMachine(long deviceId) => Devices?.Devices.Any(d => d.Id == deviceId && d.Type == ANSWERING_MACHINE_DEVICE_TYPE) ?? false;

    public PersonPresence OwnPresence => PersonPresences?.Presences.FirstOrDefault(p => p.PersonId == PersonId);

    public Person FindPerson(long personId) => Persons?.Persons.FirstOrDefault(p => p.Id == personId);

    public Route FindRoute(long routeId) => (Route)Routes?.PersonRoutes.FirstOrDefault(r => r.Id == routeId) ?? Routes?.GroupRoutes.FirstOrDefault(r => r.Id == routeId);

    private T Get<T>() where T : TimecodedList => (T)Get(typeof(T));

    private TimecodedList Get(Type type)
    {
        lock (locker)
        {
            return lists.TryGetValue(type, out var list) ? list : null;
        }
    }

    /// <summary>
    /// The parameters of everything the services follow, each from the given timecode (null: the
    /// whole list). Each read gets new ones, since a request keeps state in its parameters.
    /// </summary>
    private static List<ApiParam> NewParams(Func<Type, string> timecodeOf) =>
    [
        From(new PersonParam(), timecodeOf),
        From(new DeviceParam(), timecodeOf),
        From(new RouteParam(), timecodeOf),
        From(new ProfileParam { Mine = true }, timecodeOf),
        From(new TeamParam { Mine = true }, timecodeOf),
        From(new ActiveCallsParam { Mine = true }, timecodeOf),
        From(new CallHistoryParam { PersonalDirection = PersonalCallRelationType.MINE }, timecodeOf),
        From(new PersonPresenceParam { PickupInfo = true }, timecodeOf),
        From(new RoutePresenceParam(), timecodeOf),
    ];

    private static ApiParam From<T>(TimecodedParam<T> param, Func<Type, string> timecodeOf) where T : TimecodedList
    {
        param.Timecode = timecodeOf(typeof(T));
        return param;
    }

    /// <summary>
    /// Reads every list once (announcing each through ListChanged) and starts following their
    /// changes.
    /// </summary>
    public void Start()
    {
        var request = new ObjectListRequest();
        NewParams(_ => null).ForEach(p => request.AddParam(p));
        var result = core.ImmediateChannel.EnqueueAndWait(request);
        if (result.Success)
        {
            Take(result.Response);
        }
        else
        {
            Log.Warn($"Reading the phone-system lists failed: state={result.State};", tag: Tag.Crown, exception: result.Exception);
        }

        core.LongPollingChannel.LongPollingReturned += LongPollingReturned;
        // The lists are followed from the timecodes just read. The channel starts its first poll
        // with the first parameter added alone; that one goes without a timecode, so the server
        // answers it at once and the next poll carries all of them.
        foreach (var param in NewParams(type => type == typeof(PersonList) ? null : Get(type)?.Timecode))
        {
            core.LongPollingChannel.AddParam(param, false);
        }
    }

    /// <summary>
    /// Reads the call history anew at once (announced through ListChanged when it changed).
    /// </summary>
    public void RefreshCallHistory()
    {
        var result = core.ImmediateChannel.EnqueueAndWait(new ObjectListRequest().AddParam(From(new CallHistoryParam { PersonalDirection = PersonalCallRelationType.MINE }, _ => null)));
        if (result.Success)
        {
            Take(result.Response);
        }
    }

    private void LongPollingReturned(object sender, LongPollingReturnedEventArgs e)
    {
        if (e.Result.Success && e.Result.Response != null)
        {
            Take(e.Result.Response);
        }
    }

    /// <summary>
    /// Keeps the lists of a reply and announces those that changed.
    /// </summary>
    private void Take(ObjectList reply)
    {
        var changed = new List<TimecodedList>();
        lock (locker)
        {
            foreach (var list in reply.Objects.OfType<TimecodedList>())
            {
                if (!lists.TryGetValue(list.GetType(), out var old) || old.Timecode != list.Timecode || list.Timecode == "")
                {
                    lists[list.GetType()] = list;
                    changed.Add(list);
                }
            }
        }
        foreach (var list in changed)
        {
            try
            {
                ListChanged?.Invoke(this, new ItemEventArgs<TimecodedList>(list));
            }
            catch (Exception ex)
            {
                Log.Error($"Error handling a changed phone-system list: list={list.GetType().Name};", tag: Tag.Crown, exception: ex);
            }
        }
    }

    /// <summary>
    /// Sends a command and waits for its result; a failure is logged and returned.
    /// </summary>
    public RequestResult<T> Send<T>(ApiRequest<T> request) where T : CommandResult
    {
        try
        {
            var result = core.CommandChannel.EnqueueAndWait(request);
            if (!result.Success)
            {
                Log.Warn($"Phone-system command failed: request={request.Name}; state={result.State};", tag: Tag.Crown, exception: result.Exception);
            }
            return result;
        }
        catch (Exception ex)
        {
            Log.Error($"Phone-system command could not be sent: request={request.Name};", tag: Tag.Crown, exception: ex);
            return null;
        }
    }

    /// <summary>
    /// Sends a command; true when it went through and the server did not refuse it.
    /// </summary>
    public bool SendOk(ApiRequest<CommandResult> request) => Send(request) is { Success: true } result && result.Response?.Success != false;

    /// <summary>
    /// Stops announcing changes; the long polling itself ends with the connection.
    /// </summary>
    public void Dispose()
    {
        core.LongPollingChannel.LongPollingReturned -= LongPollingReturned;
    }
}
