using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.DataLayer;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer.Crown;

/// <summary>
/// The logged-in person's call history: the phone-system server's list of the person's calls and
/// the calls the app makes and takes, kept in the app database (CALLHISTORY, one CALLCONTACT for
/// the other side). The shown list holds the last CALL_HISTORY_MAXIMUM_DAYS days and is filtered
/// to all calls, missed calls or calls over the person's own routes; voice mails stay until they
/// are deleted.
/// </summary>
public sealed class CrownCallHistory : ICallHistory, IVoiceMails, IDisposable
{
    /// <summary>
    /// The end status stored for a call that was never answered.
    /// </summary>
    public const string NOT_ANSWERED = "NotAnswered";
    private const string DELETE_ACTION = "Delete";
    /// <summary>
    /// An app call and the server's record of it start at most this far apart.
    /// </summary>
    private static readonly TimeSpan SAME_CALL_WINDOW = TimeSpan.FromMinutes(1);

    private readonly Identity identity;
    private readonly CrownLists lists;
    private readonly object storeLock = new();
    private readonly object entriesLock = new();
    private List<CallHistoryEntry> entries = [];
    private bool missedOnly;
    private bool ownRoutesOnly;
    private bool disposed;

    public event EventHandler<ListEventArgs<ICallHistoryEntry>> VoiceMailsChanged;
    public event EventHandler<ListEventArgs<ICallHistoryEntry>> CallHistoryChanged;

    public CrownCallHistory(Identity identity, CrownLists lists)
    {
        this.identity = identity;
        this.lists = lists;
        lists.ListChanged += Lists_ListChanged;
        Reload();
    }

    private void Lists_ListChanged(object sender, ItemEventArgs<TimecodedList> e)
    {
        if (e.Item is CallHistoryList history)
        {
            Store(history.Calls);
            Reload();
        }
    }

    #region reading

    /// <summary>
    /// The shown entries, newest first, as the filter chooses them.
    /// </summary>
    public IEnumerable<ICallHistoryEntry> GetCallHistory()
    {
        lock (entriesLock)
        {
            return Shown(entries).ToList();
        }
    }

    public List<ICallHistoryEntry> GetEntriesForContact(List<string> phoneNumbers)
    {
        var numbers = (phoneNumbers ?? []).Where(n => !string.IsNullOrWhiteSpace(n)).Select(Normalized).ToHashSet();
        lock (entriesLock)
        {
            return Recent(entries).Where(e => e.CallContacts.Any(c => numbers.Contains(Normalized(c.DisplayLine2)))).Cast<ICallHistoryEntry>().ToList();
        }
    }

    public IEnumerable<ICallHistoryEntry> GetVoiceMails()
    {
        lock (entriesLock)
        {
            return entries.Where(e => e.VoiceBoxMessageId > 0).Cast<ICallHistoryEntry>().ToList();
        }
    }

    /// <summary>
    /// Chooses the shown entries: all calls, only missed calls, or (personal) only calls over the
    /// person's own routes.
    /// </summary>
    public void SetFilter(bool all, bool personal)
    {
        lock (entriesLock)
        {
            missedOnly = !all;
            ownRoutesOnly = personal;
        }
        CallHistoryChanged?.Invoke(this, new ListEventArgs<ICallHistoryEntry>(GetCallHistory()));
    }

    private IEnumerable<ICallHistoryEntry> Shown(IEnumerable<CallHistoryEntry> all) =>
        Recent(all).Where(e => (!missedOnly || e.IsMissed) && (!ownRoutesOnly || e.IsOwnRoute));

    private static IEnumerable<CallHistoryEntry> Recent(IEnumerable<CallHistoryEntry> all)
    {
        var oldest = DateTime.Now.AddDays(Timings.CALL_HISTORY_MAXIMUM_DAYS);
        return all.Where(e => e.StartTimeTS >= oldest);
    }

    private static string Normalized(string number) => new string((number ?? "").Where(c => char.IsDigit(c) || c == '+').ToArray());

