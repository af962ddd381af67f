using System.Xml.Linq;
using Backend.Tests.Connectors;
using Backend.Tests.Crown;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.DataLayer;
using Velrovo.Net.Services.PresenceService;
using Velrovo.UniConnect.Crown.ApiObjects;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Backend.Tests.Client;

/// <summary>
/// The identity's phone-system services, logged in against the stand-in server. What other
/// clients do goes straight into the stand-in's state as their commands would.
/// </summary>
[Collection("Client")]
public class CrownServicesTests(CrownTrust trust)
{
    /// <summary>A command as the user's other client sends it; returns the reply.</summary>
    private static XElement Other(ClientSession s, string user, string method, params object[] fields) =>
        s.Crown.State.Command(method, new XElement(method, fields), s.Crown.State.FindUser(user));

    private static string Call(ClientSession s, string user, long fromPerson, string number) =>
        (string)Other(s, user, "initiateCall", new XElement("sourcePerson", fromPerson), new XElement("targetNumber", number)).Element("callId");

    [Fact]
    public void PersonAndRouteDnd_AnotherClientsChangeArrives()
    {
        using var s = ClientSession.LoggedIn(trust);
        var dnd = s.Identity.DndHandling;
        Assert.Equal(new[] { "21", "24" }, dnd.GetRoutes().Keys.Order());
        dnd.SetPersonDnd(true, "In a meeting", null);
        Assert.True(Wait.For(() => dnd.IsPersonDnd(null)));
        dnd.SetPersonDnd(false, "", null);
        Assert.True(Wait.For(() => !dnd.IsPersonDnd(null)));
        dnd.SetRouteDnd("24", true);
        Assert.True(Wait.For(() => dnd.IsRouteDnd(24)));
        Assert.False(dnd.IsRouteDnd(21));
        dnd.SetRouteDnd("24", false);
        Assert.True(Wait.For(() => !dnd.IsRouteDnd(24)));

        var changes = 0;
        dnd.RoutePresenceChanged += (_, _) => Interlocked.Increment(ref changes);
        Other(s, "anna", "presenceUpdate", new XElement("personId", 1), new XElement("dndState", "true"), new XElement("routeIds", "21"));
        Assert.True(Wait.For(() => dnd.IsRouteDnd(21) && changes > 0));
        Assert.False(dnd.IsAutomaticDND);
    }

    [Fact]
    public void CalendarAppointmentSetsAutomaticDndUntilItEnds()
    {
        var appointment = (Outlook.AppointmentItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olAppointmentItem);
        appointment.Start = DateTime.Now.AddMinutes(-1);
        appointment.End = DateTime.Now.AddMinutes(7);
        appointment.Save();
        try
        {
            using var s = ClientSession.LoggedIn(trust, settings: new Dictionary<string, string> { ["EnableCalendarService"] = "true" });
            var dnd = s.Identity.DndHandling;
            Assert.True(Wait.For(() => dnd.IsAutomaticDND && dnd.IsPersonDnd(null)));

            appointment.End = DateTime.Now.AddSeconds(-1);
            appointment.Save();
            s.Identity.Calendar.CheckAndStart();
            Assert.True(Wait.For(() => !dnd.IsPersonDnd(null)));
            Assert.False(dnd.IsAutomaticDND);
        }
        finally
        {
            appointment.Start = DateTime.Now.AddMinutes(-2);
            appointment.End = DateTime.Now.AddMinutes(-1);
            appointment.Save();
        }
    }

    [Fact]
    public void ForwardingIsSetAndReset_TheOffCodeResetsIt()
    {
        using var s = ClientSession.LoggedIn(trust, settings: new Dictionary<string, string> { ["forwardingOffCode"] = "#21#" });
        var dnd = s.Identity.DndHandling;
        s.Identity.SetForward.ForwardPerson("+4930999");
        Assert.True(Wait.For(() => dnd.GetForwardedNumber() == "+4930999"));
        s.Identity.SetForward.ResetForward();
        Assert.True(Wait.For(() => dnd.GetForwardedNumber() == ""));
        s.Identity.SetForward.ForwardPerson("203");
        Assert.True(Wait.For(() => dnd.GetForwardedNumber() == "203"));
        s.Identity.SetForward.ForwardPerson("#21#");
        Assert.True(Wait.For(() => dnd.GetForwardedNumber() == ""));
    }

