/*
 * Copies the message archive from the protocol into the chat repository, one day at a time, newest
 * day first. RetrieveChatArchive counts nested calls under a lock and works out the time span to
 * fetch with DetermineFromTimestamp and DetermineToTimestamp. ProcessChatArchive then fetches each
 * day's window, drops repeated group copies with FilterDuplicates and stores every message through
 * ProcessMessage. Progress is saved in repository settings under the MAM_ keys, so a run that
 * stopped partway resumes at its last finished day, and a resumed run then calls itself again to
 * cover the time since it first started.
 */
using System.Collections.Concurrent;
using Velrovo.IXNERO.ChatBase.Abstractions.Events;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Protocol;
using Velrovo.IXNERO.Events;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.ChatBase.Services;

/// <summary>
/// Service class for managing chat archives.
/// </summary>
public class ChatArchiveService(IChatRepository chatRepository, IProtocol protocol, ISessionService sessionService, IEventAggregator eventAggregator) : IChatArchiveService
{
    /// <summary>
    /// Thread safe collection of received messages. A <see cref="ConcurrentBag{T}"/> is used to provide added/read performance.
    /// </summary>
    public ConcurrentBag<IMessage> ReceivedMessages { get; } = new();

    /// <summary>
    /// Boolean value that indicates if the chat archive was already retrieved since app start.
    /// </summary>
    public bool IsArchiveRetrieved { get; private set; }

    /// <summary>
    /// Boolean value that indicates if the chat archive is currently being retrieved.
    /// </summary>
    public bool IsArchiveCurrentlyRetrieving => isRetrievingChatArchive;

    /// <summary>
    /// Held only while the nesting counter is checked and changed on entry; the awaited archive
    /// work runs outside it.
    /// </summary>
    private readonly object archiveLock = new();
    private readonly IChatRepository chatRepository = chatRepository ?? throw new ArgumentNullException(nameof(chatRepository));
    private readonly IProtocol protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
    private readonly ISessionService sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
    private readonly IEventAggregator eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
    private bool isRetrievingChatArchive = false;
    /// <summary>
    /// Counts nested RetrieveChatArchive calls; it goes up on entry and down in the finally block.
    /// </summary>
    private short recursionLevel = 0;

    #region MAM

    /// <summary>
    /// Setting keys. UPDATER_ACTIVE is "1" while a run is unfinished and "0" once it is done;
    /// RUNNING_FROM is the run's start and RUNNING_TS the last finished day, both as DateTime
    /// ticks; MAX_TS marks where the next run stops.
    /// </summary>
    private const string MAM_UPDATER_ACTIVE = "MAM_UPDATER_ACTIVE";
    private const string MAM_RUNNING_FROM = "MAM_RUNNING_FROM";
    private const string MAM_RUNNING_TS = "MAM_RUNNING_TS";
    private const string MAM_MAX_TS = "MAM_MAX_TS";
    private const short MAX_RECURSION_THRESHOLD = 5;