    /// <summary>
    /// Reads the stored history and announces the changed lists.
    /// </summary>
    private void Reload()
    {
        var db = AppDb.Instance.DB;
        List<CallHistoryEntry> loaded;
        lock (storeLock)
        {
            var contacts = CALLCONTACT.SelectBy(db).ToLookup(c => c.CALLHISTORYID);
            loaded = CALLHISTORY.SelectBy(db)
                .Select(row => ToEntry(row, contacts[row.CALLHISTORYID]))
                .OrderByDescending(e => e.StartTimeTS)
                .ToList();
        }
        bool voiceMailsChanged;
        lock (entriesLock)
        {
            voiceMailsChanged = !entries.Where(e => e.VoiceBoxMessageId > 0).Select(e => e.VoiceBoxMessageId)
                .SequenceEqual(loaded.Where(e => e.VoiceBoxMessageId > 0).Select(e => e.VoiceBoxMessageId));
            entries = loaded;
        }
        CallHistoryChanged?.Invoke(this, new ListEventArgs<ICallHistoryEntry>(GetCallHistory()));
        if (voiceMailsChanged)
        {
            VoiceMailsChanged?.Invoke(this, new ListEventArgs<ICallHistoryEntry>(GetVoiceMails()));
        }
    }

    private CallHistoryEntry ToEntry(CALLHISTORY row, IEnumerable<CALLCONTACT> contacts)
    {
        var contactList = contacts.ToList();
        bool incoming = contactList.FirstOrDefault()?.ISINCOMING == 1;
        return new CallHistoryEntry
        {
            Identity = identity,
            CrownCallId = row.CALLID,
            OtherCallId = row.OTHERCALLIDS ?? "",
            StartTimeTS = row.STARTTIME_TS,
            EndTimeTS = row.ENDTIME_TS,
            CallDuration = row.DURATIONSECONDS,
            IsIncoming = incoming,
            IsMissed = incoming && row.ENDSTATUS == NOT_ANSWERED,
            HasNotes = row.HASNOTES == 1,
            RouteName = row.ROUTENAME ?? "",
            IsOwnRoute = row.ISOWNROUTE == 1,
            VoiceBoxMessageId = row.VOICEBOXMESSAGEID ?? 0,
            DeviceId = row.DEVICEID ?? 0,
            CallContacts = contactList.Select(c => (IPerson)new Contact
            {
                CrownId = c.CROWNID,
                FirstName = c.FIRSTNAME ?? "",
                LastName = c.NAME ?? "",
                CompanyName = c.COMPANY ?? "",
                PhoneNumber = c.PHONENUMBER ?? "",
                JID = c.JID,
            }).ToList(),
        };
    }

    #endregion

    #region storing

    /// <summary>
    /// Stores the server's calls over what is kept: new calls are added, changed ones updated, and
    /// an app call that the server now lists gives way to the server's record.
    /// </summary>
    private void Store(IReadOnlyCollection<Call> calls)
    {
        var db = AppDb.Instance.DB;
        lock (storeLock)
        {
            var stored = CALLHISTORY.SelectBy(db, valid: null).GroupBy(r => r.CALLID).ToDictionary(g => g.Key, g => g.First());
            var serverIds = calls.Select(c => c.CallId).ToHashSet();
            var contacts = CALLCONTACT.SelectBy(db).ToLookup(c => c.CALLHISTORYID);
            using var connection = db.CreateConnection();
            using var transaction = connection.BeginTransaction();
            foreach (var call in calls)
            {
                var (row, contact) = FromCall(call);
                if (stored.TryGetValue(call.CallId, out var old))
                {
                    if (Same(old, row))
                    {
                        continue;
                    }
                    row.CALLHISTORYID = old.CALLHISTORYID;
                    row.CREATED = old.CREATED;
                    row.VALID = old.VALID;
                    row.VOICEMESSAGEDISKLOCATION = row.VOICEBOXMESSAGEID == null ? null : old.VOICEMESSAGEDISKLOCATION;
                    row.VOICEMESSAGEPLAYED = old.VOICEMESSAGEPLAYED;
                    row.Update(db, transaction).SuccessOrThrow();
                    foreach (var c in contacts[old.CALLHISTORYID])
                    {
                        c.Erase(db, transaction).SuccessOrThrow();
                    }
                }
                else
                {
                    row.Insert(db, transaction).SuccessOrThrow();
                    // The app's own record of this call, under another id, goes.
                    foreach (var appCall in stored.Values.Where(r => !serverIds.Contains(r.CALLID) && Math.Abs((r.STARTTIME_TS - row.STARTTIME_TS).Ticks) <= SAME_CALL_WINDOW.Ticks
                                 && contacts[r.CALLHISTORYID].Any(c => Normalized(c.PHONENUMBER) == Normalized(contact.PHONENUMBER))).ToList())
                    {
                        foreach (var c in contacts[appCall.CALLHISTORYID])
                        {
                            c.Erase(db, transaction).SuccessOrThrow();
                        }
                        appCall.Erase(db, transaction).SuccessOrThrow();
                        stored.Remove(appCall.CALLID);
                    }
                }
                contact.CALLHISTORYID = row.CALLHISTORYID;
                contact.Insert(db, transaction).SuccessOrThrow();
            }
            transaction.Commit();
        }
    }