    [Fact]
    public void RoutesAndProfilesAreListedAndSwitched()
    {
        using var s = ClientSession.LoggedIn(trust);
        var routes = (CrownRoutes)s.Identity.RoutesManager;
        Assert.Equal(new[] { "21", "24" }, routes.GetRoutes().Keys.Order());
        Assert.Equal("Anna Berg (mobile)", routes.GetRoutes()["24"].DisplayName);
        Assert.True(routes.IsOwnRoute(24) && routes.IsPersonRoute(22) && !routes.IsOwnRoute(22) && !routes.IsPersonRoute(31));
        Assert.Equal(new[] { "Office", "On the road" }, s.Identity.GetProfiles().Select(p => p.Name));

        s.Identity.SetProfile("42");
        Assert.Equal(("42", 24L), (routes.CurrentProfile.Id, routes.ActiveRouteId));
        var profilesChanged = new ManualResetEventSlim();
        s.Identity.ProfilesChanged += (_, _) => profilesChanged.Set();
        routes.SetRoute("21");
        Assert.True(Wait.For(() => routes.ActiveRouteId == 21));
        Assert.True(profilesChanged.IsSet);
    }

    [Fact]
    public void VoiceMailIsListedDownloadedAndDeleted()
    {
        using var s = ClientSession.LoggedIn(trust);
        var history = s.Identity.CallHistory;
        var mail = Assert.Single(history.GetVoiceMails());
        Assert.Equal((71L, 19L, "+4989555123"), (mail.VoiceBoxMessageId, mail.DeviceId, mail.CallContacts.Single().DisplayLine2));
        var content = s.Crown.State.VoiceBoxMessageContent(71);

        var path = s.Identity.DownloadVoiceMail(71, 19);
        Assert.Equal(content, File.ReadAllBytes(path));
        var changed = new ManualResetEventSlim();
        history.VoiceMailsChanged += (_, e) => { if (!e.ItemList.Any()) changed.Set(); };
        s.Identity.DeleteVoiceMail(71, 19);
        Assert.True(changed.IsSet);
        Assert.Empty(history.GetVoiceMails());
        Assert.False(File.Exists(path));
        Assert.Null(s.Crown.State.VoiceBoxMessageContent(71));
    }

    [Fact]
    public void TeamIsBookedInAndOut_AfterCallTimeIsExtendedAndEnded()
    {
        using var s = ClientSession.LoggedIn(trust);
        var teams = s.Identity.CallCenterTeams;
        var hotline = Assert.Single(teams.Teamlist);
        Assert.Equal(("Hotline", false), (hotline.Name, hotline.IsBookedIn));
        teams.BookTeam(hotline, true);
        Assert.True(Wait.For(() => teams.Teamlist.Single().IsBookedIn));
        teams.BookOutAll();
        Assert.True(Wait.For(() => !teams.Teamlist.Single().IsBookedIn));

        var reworking = -1;
        s.Identity.DndHandling.ReworkingTimeChanged += (_, seconds) => reworking = seconds;
        teams.ExtendNBZ("30");
        Assert.True(Wait.For(() => reworking is > 20 and <= 30));
        teams.ExtendNBZ(null);
        Assert.True(Wait.For(() => reworking == 0));
    }

    [Fact]
    public void CallNotesOfAnActiveCallShowInItsHistoryEntry_AColleaguesRingingCallCanBePickedUp()
    {
        using var s = ClientSession.LoggedIn(trust);
        Call active = null;
        var ended = new ManualResetEventSlim();
        string notes = null;
        s.Identity.ActiveCallManager.ActiveCall += (_, e) => { if (e.Item == null) ended.Set(); else active = e.Item; };
        s.Identity.ActiveCallManager.CallHasNotes += (_, e) => notes = e.Item.CallJournal.Details;
        var callId = Call(s, "anna", 1, "202");
        Assert.True(Wait.For(() => active?.CallId == callId));
        s.Identity.SaveCallNotes(callId, null, "Offer sent");
        Assert.True(Wait.For(() => notes == "Offer sent"));
        s.Identity.ActiveCallManager.HangupCall(callId);
        Assert.True(Wait.For(() => ended.IsSet && s.Identity.CallHistory.GetCallHistory().Any(e => e.CrownCallId == callId && e.HasNotes)));

        PickupableCallEventArgs pickups = null;
        s.Identity.DndHandling.PickupableCallsChanged += (_, e) => pickups = e;
        s.Identity.PresenceService.AddIdsForMonitoring(new long[] { 2 });
        var ringing = Call(s, "ben", 3, "202");
        Assert.True(Wait.For(() => pickups?.PickupableCalls.Any(c => (c.CallId, c.CalleePersonId, c.CallerPhoneNumber) == (ringing, 2, "203")) == true));
    }

