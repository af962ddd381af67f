using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Velrovo.IXNERO.DataLayer;
using Velrovo.IXNERO.Resources;
using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip;
using Velrovo.UniConnect.SearchEngine;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// Starts and stops the business layer as a whole: the app database, the log, the search engines,
/// the pipe over which a second start hands on a number to dial, and the launcher's start report.
/// </summary>
public static partial class CommunicationControl
{
    private static CancellationTokenSource pipeCancel;
    private static Task pipeTask;
    private static BackgroundUpdater backgroundUpdater;
    private static List<EventLogEntry> eventLogEntries = [];

    /// <summary>
    /// When the business layer was started.
    /// </summary>
    public static DateTime StartingTimeStamp { get; private set; } = DateTime.Now;

    /// <summary>
    /// Raised when the business layer has started, so a window kept for a message before the start
    /// can close.
    /// </summary>
    public static event EventHandler CloseDummyWindow;

    /// <summary>
    /// The pipe a second start of the app writes a callto/tel number to: a two-byte big-endian
    /// length, then the number in UTF-16LE.
    /// </summary>
    public static string CallToPipeName => $"{Brandings.ProductName}.CallTo.{Environment.UserName}";

    /// <summary>
    /// The application event log's entries of this app since the last start; empty where there is
    /// no event log.
    /// </summary>
    public static IEnumerable<EventLogEntry> EventLogEntries => eventLogEntries;

    public static void StartBusinessLayer()
    {
        StartingTimeStamp = DateTime.Now;
        Log.Info($"Starting business layer: database=\"{AppDb.Instance.DBFilename}\";", tag: Tag.Lifetime);
        ConfigureLogger();
        AddEnabledSearchEngines();
        StartCallToPipe();
        ReportStartToLauncher();
        CloseDummyWindow?.Invoke(null, EventArgs.Empty);
    }

    public static void StopBusinessLayer()
    {
        Log.Info("Stopping business layer.", tag: Tag.Lifetime);
        OnShuttingDown();
        Identity.ProvisionedIdentity?.Logout();
        StopCallToPipe();
        SearchManager.Instance.UnloadEngines();
        if (SIP.IsRunning)
        {
            SIP.Stop();
        }
    }


    public static bool LinkAlreadyUsed(string url)
    {
        return USEDLINKS.SelectBy(AppDb.Instance.DB, link: url).Any();
    }

    public static void MarkLinkAsClicked(string url)
    {
        if (!LinkAlreadyUsed(url))
        {
            new USEDLINKS { LINK = url, CREATED = DateTime.UtcNow, MODIFIED = DateTime.UtcNow }.Insert(AppDb.Instance.DB).SuccessOrThrow();
        }
    }

    /// <summary>
    /// Reads the application event log's entries that name this app's executable, written since
    /// the stored start time of the previous run.
    /// </summary>
    public static void LoadEventLog()
    {
        var entries = new List<EventLogEntry>();
        if (OperatingSystem.IsWindows())
        {
            var since = new DateTime(Settings.Instance.GetLong(SettingNames.LAST_STARTUP_TIME, DateTime.Now.Ticks));
            var exe = Velrovo.Platform.Toolbox.App.Assemblies.Exe.Filename;
            using var log = new EventLog("Application");
            entries.AddRange(log.Entries.Cast<EventLogEntry>().Where(e => e.TimeGenerated >= since && e.Message.Contains(exe, StringComparison.OrdinalIgnoreCase)));
        }
        eventLogEntries = entries;
    }

    /// <summary>
    /// Logs to files in the app's roaming folder, through a background queue. A second call keeps
    /// the appender already added.
    /// </summary>
    public static void ConfigureLogger()
    {
        if (Log.Instance.AppenderExists(typeof(AsyncAppender)))
        {
            return;
        }
        var folder = Path.Combine(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME, "Logs");
        var file = new FileAppender(new FileAppenderConfiguration
        {
            WorkingDirectory = folder,
            BackupDirectory = Path.Combine(folder, "Backup"),
            LogFilePrefix = Brandings.RoamingFolderName,
        });
        Log.Instance.AddAppender(new AsyncAppender(file));
    }

    private static void StartCallToPipe()
    {
        pipeCancel = new CancellationTokenSource();
        var cancel = pipeCancel.Token;
        pipeTask = Task.Run(async () =>
        {
            while (!cancel.IsCancellationRequested)
            {
                try
                {
                    using var pipe = new NamedPipeServerStream(CallToPipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    await pipe.WaitForConnectionAsync(cancel);
                    var length = new byte[2];
                    await pipe.ReadExactlyAsync(length, cancel);
                    var number = new byte[length[0] * 256 + length[1]];
                    await pipe.ReadExactlyAsync(number, cancel);
                    var callTo = new UnicodeEncoding().GetString(number);
                    Log.Info($"Number handed over by a second start: \"{callTo}\";", tag: Tag.Lifetime);
                    Identity.ProvisionedIdentity?.InitiateCall(callTo);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Log.Error("Error reading the callto pipe.", tag: Tag.Lifetime, exception: ex);
                }
            }
        });
    }

    private static void StopCallToPipe()
    {
        pipeCancel?.Cancel();
        pipeTask?.Wait(1000);
        pipeCancel = null;
        pipeTask = null;
    }

    /// <summary>
    /// Tells the launcher that installed the app that this start went well, so its next start
    /// does not offer a repair. Without a launcher installation nothing is written.
    /// </summary>
    private static void ReportStartToLauncher()
    {
        backgroundUpdater = new BackgroundUpdater();
        if (backgroundUpdater.Initialize())
        {
            backgroundUpdater.SetStartupOK(true);
        }
    }
}
