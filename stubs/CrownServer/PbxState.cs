// Stand-in for the phone system's data and call handling behind its server API: persons,
// devices, routes, profiles, teams, presences, forwards, active calls and call history, loaded
// from a data file. Commands change this state; every change moves the changed lists' timecodes
// on and wakes waiting long polls.
using System.Xml.Linq;

namespace CrownServer;

public sealed partial class PbxState : IDisposable
{
    public class UserInfo { public string LoginName; public string Password; public long PersonId; }
    private class Presence { public bool Online, Dnd, BusyWhileTalking; public string Message = ""; public DateTime ReworkingUntil; public HashSet<long> DndRoutes = new(); }

    private static readonly string[] StoredLists = { "personList", "deviceList", "routeList", "profileList", "teamList", "groupList", "companyList", "dialplanList", "faxOutgoingMessageList", "activeCalls", "callHistory" };
    private static readonly string[] PresenceLists = { "personPresence", "routePresence", "devicePresence" };

    private readonly object locker = new();
    private readonly Dictionary<string, List<XElement>> lists = new();
    private readonly Dictionary<string, long> versions = new();
    private readonly List<UserInfo> users = new();
    private readonly Dictionary<long, Presence> presences = new();
    private readonly Dictionary<string, Dictionary<string, XElement>> forwards = new();
    private readonly Dictionary<long, byte[]> voiceBoxContents = new();
    private TaskCompletionSource changed = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private long clock = 1, nextId = 1000;

    public TimeSpan TokenLifetime { get; }
    public List<(string CallId, string Comment)> ProblemReports { get; } = new();

    public PbxState(XElement data)
    {
        TokenLifetime = TimeSpan.FromSeconds((double?)data.Attribute("tokenLifetimeSeconds") ?? 3600);
        foreach (var name in StoredLists.Concat(PresenceLists).Append("forwardList"))
        {
            lists[name] = data.Element(name)?.Elements().ToList() ?? new List<XElement>();
            versions[name] = clock;
        }
        foreach (var u in data.Elements("user"))
            users.Add(new UserInfo { LoginName = (string)u.Attribute("loginName"), Password = (string)u.Attribute("password"), PersonId = (long)u.Attribute("personId") });
        foreach (var v in data.Elements("voiceBoxMessageContent"))
            voiceBoxContents[(long)v.Attribute("voiceBoxMessageId")] = Convert.FromBase64String(v.Value.Trim());
    }

    #region helpers

