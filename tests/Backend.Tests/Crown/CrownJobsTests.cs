using System.Collections.Concurrent;
using Velrovo.UniConnect.Crown;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.Channels;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Requests;
using Xunit;

namespace Backend.Tests.Crown;

[Collection("Crown")]
public class CrownJobsTests(CrownTrust trust)
{
    [Fact]
    public void SignUpAndLoginGetAToken_WrongPasswordIsRefused()
    {
        using var s = new CrownSession(trust);
        Assert.True(s.SignUp("anna", "anna-secret").Success);
        Assert.StartsWith("anna.api", s.Core.LoginName);
        Assert.True(s.Login().Success);
        Assert.NotEqual("", s.Core.AuthToken);
        Assert.Equal(CoreState.OK, s.Core.State);
        Assert.True(s.Core.AreAllChannelsInState(ChannelState.Running));

        using var other = new CrownSession(trust);
        var refused = other.SignUp("anna", "wrong");
        Assert.Equal(RequestState.FailedHttp, refused.State);
        Assert.Equal(401, refused.HttpResponseCode);
        Assert.Equal("", other.Core.LoginName);

        using var desk = new CrownSession(trust);
        Assert.True(desk.Await(cb => desk.Core.SignUp("anna", "anna-secret", "R&D-7", "Linux", cb)).Success);
        Assert.True(desk.Login().Success);
    }

    [Fact]
    public void ReadsListsPageByPage()
    {
        using var s = new CrownSession(trust).LoggedIn();
        var request = new ObjectListRequest()
            .AddParam(new PersonParam { PageSize = 2 })
            .AddParam(new RouteParam())
            .AddParam(new ProfileParam { Mine = true })
            .AddParam(new ForwardParam())
            .AddParam(new CallHistoryParam { PageSize = 2 });
        var result = s.Core.ImmediateChannel.EnqueueAndWait(request);
        Assert.True(result.Success, result.Exception?.Message);
        var lists = result.Response.Objects;

        var persons = lists.OfType<PersonList>().Single();
        Assert.Equal(new[] { "Anna", "Ben", "Carla" }, persons.Persons.Select(p => p.FirstName));
        Assert.Equal("anna", persons.Persons[0].User.LoginName);
        Assert.Equal("201", persons.Persons[0].Address.InternalNumber);
        Assert.Equal(new long[] { 1, 2 }, persons.Persons[2].GroupIds);
        Assert.NotEqual("", persons.Timecode);

        var routes = lists.OfType<RouteList>().Single();
        Assert.Equal(4, routes.PersonRoutes.Count);
        Assert.Equal("Sales", routes.GroupRoutes.Single().DisplayName);
        Assert.Equal(new long[] { 11, 12 }, routes.GroupRoutes[0].DeviceIds);

        var profiles = lists.OfType<ProfileList>().Single();
        Assert.Equal(new[] { "Office", "On the road" }, profiles.Profiles.Select(p => p.Name));
        Assert.True(profiles.Profiles[1].Status.BusyWhileTalking);

        Assert.Empty(lists.OfType<ForwardList>().Single().ForwardLists);

        var history = lists.OfType<CallHistoryList>().Single();
        Assert.Equal(new[] { "hist-3", "hist-2", "hist-1" }, history.Calls.Select(c => c.CallId));
        Assert.Equal(71, history.Calls[0].VoiceBoxMessage.VoiceBoxMessageId);
        Assert.Equal(new long[] { 2 }, history.Calls[1].CalleePersons);
    }

    [Fact]
    public void LongPollingDeliversPresenceAndCallChanges()
    {
        using var s = new CrownSession(trust).LoggedIn();
        var presences = new BlockingCollection<PersonPresence>();
        var calls = new BlockingCollection<ActiveCallsList>();
        s.Core.LongPollingChannel.LongPollingReturned += (sender, e) =>
        {
            foreach (var list in e.Result.Response?.Objects ?? new List<ApiObject>())
            {
                if (list is PersonPresence p) presences.Add(p);
                if (list is ActiveCallsList c) calls.Add(c);
            }
        };
        s.Core.LongPollingChannel.AddParam(new PersonPresenceParam()).AddParam(new ActiveCallsParam());
        Assert.False(Next(presences, p => true).Presences.Single(p => p.PersonId == 1).Dnd);
        Assert.Empty(Next(calls, c => true).Calls);

        s.Command(new PresenceUpdateRequest(new PresenceUpdateParam { Mine = true, DndState = true, Comment = "In a meeting" }));
        var anna = Next(presences, l => l.Presences.Single(p => p.PersonId == 1).Dnd == true).Presences.Single(p => p.PersonId == 1);
        Assert.Equal("In a meeting", anna.DndMessage);

        var call = s.Send(new InitiateCallRequest(new InitiateCallParam { SourcePersonId = 1, TargetNumber = "202" })).Response;
        var active = Next(calls, l => l.Calls.Count > 0).Calls.Single();
        Assert.Equal((call.CallId, "202", "Ringing"), (active.CallId, active.CalleeNumber, active.Status));
        Assert.True(Next(presences, l => l.Presences.Single(p => p.PersonId == 2).Ringing == true).Presences.Single(p => p.PersonId == 2).PickupAllowed);
    }

