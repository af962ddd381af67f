/*
 * Shared base for download managers. Subclasses implement loading the remote version file and
 * downloading a patch or the MSI installer, each reporting its result through a callback. The base
 * holds the launcher config, a FileSystemManager built from it, a cancellation flag and a progress
 * event. It also offers a helper that deletes a destination file and logs failures, naming the
 * action given at construction. Disposal is serialized on thisLock and calls the subclass's
 * DoDispose at most once.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate.ConfigFiles;

namespace Velrovo.Platform.SelfUpdate
{
    internal abstract class DownloadManagerBase: IDownloadManager
    {
        /// <summary>
        /// Timeout of 5000 ms (5 s) for fetching the version file, available to subclasses.
        /// </summary>
        internal static readonly int VERSION_FILE_DOWNLOAD_TIMEOUT_MILLIS = 5000;

        /// <summary>
        /// Protected, so subclasses can lock the same object that guards Dispose.
        /// </summary>
        protected readonly System.Object thisLock = new Object();

        protected LauncherConfigFile launcherConfig;
        protected RemoteVersionFile remoteVersion;
        protected FileSystemManager fileSystemManager;

        /// <summary>
        /// Inserted into the delete-failure log messages, for example "...before starting
        /// {logActionName}.".
        /// </summary>
        private string logActionName;

        public abstract void LoadRemoteVersionFile(Action<RemoteVersionFile> finishedCallback);

        public abstract void DownloadRemotePatch(string address, Action<string> finishedCallback);
        public abstract void DownloadMsiInstaller(Action<string> finishedCallback);

        #region Working with progress events
        /// <summary>
        /// Read by callers after a download callback fires. BackgroundUpdater skips unzipping the
        /// patch when this is set.
        /// </summary>
        public Boolean LongRunningProcessWasCancelled { get; set; }

        public event ProgressEventHandler LongRunningProgress;

        protected virtual void OnLongRunningProgress(ProgressEventArgs e)
        {
            LongRunningProgress?.Invoke(this, e);
        }

        /// <summary>
        /// Removes the file if present. Exceptions are logged, not thrown, so a file that cannot be
        /// deleted stays on disk. The cancelled flag only selects the message: true after a
        /// cancelled download, false before one starts.
        /// </summary>
        protected void DeleteDestinationFile(string destinationFile, bool cancelled)
        {
            try {
                if (File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                }
            }
            catch (Exception ex)
            {
                if (cancelled)
                {
                    Log.Error($"Failed to delete local file after cancelled {logActionName}.", ex);
                }
                else
                {
                    Log.Error($"Failed to delete existing local file before starting {logActionName}.", ex);
                }
            }
        }

        #endregion

        protected DownloadManagerBase(LauncherConfigFile launcherConfig, String logActionName)
        {
            Log.Info($"{GetType().Name} starting.");
            this.launcherConfig = launcherConfig;
            this.logActionName = logActionName;
            this.fileSystemManager = new FileSystemManager(launcherConfig);
        }



        #region IDisposable Support

        protected abstract void DoDispose();

        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// The lock and the disposedValue flag make repeated or concurrent calls no-ops. DoDispose
        /// runs only on the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (thisLock)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        Log.Debug($"{GetType().Name} disposing.");
                        DoDispose();
                        Log.Info($"{GetType().Name} exiting.");
                    }
                    disposedValue = true;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
