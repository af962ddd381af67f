/*
 * Downloads the remote version file, patch archives and the MSI installer over http(s), feeding
 * results back through callbacks. The version file is fetched with an XmlWebRequest and
 * deserialized. Patches and the installer are fetched with a WebClient, which is stored in a field
 * so progress handling and disposal can reach the active download. Every download method answers
 * its callback exactly once along each path shown. The callback gets a value on success and null
 * or an empty string on failure or cancellation. Cancellation is shared through
 * LongRunningProcessWasCancelled, which the progress handler sets under thisLock and the
 * completion handlers read.
 */
using System;
using System.Net;
using System.IO;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Web;

namespace Velrovo.Platform.SelfUpdate
{
    internal class URLDownloadManager : DownloadManagerBase
    {
        /// <summary>
        /// The active download client; null when none is running or after a failed or cancelled
        /// download has disposed it.
        /// </summary>
        private WebClient client;

        public URLDownloadManager(LauncherConfigFile launcherConfig) : base(launcherConfig, "http(s) download request")
        {
        }

        public override void LoadRemoteVersionFile(Action<RemoteVersionFile> finishedCallback)
        {
            try
            {
                // Cleared first so a failed or throwing request reports null rather than a version
                // left over from an earlier call.
                this.remoteVersion = null;

                // A slash is added only when DownloadSource lacks one, so "src" and "src/" both
                // yield "src/" followed by the file name.
                var request = XmlWebRequest.Get(launcherConfig.DownloadSource +
                    (launcherConfig.DownloadSource.EndsWith("/") ? "" : "/") +
                    RemoteVersionFile.FILENAME);

                // Runs when the request ends. The finally block invokes the callback whether the
                // server failed, deserialization threw or all went well.
                request.Finished += (se, result) =>
                {
                    try
                    {
                        if (result.Item.Success)
                        {
                            this.remoteVersion = Toolbox.XmlHelper.DeserializeFromString<ConfigFiles.RemoteVersionFile>(result.Item.Content);
                        }
                        else
                        {
                            Log.Error($@"Error loading remote version file. Server responded with {result.Item.HttpResultCode} ({result.Item.HttpResultMessage}).", exception: result.Item.Exception);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Exception caught on reading remote version file.", exception: ex);
                    }
                    finally
                    {
                        finishedCallback.Invoke(this.remoteVersion);
                    }
                };

                // Nothing is fetched until the request is queued, so the Finished handler must be
                // attached before this call.
                request.Enqueue(DownloadManagerBase.VERSION_FILE_DOWNLOAD_TIMEOUT_MILLIS);
            }
            catch (Exception ex)
            {
                // Reached only if building or queuing the request threw, in which case the
                // Finished handler never runs and the callback is answered here.
                this.remoteVersion = null;
                Log.Error("Exception caught on starting http(s) download of version file.", exception: ex);
                finishedCallback.Invoke(null);
            }
        }

        public override void DownloadRemotePatch(string address, Action<string> finishedCallback)
        {

            // Resets the shared cancel flag left by an earlier download, then reports 0% so
            // listeners start from zero.
            this.LongRunningProcessWasCancelled = false;
            this.OnLongRunningProgress(0);

            // Declared outside the handler so the completion lambda captures the variable and sees
            // the path assigned further down, or an empty string after a failure.
            var localFilename = string.Empty;

            try
            {

                var createLocalFoldersSuccess = this.fileSystemManager.CreateLocalAppFolders();

                if (createLocalFoldersSuccess)
                {

                    client = new WebClient();
                    client.DownloadProgressChanged += DownloadProgressChanged;
                    client.DownloadFileCompleted += (se, ev) =>
                    {
                        // A cancelled download also completes with an error set, so logging is
                        // suppressed when the user cancelled.
                        if (ev.Error != null && !this.LongRunningProcessWasCancelled)
                        {
                            Log.Error("Error on http(s) download of remote patch file.", exception: ev.Error);
                        }

                        // On error or cancellation the partly written file is deleted, the path is
                        // blanked so the callback receives "", and the client is released.
                        if (this.LongRunningProcessWasCancelled || ev.Error != null)
                        {
                            this.DeleteDestinationFile(localFilename, true);
                            localFilename = string.Empty;

                            client.Dispose();
                            client = null;
                        }

                        finishedCallback.Invoke(localFilename);
                    };

                    // The local file takes the last '/' segment of the address, so "a/b/patch.zip"
                    // becomes "patch.zip" inside LocalAppFolder.
                    var sourceFilenamePieces = address.Split('/');
                    var sourceFilename = sourceFilenamePieces[sourceFilenamePieces.Length - 1];
                    localFilename = Path.Combine(this.fileSystemManager.LocalAppFolder, sourceFilename);

                    // Any earlier copy at the destination is removed before the new download
                    // writes there.
                    this.DeleteDestinationFile(localFilename, false);

                    client.DownloadFileAsync(new Uri(address), localFilename);

                }

            }
            catch (Exception ex)
            {
                Log.Error("Exception caught on starting http(s) download of remote patch file.", exception: ex);
                finishedCallback.Invoke(string.Empty);
            }
        }

        /// <summary>
        /// Works like DownloadRemotePatch, but reads the source URL and target name from the
        /// launcher config and saves into the user's downloads folder.
        /// </summary>
        public override void DownloadMsiInstaller(Action<string> finishedCallback)
        {

            var localFilename = string.Empty;

            try
            {

                string remoteFileNameToDownload = this.launcherConfig.MsiFullDownloadFilename;

                localFilename = Path.Combine(this.fileSystemManager.LocalUserDownloadsFolder, this.launcherConfig.MsiFileName);

                client = new WebClient();
                client.DownloadProgressChanged += DownloadProgressChanged;
                client.DownloadFileCompleted += (se, ev) =>
                {
                    if (ev.Error != null && !this.LongRunningProcessWasCancelled)
                    {
                        Log.Error("Error on http(s) download of msi installer.", exception: ev.Error);
                    }

                    if (this.LongRunningProcessWasCancelled || ev.Error != null)
                    {
                        this.DeleteDestinationFile(localFilename, true);
                        localFilename = string.Empty;

                        client.Dispose();
                        client = null;
                    }

                    finishedCallback.Invoke(localFilename);
                };

                this.DeleteDestinationFile(localFilename, false);

                client.DownloadFileAsync(new Uri(remoteFileNameToDownload), localFilename);

            }
            catch (Exception ex)
            {
                Log.Error("Exception caught on downloading remote patch file.", exception: ex);
                finishedCallback.Invoke(string.Empty);
            }
        }


        /// <summary>
        /// Forwards WebClient progress to listeners and turns a listener's Cancel request into
        /// cancellation of the download.
        /// </summary>
        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // thisLock serializes progress callbacks, so the cancel flag is checked and set by one
            // callback at a time.
            lock (thisLock)
            {

                if (this.LongRunningProcessWasCancelled ||
                    this.client == null)
                {
                    // as soon as someone cancels, we wind down everything just to be safe.

                    return;
                }

                ProgressEventArgs eventArgs = new ProgressEventArgs(e.ProgressPercentage);

                this.OnLongRunningProgress(eventArgs);

                // A listener asks to stop by setting Cancel on the args after the event returns;
                // the flag check keeps the cancel path from running twice.
                if (!this.LongRunningProcessWasCancelled && eventArgs.Cancel)
                {
                    Log.Warn("User cancelled file download.");

                    try
                    {
                        this.LongRunningProcessWasCancelled = true;

                        // we got a cancel. cancel async operation
                        if (this.client != null)
                        {
                            // The handler is unhooked first so no further progress is reported.
                            // CancelAsync then makes DownloadFileCompleted run, and that handler
                            // deletes the partial file.
                            this.client.DownloadProgressChanged -= DownloadProgressChanged;
                            
                            this.client.CancelAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Failed to cancel async http(s) operation.", exception: ex);
                    }
                }
            }
        }

        /// <summary>
        /// Releases any download client still held when the manager is disposed.
        /// </summary>
        protected override void DoDispose()
        {
            if (this.client != null)
            {
                this.client.Dispose();
                this.client = null;
            }
        }
    }
}