    /// <summary>Takes long-poll results until one meets the condition (earlier polls may repeat a list).</summary>
    private static T Next<T>(BlockingCollection<T> results, Func<T, bool> condition)
    {
        var end = DateTime.UtcNow.AddSeconds(15);
        while (results.TryTake(out var item, end - DateTime.UtcNow > TimeSpan.Zero ? end - DateTime.UtcNow : TimeSpan.Zero))
        {
            if (condition(item)) return item;
        }
        throw new Xunit.Sdk.XunitException("long polling delivered no matching list");
    }

    [Fact]
    public void CallCommandsMoveCallsFromActiveToHistory()
    {
        using var s = new CrownSession(trust).LoggedIn();
        Call Active(string id) => s.List<ActiveCallsList>(new ActiveCallsParam()).Calls.SingleOrDefault(c => c.CallId == id);

        var first = s.Send(new InitiateCallRequest(new InitiateCallParam { SourcePersonId = 1, TargetNumber = "202" })).Response;
        Assert.Equal(21, first.CallerRoute);
        Assert.Equal("Ringing", Active(first.CallId).Status);
        s.Command(new PickupCallRequest(new PickupCallParam { CallId = first.CallId, PersonId = 2, RouteId = 22, DeviceIds = new DeviceIds(12) }));
        Assert.Equal("Connected", Active(first.CallId).Status);
        Assert.Equal(12, Active(first.CallId).TalkingTargetDeviceId);

        var second = s.Send(new InitiateCallRequest(new InitiateCallParam { SourcePersonId = 1, TargetNumber = "+4989555123" })).Response;
        s.Command(new ForwardCallRequest(new ForwardCallParam { CallId = second.CallId, TargetNumber = "203" }));
        Assert.Equal(new long[] { 3 }, Active(second.CallId).CalleePersons);

        s.Command(new MergeCallsRequest(new MergeCallsParam { ACallId = first.CallId, AForwardCallee = true, BCallId = second.CallId, BForwardCallee = true }));
        var merged = s.List<ActiveCallsList>(new ActiveCallsParam()).Calls.Single();
        Assert.Equal("202", merged.CallerNumber);
        Assert.Equal("203", merged.CalleeNumber);
        Assert.Equal(new[] { first.CallId, second.CallId }, merged.OtherCallIds);

        s.Command(new TerminateCallRequest(new TerminateCallParam { CallId = merged.CallId }));
        Assert.Empty(s.List<ActiveCallsList>(new ActiveCallsParam()).Calls);
        var history = s.List<CallHistoryList>(new CallHistoryParam()).Calls;
        Assert.Equal("Terminated", history.Single(c => c.CallId == merged.CallId).EndStatus);
        Assert.Equal("Connected", history.Single(c => c.CallId == first.CallId).EndStatus);
    }

    [Fact]
    public void PresenceUpdateAndSetForward()
    {
        using var s = new CrownSession(trust).LoggedIn();
        s.Command(new PresenceUpdateRequest(new PresenceUpdateParam { Mine = true, DndState = true, ProfileId = "42", ActiveRouteId = 24, Comment = "Back at 3" }));
        var profile = s.List<ProfileList>(new ProfileParam { Mine = true }).Profiles.Single(p => p.Id == "42");
        Assert.Equal(24, profile.ActiveRouteId);
        Assert.True(profile.Status.Dnd);
        Assert.Equal("Back at 3", profile.Status.Message);
        Assert.True(s.List<PersonPresence>(new PersonPresenceParam()).Presences.Single(p => p.PersonId == 1).Dnd);

        s.Command(new PresenceUpdateRequest(new PresenceUpdateParam { Mine = true, DndState = false }));
        Assert.False(s.List<PersonPresence>(new PersonPresenceParam()).Presences.Single(p => p.PersonId == 1).Dnd);

        s.Command(new SetForwardRequest(new SetForwardParam { RouteIds = new RouteIds(21), ForwardType = ForwardType.Immediate, TargetType = ForwardTargetType.Number, TargetNumber = "+4930999" }));
        var forward = s.List<ForwardList>(new ForwardParam()).ForwardLists.Single();
        Assert.Equal(21, forward.RouteId);
        Assert.Equal(("Immediate", "Number", "+4930999"), (forward.Forwards[0].Type, forward.Forwards[0].Target, forward.Forwards[0].TargetNumber));
        Assert.Equal("+4930999", s.List<PersonPresence>(new PersonPresenceParam()).Presences.Single(p => p.PersonId == 1).RedirectedToNumber);

        s.Command(new SetForwardRequest(new SetForwardParam { RouteIds = new RouteIds(21), ForwardType = ForwardType.Immediate, TargetType = ForwardTargetType.Off }));
        Assert.Null(s.List<ForwardList>(new ForwardParam()).ForwardLists);
    }