    public static long? L(XElement e, string name) => long.TryParse(e?.Element(name)?.Value, out var v) ? v : null;
    private static bool? B(XElement e, string name) => bool.TryParse(e?.Element(name)?.Value, out var v) ? v : null;
    private static string S(XElement e, string name) => e?.Element(name)?.Value;
    private static List<string> Ids(XElement e, string name) => (e?.Element(name)?.Value ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
    private static List<long> LongIds(XElement e, string name) => Ids(e, name).Select(long.Parse).ToList();
    private static string Text(object v) => v is bool b ? (b ? "true" : "false") : v?.ToString() ?? "";
    private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    private IEnumerable<XElement> Persons => lists["personList"];
    private IEnumerable<XElement> Routes => lists["routeList"];
    private IEnumerable<XElement> PersonRoutes(long personId) => Routes.Where(r => r.Name == "personRoute" && L(r, "personId") == personId);
    private Presence PresenceOf(long personId) => presences.TryGetValue(personId, out var p) ? p : presences[personId] = new Presence();

    private XElement Find(string list, string idTag, string id, string what) =>
        lists[list].FirstOrDefault(e => S(e, idTag) == id) ?? throw new PbxException($"Unknown {what} \"{id}\".");

    private XElement FindCall(string callId) =>
        lists["activeCalls"].Concat(lists["callHistory"]).FirstOrDefault(c => S(c, "callId") == callId) ?? throw new PbxException($"Unknown call \"{callId}\".");

    private XElement ActiveCall(string callId) =>
        lists["activeCalls"].FirstOrDefault(c => S(c, "callId") == callId) ?? throw new PbxException($"Call \"{callId}\" is not active.");

    private void Bump(params string[] names)
    {
        TaskCompletionSource wake;
        lock (locker)
        {
            clock++;
            foreach (var n in names) versions[n] = clock;
            wake = changed;
            changed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        }
        wake.TrySetResult();
    }

    private void BumpCalls() => Bump("activeCalls", "callHistory", "personPresence", "routePresence", "devicePresence");

    public UserInfo FindUser(string loginName)
    {
        lock (locker) return users.FirstOrDefault(u => u.LoginName == loginName);
    }

    public byte[] VoiceBoxMessageContent(long id)
    {
        lock (locker) return voiceBoxContents.TryGetValue(id, out var c) ? c : null;
    }

    public void SetOnline(long personId)
    {
        lock (locker)
        {
            if (PresenceOf(personId).Online) return;
            PresenceOf(personId).Online = true;
        }
        Bump("personPresence");
    }

    #endregion

    #region object lists

    public async Task<XElement> ObjectList(XElement p, UserInfo me, TimeSpan hold, CancellationToken cancel)
    {
        var requests = p.Elements().ToList();
        if (requests.Count == 0) throw new PbxException("No list requested.");
        foreach (var r in requests)
            if (!lists.ContainsKey(r.Name.LocalName)) throw new PbxException($"Unknown list \"{r.Name.LocalName}\".");
        var deadline = DateTime.UtcNow + hold;
        while (true)
        {
            Task wait;
            lock (locker)
            {
                // A request without timecodes is answered at once; one with timecodes only names
                // the lists that changed since, and is held until one does.
                var polling = requests.All(r => r.Element("timecode") != null);
                var due = polling ? requests.Where(r => versions[r.Name.LocalName] > (L(r, "timecode") ?? 0)).ToList() : requests;
                if (due.Count > 0 || DateTime.UtcNow >= deadline)
                    return new XElement("requestObjectListResponse", due.Select(r => RenderList(r, me)));
                wait = changed.Task;
            }
            var left = deadline - DateTime.UtcNow;
            await Task.WhenAny(wait, Task.Delay(left > TimeSpan.Zero ? left : TimeSpan.Zero, cancel));
            cancel.ThrowIfCancellationRequested();
        }
    }

    private XElement RenderList(XElement r, UserInfo me)
    {
        var name = r.Name.LocalName;
        var items = Select(name, r, me).ToList();
        var page = (int)(L(r, "page") ?? 1);
        var size = (int)(L(r, "pageSize") ?? int.MaxValue);
        var shown = items.Skip((int)Math.Min((long)(page - 1) * size, int.MaxValue)).Take(size).Select(e => new XElement(e));
        if (name == "forwardList") return new XElement(name, shown);
        return new XElement(name, new XElement("timecode", versions[name]), new XElement("partialList", "false"), shown);
    }

    private IEnumerable<XElement> Select(string name, XElement r, UserInfo me)
    {
        var mine = (B(r, "mine") ?? false) ? me.PersonId : (long?)null;
        switch (name)
        {
            case "personList":
                return Persons.Where(e => Filter(e, "ID", r, "personIds")
                    && (mine == null || L(e, "ID") == mine)
                    && (Ids(r, "loginname").Count == 0 || Ids(r, "loginname").Contains(S(e.Element("user"), "loginName")))
                    && (!(B(r, "users") ?? false) || e.Element("user") != null));
            case "deviceList":
                return lists[name].Where(e => Filter(e, "ID", r, "deviceIds")
                    && (mine == null || L(e, "personId") == mine)
                    && (Ids(r, "deviceTypes").Count == 0 || Ids(r, "deviceTypes").Contains(S(e, "type"))));
            case "routeList":
                var myDevices = lists["deviceList"].Where(d => L(d, "personId") == me.PersonId).Select(d => S(d, "ID")).ToHashSet();
                var onlyMine = mine != null || (B(r, "myRoutes") ?? false);
                return Routes.Where(e => Filter(e, "ID", r, "routeIds")
                    && (e.Name != "groupRoute" || (B(r, "groupRoutes") ?? true))
                    && (e.Name != "personRoute" || (B(r, "personRoutes") ?? true))
                    && (B(r, "callRecordingAutostart") == null || (B(e, "callRecordingAutoStart") ?? false) == B(r, "callRecordingAutostart"))
                    && (!onlyMine || L(e, "personId") == me.PersonId || Ids(e, "deviceIds").Any(myDevices.Contains)));
            case "profileList":
                return lists[name].Where(e => mine == null || (long?)e.Attribute("personId") == mine);
            case "teamList":
                return lists[name].Where(e => Filter(e, "ID", r, "teamIds")
                    && (!(B(r, "onlyVoipTeams") ?? false) || (B(e, "voipTeam") ?? false))
                    && (mine == null || LongIds(e, "personIds").Contains(me.PersonId)));
            case "groupList": return lists[name].Where(e => Filter(e, "ID", r, "groupIds"));
            case "companyList": return lists[name].Where(e => Filter(e, "ID", r, "companyIds"));
            case "dialplanList": return lists[name].Where(e => Filter(e, "dialplanId", r, "dialplanIds"));
            case "faxOutgoingMessageList": return lists[name].Where(e => Filter(e, "id", r, "faxOutgoingMessageIds"));
            case "activeCalls":
                return lists[name].Where(e => Filter(e, "callId", r, "callIds")
                    && (mine == null && !(B(r, "onlyActivePersons") ?? false) || Involves(e, me.PersonId))
                    && (B(r, "voiceBoxMessage") != true || e.Element("voiceBoxMessage") != null)
                    && (B(r, "recordedCall") != true || e.Element("recordedCalls") != null));
            case "callHistory":
                var direction = S(r, "personalDirection") ?? (mine != null ? "Mine" : "All");
                return lists[name].Where(e => Filter(e, "callId", r, "callIds")
                    && InRange(L(e, "startTime"), S(r, "from"), S(r, "to"))
                    && InRange(L(e, "endTime"), S(r, "endFrom"), S(r, "endTo"))
                    && direction switch
                    {
                        "ToMe" or "ToMeActive" => LongIds(e, "calleePersons").Contains(me.PersonId),
                        "FromMe" => LongIds(e, "callerPersons").Contains(me.PersonId),
                        "Mine" or "MineActive" => Involves(e, me.PersonId),
                        _ => true
                    });
            case "personPresence":
                return Persons.Where(e => Filter(e, "ID", r, "personIds")).Select(e => PersonPresence(L(e, "ID") ?? 0, B(r, "pickupInfo") ?? false));
            case "routePresence":
                return Routes.Where(e => Filter(e, "ID", r, "routeIds")).Select(RoutePresence);
            case "devicePresence":
                return lists["deviceList"].Where(e => Filter(e, "ID", r, "deviceIds")).Select(DevicePresence);
            case "forwardList":
                return forwards.Where(f => f.Value.Count > 0
                        && (!f.Key.StartsWith("route:") || Filter(Routes.FirstOrDefault(x => "route:" + S(x, "ID") == f.Key), "ID", r, "routeIds"))
                        && (!f.Key.StartsWith("device:") || Filter(lists["deviceList"].FirstOrDefault(x => "device:" + S(x, "ID") == f.Key), "ID", r, "deviceIds")))
                    .Select(f => new XElement("forwardList", new XElement(f.Key.StartsWith("route:") ? "routeId" : "deviceId", f.Key.Split(':')[1]), f.Value.Values.Select(v => new XElement(v))));
        }
        return Enumerable.Empty<XElement>();
    }

    private static bool Filter(XElement e, string idTag, XElement r, string idsTag) =>
        r.Element(idsTag) == null || (e != null && Ids(r, idsTag).Contains(S(e, idTag)));

    private static bool InRange(long? time, string from, string to) =>
        (from == null || (time ?? 0) >= DateTimeOffset.Parse(from).ToUnixTimeMilliseconds())
        && (to == null || (time ?? 0) <= DateTimeOffset.Parse(to).ToUnixTimeMilliseconds());

    private static bool Involves(XElement call, long personId) =>
        LongIds(call, "callerPersons").Contains(personId) || LongIds(call, "calleePersons").Contains(personId);

    private (bool Talking, bool Ringing, List<XElement> Calls) CallsOf(Func<XElement, string, bool> side)
    {
        var calls = lists["activeCalls"].Where(c => side(c, "caller") || side(c, "callee")).ToList();
        return (calls.Any(c => S(c, "status") == "Connected"),
                calls.Any(c => S(c, "status") == "Ringing" && side(c, "callee")), calls);
    }

    private XElement ForwardOf(string key) =>
        forwards.TryGetValue(key, out var f) && f.TryGetValue("Immediate", out var immediate) ? immediate : null;

    private XElement PersonPresence(long personId, bool pickupInfo)
    {
        var p = PresenceOf(personId);
        var (talking, ringing, calls) = CallsOf((c, side) => LongIds(c, side + "Persons").Contains(personId));
        var forward = PersonRoutes(personId).Select(r => ForwardOf("route:" + S(r, "ID"))).FirstOrDefault(f => f != null);
        var ringingCall = calls.FirstOrDefault(c => S(c, "status") == "Ringing" && LongIds(c, "calleePersons").Contains(personId));
        var remain = (long)(p.ReworkingUntil - DateTime.UtcNow).TotalMilliseconds;
        return new XElement("personPresence",
            new XElement("personId", personId),
            new XElement("online", Text(p.Online)),
            new XElement("dnd", Text(p.Dnd)),
            new XElement("busyWhileTalking", Text(p.BusyWhileTalking)),
            new XElement("dndMessage", p.Message),
            new XElement("redirected", Text(forward != null)),
            new XElement("redirectedToAnsweringMachine", Text(S(forward, "target") == "AnsweringMachine")),
            forward != null && S(forward, "target") == "Number" ? new XElement("redirectedToNumber", S(forward, "targetNumber")) : null,
            new XElement("talking", Text(talking)),
            new XElement("ringing", Text(ringing)),
            new XElement("openCalls", string.Join(" ", calls.Select(c => S(c, "callId")))),
            new XElement("pickupAllowed", Text(ringingCall != null)),
            pickupInfo && ringingCall != null ? new XElement(ringingCall) { Name = "pickupCall" } : null,
            remain > 0 ? new XElement("busyReworkingRemainMsecs", remain) : null);
    }

    private XElement RoutePresence(XElement route)
    {
        var id = L(route, "ID") ?? 0;
        var person = L(route, "personId");
        var p = person == null ? new Presence() : PresenceOf(person.Value);
        var (talking, ringing, _) = CallsOf((c, side) => L(c, side + "Route") == id);
        var forward = ForwardOf("route:" + id);
        return new XElement("routePresence",
            new XElement("routeId", id),
            new XElement("online", Text(p.Online)),
            new XElement("dnd", Text(p.Dnd || p.DndRoutes.Contains(id))),
            new XElement("redirected", Text(forward != null)),
            forward != null && S(forward, "target") == "Number" ? new XElement("redirectedToNumber", S(forward, "targetNumber")) : null,
            new XElement("talking", Text(talking)),
            new XElement("ringing", Text(ringing)),
            new XElement("dndMessage", p.Message));
    }

    private XElement DevicePresence(XElement device)
    {
        var id = L(device, "ID") ?? 0;
        var (talking, ringing, _) = CallsOf((c, side) => LongIds(c, side + "Devices").Contains(id));
        var forward = ForwardOf("device:" + id);
        return new XElement("devicePresence",
            new XElement("deviceId", id),
            new XElement("redirected", Text(forward != null)),
            new XElement("talking", Text(talking)),
            new XElement("ringing", Text(ringing)),
            new XElement("deviceStatus", talking ? "Talking" : ringing ? "Ringing" : "Idle"));
    }

    #endregion

    #region commands

    public XElement Command(string method, XElement p, UserInfo me)
    {
        var reply = new List<object> { new XElement("success", "true") };
        lock (locker)
        {
            switch (method)
            {
                case "initiateCall": reply.AddRange(InitiateCall(p, me)); break;
                case "terminateCall": EndCall(ActiveCall(S(p, "callId")), "Terminated"); BumpCalls(); break;
                case "pickupCall": PickupCall(p, me); break;
                case "forwardCall": ForwardCall(p); break;
                case "connectCalls": ConnectCalls(p); break;
                case "setForward": SetForward(p, me); break;
                case "presenceUpdate": PresenceUpdate(p, me); break;
                case "sendProblemReport": FindCall(S(p, "callId")); ProblemReports.Add((S(p, "callId"), S(p, "comment") ?? "")); break;
                case "teamBooking": TeamBooking(p); break;
                case "handleReworkingTime": Reworking(p, me); break;
                case "answeringMachineAction": AnsweringMachineAction(p); break;
                case "changeCallJournals": ChangeCallJournals(p); break;
                case "changeContacts": ChangeContacts(p); break;
                case "changeRoutes": ChangeRoutes(p); break;
                case "changeTimedDialplans": ChangeTimedDialplans(p); break;
                default: throw new PbxException($"Unknown method \"{method}\".");
            }
        }
        return new XElement(method + "Response", reply);
    }

    /// <summary>The route, person and devices a dialled number reaches, if it is one of ours.</summary>
    private (XElement Route, long? Person, List<long> Devices) Resolve(string number)
    {
        var route = Routes.FirstOrDefault(r => S(r, "internalNumber") == number || Ids(r, "numbers").Contains(number));
        return (route, L(route, "personId"), LongIds(route, "deviceIds"));
    }

    private void SetSide(XElement call, string side, string number, (XElement Route, long? Person, List<long> Devices) to)
    {
        call.SetElementValue(side + "Number", number);
        call.SetElementValue(side + "Route", L(to.Route, "ID") ?? 0);
        call.SetElementValue(side + "Persons", to.Person?.ToString() ?? "");
        call.SetElementValue(side + "Devices", string.Join(" ", to.Devices));
        call.SetElementValue(side + "External", Text(to.Route == null));
    }

    private static void CopySide(XElement from, string fromSide, XElement to, string toSide)
    {
        foreach (var f in new[] { "Number", "Route", "Persons", "Devices", "External" })
            to.SetElementValue(toSide + f, S(from, fromSide + f) ?? "");
    }

    private XElement NewCall(string status)
    {
        var call = new XElement("call", new XElement("callId", "call-" + ++nextId), new XElement("status", status), new XElement("startTime", Now));
        lists["activeCalls"].Add(call);
        return call;
    }

    private void EndCall(XElement call, string endStatus)
    {
        lists["activeCalls"].Remove(call);
        call.SetElementValue("status", "Closed");
        call.SetElementValue("endStatus", endStatus);
        call.SetElementValue("endTime", Now);
        lists["callHistory"].Insert(0, call);
    }

    private IEnumerable<XElement> InitiateCall(XElement p, UserInfo me)
    {
        var target = S(p, "targetNumber") ?? throw new PbxException("targetNumber is missing.");
        var person = L(p, "sourcePerson") ?? me.PersonId;
        var route = L(p, "sourceRoute") is long routeId ? Find("routeList", "ID", routeId.ToString(), "route") : PersonRoutes(person).FirstOrDefault();
        var devices = LongIds(p, "sourceDevices");
        var call = NewCall("Ringing");
        var number = S(p, "sourceNumber") ?? S(route, "internalNumber") ?? "";
        SetSide(call, "caller", number, (route, person, devices.Count > 0 ? devices : LongIds(route, "deviceIds")));
        call.SetElementValue("callerOutgoing", "true");
        SetSide(call, "callee", target, Resolve(target));
        call.SetElementValue("dialedNumber", target);
        BumpCalls();
        return new[] { new XElement("callId", S(call, "callId")), new XElement("callerRoute", S(call, "callerRoute")), new XElement("callerNumber", number), new XElement("calleeNumber", target) };
    }

    private void PickupCall(XElement p, UserInfo me)
    {
        var call = ActiveCall(S(p, "callId"));
        if (S(call, "status") != "Ringing") throw new PbxException("Call is not ringing.");
        var person = L(p, "personId") ?? me.PersonId;
        var route = L(p, "routeId") is long r ? Find("routeList", "ID", r.ToString(), "route") : PersonRoutes(person).FirstOrDefault();
        var devices = LongIds(p, "deviceIds");
        SetSide(call, "callee", S(call, "calleeNumber"), (route, person, devices.Count > 0 ? devices : LongIds(route, "deviceIds")));
        call.SetElementValue("talkingTargetDeviceId", devices.FirstOrDefault());
        call.SetElementValue("status", "Connected");
        call.SetElementValue("openTime", Now);
        BumpCalls();
    }

    private void ForwardCall(XElement p)
    {
        var call = ActiveCall(S(p, "callId"));
        var target = S(p, "targetNumber") ?? throw new PbxException("targetNumber is missing.");
        if ((B(p, "onlyForwardRingingCall") ?? false) && S(call, "status") != "Ringing") throw new PbxException("Call is not ringing.");
        // forwardCallee: the callee is handed on to the target, so the target replaces the caller.
        var replaced = (B(p, "forwardCallee") ?? false) ? "caller" : "callee";
        call.SetElementValue("referringNumber", S(call, replaced + "Number"));
        SetSide(call, replaced, target, Resolve(target));
        call.SetElementValue("status", "Ringing");
        BumpCalls();
    }

    private void ConnectCalls(XElement p)
    {
        var a = ActiveCall(S(p, "aCallId"));
        var b = ActiveCall(S(p, "bCallId"));
        if (a == b) throw new PbxException("A call can not be connected with itself.");
        var call = NewCall("Connected");
        CopySide(a, (B(p, "aForwardCallee") ?? false) ? "callee" : "caller", call, "caller");
        CopySide(b, (B(p, "bForwardCallee") ?? false) ? "callee" : "caller", call, "callee");
        call.SetElementValue("openTime", Now);
        call.SetElementValue("otherCallIds", S(a, "callId") + " " + S(b, "callId"));
        EndCall(a, "Connected");
        EndCall(b, "Connected");
        BumpCalls();
    }

    private void SetForward(XElement p, UserInfo me)
    {
        var keys = LongIds(p, "routeIds").Select(id => "route:" + S(Find("routeList", "ID", id.ToString(), "route"), "ID"))
            .Concat(LongIds(p, "deviceIds").Select(id => "device:" + S(Find("deviceList", "ID", id.ToString(), "device"), "ID"))).ToList();
        if (keys.Count == 0) keys = PersonRoutes(L(p, "personId") ?? me.PersonId).Select(r => "route:" + S(r, "ID")).ToList();
        if (keys.Count == 0) throw new PbxException("No route or device to forward.");
        var type = S(p, "type") ?? throw new PbxException("type is missing.");
        var target = S(p, "target") ?? "Off";
        if (!new[] { "Immediate", "Timed", "Busy", "Dnd", "Unavailable" }.Contains(type)) throw new PbxException($"Unknown forward type \"{type}\".");
        if (target == "Number" && string.IsNullOrEmpty(S(p, "targetNumber"))) throw new PbxException("targetNumber is missing.");
        foreach (var key in keys)
        {
            if (!forwards.TryGetValue(key, out var byType)) forwards[key] = byType = new();
            if (target == "Off") byType.Remove(type);
            else byType[type] = new XElement("forwards", new XElement("type", type), new XElement("target", target),
                new XElement("targetNumber", S(p, "targetNumber") ?? ""), new XElement("timeMsecs", L(p, "timeMsecs") ?? 0));
        }
        Bump("forwardList", "personPresence", "routePresence", "devicePresence");
    }

    private void PresenceUpdate(XElement p, UserInfo me)
    {
        var personId = L(p, "personId") ?? me.PersonId;
        Find("personList", "ID", personId.ToString(), "person");
        var presence = PresenceOf(personId);
        var routes = LongIds(p, "routeIds");
        if (B(p, "dndState") is bool dnd)
        {
            if (routes.Count == 0) presence.Dnd = dnd;
            else foreach (var r in routes) { if (dnd) presence.DndRoutes.Add(r); else presence.DndRoutes.Remove(r); }
        }
        if (B(p, "busyWhileTalking") is bool busy) presence.BusyWhileTalking = busy;
        if (S(p, "comment") is string comment) presence.Message = comment;
        var profile = S(p, "profileId") is string profileId
            ? lists["profileList"].FirstOrDefault(e => S(e, "id") == profileId && (long?)e.Attribute("personId") == personId) ?? throw new PbxException($"Unknown profile \"{profileId}\".")
            : null;
        if (profile != null)
        {
            if (S(p, "profileName") is string name) profile.SetElementValue("name", name);
            profile.SetElementValue("status", null);
            profile.Add(new XElement("status", new XElement("dnd", Text(presence.Dnd)), new XElement("busyWhileTalking", Text(presence.BusyWhileTalking)), new XElement("message", presence.Message)));
        }
        if (L(p, "activeRouteId") is long active)
        {
            if (!PersonRoutes(personId).Any(r => L(r, "ID") == active)) throw new PbxException($"Route {active} is not a route of person {personId}.");
            foreach (var e in lists["profileList"].Where(e => (long?)e.Attribute("personId") == personId && (profile == null || e == profile)))
                e.SetElementValue("activeRouteId", active);
        }
        Bump("personPresence", "routePresence", "profileList");
    }

    private void TeamBooking(XElement p)
    {
        var team = Find("teamList", "ID", S(p, "teamId"), "team");
        var device = L(Find("deviceList", "ID", S(p, "deviceId"), "device"), "ID").Value;
        var devices = LongIds(team, "deviceIds");
        if (B(p, "out") ?? false) devices.Remove(device);
        else if (!devices.Contains(device)) devices.Add(device);
        team.SetElementValue("deviceIds", string.Join(" ", devices));
        Bump("teamList");
    }

    private void Reworking(XElement p, UserInfo me)
    {
        var personId = L(p, "personId") ?? me.PersonId;
        Find("personList", "ID", personId.ToString(), "person");
        PresenceOf(personId).ReworkingUntil = DateTime.UtcNow.AddMilliseconds(L(p, "timeMsecs") ?? 0);
        Bump("personPresence");
    }

    private void AnsweringMachineAction(XElement p)
    {
        var machine = Find("deviceList", "ID", S(p, "answeringMachineId"), "answering machine");
        if (S(machine, "type") != "AnsweringMachine") throw new PbxException($"Device {S(machine, "ID")} is no answering machine.");
        var messageId = S(p, "voiceBoxMessageId");
        var call = lists["callHistory"].FirstOrDefault(c => S(c.Element("voiceBoxMessage"), "voiceBoxMessageId") == messageId && LongIds(c, "calleeDevices").Contains(L(machine, "ID").Value))
            ?? throw new PbxException($"Unknown voice box message \"{messageId}\".");
        switch (S(p, "action"))
        {
            case "Delete":
                call.Element("voiceBoxMessage").Remove();
                voiceBoxContents.Remove(long.Parse(messageId));
                break;
            default:
                throw new PbxException($"Unknown answering machine action \"{S(p, "action")}\".");
        }
        Bump("callHistory");
    }

    private void ChangeCallJournals(XElement p)
    {
        foreach (var change in p.Elements("callJournalChanges"))
        {
            var call = FindCall(S(change, "callId") ?? throw new PbxException("callId is missing."));
            var journal = new XElement("callJournal",
                new XElement("callJournalId", S(change, "callJournalId") ?? S(call.Element("callJournal"), "callJournalId") ?? "journal-" + ++nextId),
                new XElement("callId", S(call, "callId")),
                new XElement("details", S(change, "details") ?? ""),
                new XElement("projectCode", S(change, "projectCode") ?? ""));
            call.SetElementValue("callJournal", null);
            call.Add(journal);
        }
        Bump("activeCalls", "callHistory");
    }

    private void ChangeContacts(XElement p)
    {
        foreach (var change in p.Elements("contactChange"))
        {
            var person = Find("personList", "ID", S(change, "ID"), "person");
            foreach (var field in change.Elements().Where(e => e.Name != "ID" && e.Name != "personAddress"))
                person.SetElementValue(field.Name, field.Value);
            if (change.Element("personAddress") is XElement address)
            {
                if (person.Element("personAddress") == null) person.Add(new XElement("personAddress"));
                foreach (var field in address.Elements()) person.Element("personAddress").SetElementValue(field.Name, field.Value);
            }
        }
        Bump("personList");
    }

    private void ChangeRoutes(XElement p)
    {
        foreach (var change in p.Elements("routeChange"))
        {
            var route = Find("routeList", "ID", S(change, "routeId"), "route");
            foreach (var field in change.Elements().Where(e => e.Name != "routeId"))
                route.SetElementValue(field.Name, field.Value);
        }
        Bump("routeList");
    }

    private void ChangeTimedDialplans(XElement p)
    {
        var targets = LongIds(p, "routeIds").Select(id => Find("routeList", "ID", id.ToString(), "route"))
            .Concat(LongIds(p, "personIds").SelectMany(PersonRoutes))
            .Concat(LongIds(p, "deviceIds").Select(id => Find("deviceList", "ID", id.ToString(), "device"))).ToList();
        if (targets.Count == 0) throw new PbxException("No route or device given.");
        // The plans arrive one after the other in one element; each ends with its dialplanId.
        var plans = new List<XElement>();
        var current = new XElement("timedDialplans");
        foreach (var field in p.Element("timedDialplans")?.Elements() ?? Enumerable.Empty<XElement>())
        {
            current.Add(new XElement(field));
            if (field.Name == "dialplanId") { plans.Add(current); current = new XElement("timedDialplans"); }
        }
        var type = S(p, "type") ?? "Replace";
        foreach (var target in targets)
        {
            switch (type)
            {
                case "Replace": target.Elements("timedDialplans").Remove(); target.Add(plans.Select(x => new XElement(x))); break;
                case "Add": target.Add(plans.Select(x => new XElement(x))); break;
                case "Remove": target.Elements("timedDialplans").Where(x => plans.Any(pl => S(pl, "dialplanId") == S(x, "dialplanId"))).Remove(); break;
                default: throw new PbxException($"Unknown modification type \"{type}\".");
            }
        }
        Bump("routeList", "deviceList");
    }

    #endregion

    public void Dispose()
    {
        lock (locker) changed.TrySetCanceled();
    }
}