    [Fact]
    public void CallHistoryIsStoredFromTheServerAndFiltered()
    {
        using var s = ClientSession.LoggedIn(trust);
        var missed = Call(s, "ben", 2, "201");
        Other(s, "ben", "terminateCall", new XElement("callId", missed));
        var group = Call(s, "ben", 2, "300");
        Other(s, "anna", "pickupCall", new XElement("callId", group), new XElement("personId", 1), new XElement("routeId", 31));
        Other(s, "anna", "terminateCall", new XElement("callId", group));
        var external = Call(s, "anna", 1, "+4989555123");
        Other(s, "anna", "terminateCall", new XElement("callId", external));

        var history = s.Identity.CallHistory;
        string[] Shown(bool all, bool personal)
        {
            s.Identity.CallHistorySwitchMissedAll(all, personal);
            return history.GetCallHistory().Select(e => e.CrownCallId).Order().ToArray();
        }
        Assert.True(Wait.For(() => Shown(true, false).Length == 3));
        Assert.Equal(new[] { external, group, missed }.Order(), Shown(true, false));
        Assert.Equal(new[] { missed }, Shown(false, false));
        Assert.Equal(new[] { external, missed }.Order(), Shown(true, true));
        var fromBen = history.GetEntriesForContact(["202"]);
        Assert.Equal(new[] { group, missed }.Order(), fromBen.Select(e => e.CrownCallId).Order());
        Assert.All(fromBen, e => Assert.Equal(("Ben Kraus", true), (e.RemotePerson.DisplayName, e.IsIncoming)));
        Assert.Equal(external, history.GetEntriesForContact(["+49 89 555123"]).Single().CrownCallId);
        Assert.Contains(CALLHISTORY.SelectBy(AppDb.Instance.DB), r => r.CALLID == group && r.ROUTENAME == "Sales" && r.ISOWNROUTE == 0);
    }

    [Fact]
    public void ColleaguesPresenceChangeReachesThePresenceService()
    {
        using var s = ClientSession.LoggedIn(trust);
        var presence = s.Identity.PresenceService;
        PresenceStates? reported = null;
        presence.PresenceChanged += (_, e) => { if (e.PresenceStates.TryGetValue(2, out var states)) reported = states; };
        presence.AddIdsForMonitoring(new long[] { 2 });
        Assert.True(Wait.For(() => reported == PresenceStates.None));

        s.Crown.State.SetOnline(2);
        Other(s, "ben", "presenceUpdate", new XElement("personId", 2), new XElement("dndState", "true"), new XElement("comment", "Back at 3"));
        Assert.True(Wait.For(() => reported == (PresenceStates.Online | PresenceStates.Dnd | PresenceStates.DoNotDisturb)));
        Assert.Equal("Back at 3", presence.GetStatusMessage(2));
    }

    [Fact]
    public async Task TeamArrivesFromTheServersCsvExport_FavouritesPersist()
    {
        using var s = ClientSession.LoggedIn(trust);
        Assert.True(Wait.For(() => s.Identity.TeamService.GetCurrentTeam().TeamMembers.Count() == 3));
        var team = s.Identity.TeamService.GetCurrentTeam();
        Assert.Equal(3, team.GetGroupMembers("Sales").Count());
        Assert.Equal("Carla", team.GetGroupMembers("Support").Single().FirstName);
        Assert.Equal("anna@localhost", team.FindByPersonId(1).Jid);
        await s.Identity.TeamService.SetFavoriteStateAsync(team.FindByPersonId(2), true);

        s.Identity.Logout();
        Assert.True(s.Await(s.Identity, s.Identity.AutoLogin));
        Assert.True(Wait.For(() => s.Identity.TeamService.GetCurrentTeam().FindByPersonId(2) != null));
        var ben = s.Identity.TeamService.GetCurrentTeam().FindByPersonId(2);
        Assert.True(s.Identity.TeamService.GetFavoriteStates()[ben.TeamMemberId]);
    }
}