    private static bool Same(CALLHISTORY a, CALLHISTORY b) =>
        a.ENDTIME_TS == b.ENDTIME_TS && a.ENDSTATUS == b.ENDSTATUS && a.HASNOTES == b.HASNOTES && a.VOICEBOXMESSAGEID == b.VOICEBOXMESSAGEID
        && a.DURATIONSECONDS == b.DURATIONSECONDS && a.ROUTENAME == b.ROUTENAME && a.OTHERCALLIDS == b.OTHERCALLIDS;

    /// <summary>
    /// The row and the other side's contact of one of the server's calls, seen from the person.
    /// </summary>
    private (CALLHISTORY Row, CALLCONTACT Contact) FromCall(Call call)
    {
        bool incoming = !call.CallerPersons.Contains(lists.PersonId);
        long myRoute = incoming ? call.CalleeRoute : call.CallerRoute;
        var myDevices = incoming ? call.CalleeDevices : call.CallerDevices;
        long? remotePerson = (incoming ? call.CallerPersons : call.CalleePersons).Cast<long?>().FirstOrDefault();
        var person = remotePerson == null ? null : lists.FindPerson(remotePerson.Value);
        bool answered = call.OpenTimeUnixTS > 0;
        var voiceBox = call.VoiceBoxMessage?.VoiceBoxMessageId;
        var now = DateTime.Now;
        var row = new CALLHISTORY
        {
            CALLID = call.CallId,
            OTHERCALLIDS = string.Join(" ", call.OtherCallIds),
            STARTTIME_TS = call.StartTimeLocalTime,
            ENDTIME_TS = call.EndTimeUnixTS > 0 ? call.EndTimeLocalTime : call.StartTimeLocalTime,
            DURATIONSECONDS = answered && call.EndTimeUnixTS > call.OpenTimeUnixTS ? (int)((call.EndTimeUnixTS - call.OpenTimeUnixTS) / 1000) : 0,
            ENDSTATUS = answered ? call.EndStatus : NOT_ANSWERED,
            ROUTENAME = lists.FindRoute(myRoute)?.DisplayName ?? "",
            ISOWNROUTE = lists.OwnRoutes.Any(r => r.Id == myRoute) ? 1 : 0,
            HASNOTES = string.IsNullOrEmpty(call.CallJournal?.Details) ? 0 : 1,
            VOICEBOXMESSAGEID = voiceBox,
            DEVICEID = voiceBox == null ? myDevices.Cast<long?>().FirstOrDefault() : myDevices.Where(lists.IsAnsweringMachine).Cast<long?>().FirstOrDefault(),
            CREATED = now,
            MODIFIED = now,
        };
        var contact = new CALLCONTACT
        {
            PHONENUMBER = incoming ? call.CallerNumber : call.CalleeNumber,
            FIRSTNAME = person?.FirstName,
            NAME = person?.LastName,
            ISINCOMING = incoming ? 1 : 0,
            CROWNID = remotePerson,
            CREATED = now,
            MODIFIED = now,
        };
        return (row, contact);
    }