    [Fact]
    public void ReportJournalVoiceBoxTeamAndReworking()
    {
        using var s = new CrownSession(trust).LoggedIn();
        s.Command(new SendProblemReportRequest(new ProblemReportParam { CallId = "hist-2", Comment = "Echo on the line" }));
        Assert.Equal(("hist-2", "Echo on the line"), s.Server.State.ProblemReports.Single());

        var journal = new CallJournalParam { CallJournal = new CallJournal { CallId = "hist-2", Details = "Offer <A&B> sent", ProjectCode = "P-7" } };
        s.Command(new ChangeCallJournalRequest(new ChangeCallJournalParam { CallJournalChanges = { journal } }));
        var written = s.List<CallHistoryList>(new CallHistoryParam()).Calls.Single(c => c.CallId == "hist-2").CallJournal;
        Assert.Equal(("Offer <A&B> sent", "P-7"), (written.Details, written.ProjectCode));

        var audio = s.Send(new DownloadVoiceBoxMessageRequest(new DownloadVoiceBoxMessageParam { VoiceBoxMessageId = 71 }));
        Assert.True(audio.Success);
        Assert.Equal(s.Server.State.VoiceBoxMessageContent(71), audio.ResponseData.ToArray());
        s.Command(new AnsweringMachineActionRequest(new AnsweringMachineActionParam { Action = "Delete", AnsweringMachineId = 19, VoiceBoxMessageId = 71 }));
        Assert.Null(s.List<CallHistoryList>(new CallHistoryParam()).Calls.Single(c => c.CallId == "hist-3").VoiceBoxMessage);

        s.Command(new TeamBookingRequest(new TeamBookingParam { TeamId = 51, DeviceId = 11, BookIn = true }));
        Assert.Equal(new long[] { 12, 11 }, s.List<TeamList>(new TeamParam()).Teams.Single(t => t.Id == 51).DeviceIds);
        s.Command(new TeamBookingRequest(new TeamBookingParam { TeamId = 51, DeviceId = 12, BookIn = false }));
        Assert.Equal(new long[] { 11 }, s.List<TeamList>(new TeamParam()).Teams.Single(t => t.Id == 51).DeviceIds);

        s.Command(new ReworkingTimeRequest(new ReworkingTimeParam { PersonId = 1, TimeMillis = 60000 }));
        Assert.InRange(s.List<PersonPresence>(new PersonPresenceParam()).Presences.Single(p => p.PersonId == 1).BusyReworkingRemainMsecs ?? 0, 1, 60000);
    }

    [Fact]
    public void ErrorReplyFailsTheRequest_StateRecoversOnNextSuccess()
    {
        using var s = new CrownSession(trust).LoggedIn();
        var failed = s.Send(new TerminateCallRequest(new TerminateCallParam { CallId = "no-such-call" }));
        Assert.Equal(RequestState.Failed, failed.State);
        Assert.Equal("Call \"no-such-call\" is not active.", Assert.IsType<CrownApiException>(failed.Exception).Message);
        Assert.Equal(CoreState.FailedTemp, s.Core.State);

        s.Command(new ReworkingTimeRequest(new ReworkingTimeParam { PersonId = 1, TimeMillis = 0 }));
        Assert.Equal(CoreState.OK, s.Core.State);
    }

    [Fact]
    public void ExpiredTokenIsRenewedAndTheRequestGoesOn()
    {
        using var s = new CrownSession(trust).LoggedIn();
        var oldToken = s.Core.AuthToken;
        s.Server.ExpireTokens();
        s.Command(new PresenceUpdateRequest(new PresenceUpdateParam { Mine = true, DndState = true }));
        Assert.NotEqual(oldToken, s.Core.AuthToken);
        Assert.True(s.List<PersonPresence>(new PersonPresenceParam()).Presences.Single(p => p.PersonId == 1).Dnd);
        Assert.True(s.Core.AreAllChannelsInState(ChannelState.Running));
    }

    [Fact]
    public void Http401StopsAllChannels()
    {
        using var s = new CrownSession(trust).LoggedIn();
        s.Server.RevokeTokens();
        var refused = s.Send(new TerminateCallRequest(new TerminateCallParam { CallId = "hist-1" }));
        Assert.Equal(RequestState.FailedHttp, refused.State);
        Assert.Equal(401, refused.HttpResponseCode);
        Assert.Equal(CoreState.FailedPerm, s.Core.State);
        Assert.Contains(CoreState.FailedPerm, s.Manager.States);
        Assert.True(s.Core.AreAllChannelsInState(ChannelState.Stopped));
    }
}
