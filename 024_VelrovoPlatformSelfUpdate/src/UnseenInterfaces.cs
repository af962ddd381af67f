/*
 * Two internal disposable contracts: a process manager, given a folder and exe name by Connect,
 * that kills, waits for or stops waiting for app processes; and a download manager that hands
 * results to callbacks and reports progress by event.
 */
using System;

namespace Velrovo.Platform.SelfUpdate
{
  internal interface IProcessManager : IDisposable
  {
    bool TryToKillAppProcesses();
    event EventHandler EnterWaitLoop;
    event EventHandler Aborted;
    bool WaitForProcessQuit(bool silent);
    void AbortWaitingForProcessQuit();
    void Connect(string appBinFolder, string exeName);
  }

  internal interface IDownloadManager : IDisposable
  {
    event ProgressEventHandler LongRunningProgress;
    void LoadRemoteVersionFile(Action<ConfigFiles.RemoteVersionFile> finishedCallback);
    void DownloadRemotePatch(string address, Action<string> finishedCallback);
    void DownloadMsiInstaller(Action<string> finishedCallback);
    bool LongRunningProcessWasCancelled { get; set; }
  }
}