    /// <summary>
    /// Stores a call the app made or took (for the calls side of the identity). The server's
    /// record of it, once listed, takes its place; the server's list is read again after
    /// CALL_HISTORY_DELAYED_REFRESH_MILLIS, up to CALL_HISTORY_DELAYED_REFRESH_REPEATS times, until
    /// it holds the call.
    /// </summary>
    internal void AddCallToHistory(string callId, string phoneNumber, string name, bool isIncoming, bool isAnswered, DateTime start, DateTime end)
    {
        var db = AppDb.Instance.DB;
        lock (storeLock)
        {
            if (CALLHISTORY.SelectBy(db, callid: callId, valid: null).Any())
            {
                return;
            }
            var now = DateTime.Now;
            var row = new CALLHISTORY
            {
                CALLID = callId,
                STARTTIME_TS = start,
                ENDTIME_TS = end,
                DURATIONSECONDS = isAnswered ? (int)(end - start).TotalSeconds : 0,
                ENDSTATUS = isAnswered ? "Terminated" : NOT_ANSWERED,
                CREATED = now,
                MODIFIED = now,
            };
            row.Insert(db).SuccessOrThrow();
            new CALLCONTACT { CALLHISTORYID = row.CALLHISTORYID, PHONENUMBER = phoneNumber ?? "", NAME = name, ISINCOMING = isIncoming ? 1 : 0, CREATED = now, MODIFIED = now }
                .Insert(db).SuccessOrThrow();
        }
        Reload();
        Task.Run(async () =>
        {
            for (int i = 0; i < Timings.CALL_HISTORY_DELAYED_REFRESH_REPEATS && !disposed; i++)
            {
                await Task.Delay(Timings.CALL_HISTORY_DELAYED_REFRESH_MILLIS);
                try
                {
                    lists.RefreshCallHistory();
                }
                catch (Exception ex)
                {
                    Log.Warn("Reading the call history again failed.", tag: Tag.UICallHistory, exception: ex);
                }
                lock (storeLock)
                {
                    if (!CALLHISTORY.SelectBy(db, callid: callId, valid: null).Any())
                    {
                        return;
                    }
                }
            }
        });
    }

    #endregion

    #region voice mails

    /// <summary>
    /// Downloads the voice mail into the voice mail folder and returns the file's path; null when
    /// the server did not hand it out.
    /// </summary>
    public string DownloadVoiceMail(long voiceMailId, long deviceId)
    {
        Log.Info($"Downloading voice mail: id={voiceMailId}; device={deviceId};", tag: Tag.Crown);
        var result = lists.Send(new DownloadVoiceBoxMessageRequest(new DownloadVoiceBoxMessageParam { VoiceBoxMessageId = voiceMailId }));
        if (result == null || !result.Success)
        {
            return null;
        }
        Directory.CreateDirectory(FilesAndFolders.VOICEMAILS_PATH);
        var path = Path.Combine(FilesAndFolders.VOICEMAILS_PATH, $"{voiceMailId}.wav");
        File.WriteAllBytes(path, result.ResponseData.ToArray());
        lock (storeLock)
        {
            foreach (var row in CALLHISTORY.SelectBy(AppDb.Instance.DB, voiceboxmessageid: voiceMailId))
            {
                row.VOICEMESSAGEDISKLOCATION = path;
                row.Update(AppDb.Instance.DB).SuccessOrThrow();
            }
        }
        return path;
    }

    /// <summary>
    /// Deletes the voice mail on the answering machine (the device) and its downloaded file.
    /// </summary>
    public void DeleteVoiceMail(long voiceMailId, long deviceId)
    {
        Log.Info($"Deleting voice mail: id={voiceMailId}; device={deviceId};", tag: Tag.Crown);
        if (!lists.SendOk(new AnsweringMachineActionRequest(new AnsweringMachineActionParam { Action = DELETE_ACTION, AnsweringMachineId = deviceId, VoiceBoxMessageId = voiceMailId })))
        {
            return;
        }
        lock (storeLock)
        {
            foreach (var row in CALLHISTORY.SelectBy(AppDb.Instance.DB, voiceboxmessageid: voiceMailId))
            {
                if (!string.IsNullOrEmpty(row.VOICEMESSAGEDISKLOCATION) && File.Exists(row.VOICEMESSAGEDISKLOCATION))
                {
                    File.Delete(row.VOICEMESSAGEDISKLOCATION);
                }
                row.VOICEBOXMESSAGEID = null;
                row.VOICEMESSAGEDISKLOCATION = null;
                row.Update(AppDb.Instance.DB).SuccessOrThrow();
            }
        }
        Reload();
    }

    #endregion

    public void Dispose()
    {
        disposed = true;
        lists.ListChanged -= Lists_ListChanged;
    }
}