    /// <summary>
    /// Method to retrieve chat archive.
    /// </summary>
    public async Task RetrieveChatArchive()
    {
        lock (archiveLock)
        {
            Log.Debug($"Retrieving chat archive. RecursionLevel=[{recursionLevel}]", null, Tag.Chat);
            recursionLevel++;
            isRetrievingChatArchive = true;
            // With a threshold of 5, the sixth nested call stops here. This return comes before
            // the try block, so the finally block does not run and the counter is reset to zero
            // directly.
            if (recursionLevel > ChatArchiveService.MAX_RECURSION_THRESHOLD)
            {
                recursionLevel = 0;
                isRetrievingChatArchive = false;
                IsArchiveRetrieved = true;
                Log.Error("Maximum recursion threshold reached during chat archive retrieval. Stopping retrieval to prevent potential infinite loop.", null, Tag.Chat);
                return;
            }
        }

        try
        {
            bool restartWhenFinished = false;

            // Midnight today minus MAM_MAX_DAYS days; no run goes further back than this.
            DateTime day0 = DateTime.Now.Date.AddDays(Velrovo.IXNERO.Resources.Const.Timings.MAM_MAX_DAYS * -1);

            DateTime fromTs = DetermineFromTimestamp(MAM_UPDATER_ACTIVE, MAM_RUNNING_TS, MAM_RUNNING_FROM, ref restartWhenFinished);
            DateTime toTs = DetermineToTimestamp(day0, MAM_MAX_TS);

            await ProcessChatArchive(fromTs, toTs);

            // This is true only when resuming. ProcessChatArchive has set UPDATER_ACTIVE to "0" by
            // now, so the nested call starts a new run from the current time.
            if (restartWhenFinished)
            {
                await RetrieveChatArchive();
            }
            else
            {
                IsArchiveRetrieved = true;
                eventAggregator.GetEvent<ArchivingFinished>().Publish();
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so IsArchiveRetrieved is left as it was and
            // ArchivingFinished is not published.
            Log.Error("An error occurred while retrieving chat archive.", null, Tag.Chat, null, ex);
        }
        finally
        {
            Log.Debug("Finished retrieving chat archive.", null, Tag.Chat);
            recursionLevel--;
            isRetrievingChatArchive = false;
        }
    }

    /// <summary>
    /// If an earlier run is unfinished, this resumes from the saved RUNNING_TS and asks for a
    /// restart. Otherwise it marks a new run as active and stores the current time as both its
    /// start and its running point. A non-numeric setting makes long.Parse throw, and
    /// RetrieveChatArchive catches it.
    /// </summary>
    private DateTime DetermineFromTimestamp(string mamUpdaterActive, string mamRunningTs, string mamRunningFrom, ref bool restartWhenFinished)
    {
        DateTime returnTs = DateTime.Now;
        if (chatRepository.GetSetting(mamUpdaterActive) != "0")
        {
            returnTs = new(long.Parse(chatRepository.GetSetting(mamRunningTs)));
            restartWhenFinished = true;
        }
        else
        {
            chatRepository.SetSetting(mamUpdaterActive, "1");
            chatRepository.SetSetting(mamRunningTs, returnTs.Ticks.ToString());
            chatRepository.SetSetting(mamRunningFrom, returnTs.Ticks.ToString());
        }
        return returnTs;
    }

    private DateTime DetermineToTimestamp(DateTime day0, string mamMaxTs)
    {
        DateTime toTs = new(long.Parse(chatRepository.GetSetting(mamMaxTs)));
        // For example, a stored value of zero ticks is raised to day0.
        if (toTs < day0) toTs = day0;
        return toTs;
    }

    private async Task ProcessChatArchive(DateTime fromTs, DateTime toTs)
    {
        // TimeSpan.Days counts whole days only, so a gap of 2 days and 23 hours gives 2 and skips
        // this branch. If no first message is found, the run is closed without fetching anything.
        if ((fromTs - toTs).Days > 2)
        {
            var firstMessage = protocol.MessageManager.GetFirstMessageByDate(toTs);
            if (firstMessage?.Timestamp != null)
            {
                toTs = firstMessage.Timestamp.DateTime;
            }
            else
            {
                chatRepository.SetSetting(MAM_MAX_TS, chatRepository.GetSetting(MAM_RUNNING_FROM));
                chatRepository.SetSetting(MAM_UPDATER_ACTIVE, "0");
                return;
            }
        }

        DateTime runningTs = fromTs.Date; // Set runningTs to the date part of fromTs
        // Example: a fromTs of 10:30 on day D gives a first window of 23:00 on D-1 up to midnight
        // of D+1. A resumed run restores a saved midnight, so it steps back one day and skips the
        // day already done.
        if (runningTs == fromTs) runningTs = runningTs.AddDays(-1); //One day less to prevent whole day to be requested

        bool reachedToTs = false;

        while (!reachedToTs)
        {
            // On the last pass the window starts at toTs itself instead of at a midnight.
            if (runningTs < toTs)
            {
                runningTs = toTs;
                reachedToTs = true;
            }

            var messages = (await protocol.MessageManager.GetAllMessages(runningTs.AddHours(-1), runningTs.AddDays(1))).ToList();
            var filteredMessages = FilterDuplicates(messages);

            foreach (var message in filteredMessages)
            {
                ProcessMessage(message);
            }

            chatRepository.RemoveNonArchiveMessages(runningTs, runningTs.AddDays(1));
            if (!reachedToTs)
            {
                // Saving after each day lets DetermineFromTimestamp resume from here.
                chatRepository.SetSetting(MAM_RUNNING_TS, runningTs.Ticks.ToString());
                runningTs = runningTs.AddDays(-1);
            }
            else
            {
                // Stores the run's start as the new bound, so the next run stops where this one
                // began.
                chatRepository.SetSetting(MAM_MAX_TS, chatRepository.GetSetting(MAM_RUNNING_FROM));
                chatRepository.SetSetting(MAM_UPDATER_ACTIVE, "0");
            }
        }
    }

    /// <summary>
    /// Drops repeated copies of a group message, one copy per recipient. Example: members [A,B,C],
    /// with body "hi" sent to A and then to B. The copy to A is kept and the list becomes [B,C];
    /// the copy to B is dropped and the list becomes [C]. This only works on copies that come one
    /// after another, and direct messages pass through without resetting the state.
    /// </summary>
    private IEnumerable<IMessage> FilterDuplicates(IEnumerable<IMessage> messages)
    {
        var returnList = new List<IMessage>();
        string lastBody = string.Empty;
        List<string> lastGroupMembers = [];

        foreach (var message in messages)
        {
            if (!message.IsGroupChat)
            {
                returnList.Add(message);
                continue;
            }

            if (message.Body != lastBody || !lastGroupMembers.Contains(message.To))
            {
                lastBody = message.Body;
                lastGroupMembers = message.GetGroupMembers().ToList();
                lastGroupMembers.Remove(message.To);
            }
            else
            {
                lastGroupMembers.Remove(message.To);
                continue;
            }

            returnList.Add(message);
        }

        return returnList;
    }

    private void ProcessMessage(IMessage message)
    {
        // Failures are ignored for each message, so one bad message does not stop the rest of the
        // day.
        try
        {
            string chatId = message.GetChatId(sessionService.SessionId);
            // This uses GetGroupChatId rather than the IsGroupChat flag that FilterDuplicates
            // checks.
            bool isGroupChat = message.GetGroupChatId() != null;

            if (!chatRepository.ChatExists(chatId))
            {
                // For group chats the members exclude our own session id; a direct chat gets its
                // chat id as its only member.
                var groupmembers = message.GetGroupMembers().Where(x => x != sessionService.SessionId);
                chatRepository.AddChat(chatId, isGroupChat ? groupmembers : new List<string> { chatId }, isGroupChat, message.GetChatName(), true);
            }

            chatRepository.AddChatMessage(chatId, message, message.Timestamp.LocalDateTime, message.IsReadOnly, true);
        }
        catch (Exception)
        {
            // ignored
        }
    }

    #endregion
}
