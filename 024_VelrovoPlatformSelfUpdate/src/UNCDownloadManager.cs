/*
 * Implements the download manager for sources reachable as file paths, such as network shares, by
 * reading the version file directly and copying files in 1 MB chunks. Each public operation
 * answers through a callback invoked in finally, so callers always get exactly one answer: a
 * deserialized version file or null, or a local file path or "" on failure or cancellation.
 * CopyFileBuffered raises LongRunningProgress after every chunk, stops when a handler sets Cancel,
 * deletes the partial copy, and sends a last event carrying the cancel flag, which it also stores
 * in LongRunningProcessWasCancelled.
 */
using System.IO;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Log = Velrovo.Platform.Logging.Log;

namespace Velrovo.Platform.SelfUpdate
{
	/// <summary>
	/// Handles (UNC) network paths (full network path or windows reassigned full path mapped to network paths)
	/// </summary>
	internal class UNCDownloadManager : DownloadManagerBase
    {
        public UNCDownloadManager(LauncherConfigFile launcherConfig)
            :base(launcherConfig, "UNC download")
        {
        }

        /// <summary>
        /// Load version.xml on UNC path.
        /// </summary>
        /// <param name="finishedCallback"></param>
        public override void LoadRemoteVersionFile(Action<RemoteVersionFile?> finishedCallback)
        {
            try
            {
                // Cleared first so a missing file or a failed read hands the callback null rather
                // than an earlier result.
                remoteVersion = null;
                string versionFile = Path.Combine(launcherConfig.DownloadSource, RemoteVersionFile.FILENAME);
                if (File.Exists(versionFile))
                {
                    remoteVersion = XmlHelper.DeserializeFromFile<RemoteVersionFile>(versionFile);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception caught on reading remote version file.", null, null, null, ex);
            }
            finally
            {
                // Runs after the catch, so errors reach the caller only as a null argument.
                finishedCallback.Invoke(remoteVersion);
            }
        }

        /// <summary>
        /// Download a patch file on network path.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="finishedCallback"></param>
        public override void DownloadRemotePatch(string address, Action<string> finishedCallback)
        {
            // Resets the flag from any earlier run; CopyFileBuffered sets it again when it
            // finishes.
            LongRunningProcessWasCancelled = false;
            // The int converts implicitly to ProgressEventArgs, announcing 0 percent before any
            // file access.
            OnLongRunningProgress(0);
            string downloadedFilename = "";
            try
            {
                // If the local folders cannot be created or the patch file does not exist, nothing
                // is copied and the callback gets "".
                if (fileSystemManager.CreateLocalAppFolders())
                {
                    if (File.Exists(address))
                    {
                        FileInfo fi = new FileInfo(address);
                        // Logging size here
                        Log.Info($"Patch size to download is {(fi.Length / 1024.0 / 1024.0):n2} MB.");
                        // The local copy keeps the source file's name inside LocalAppFolder.
                        downloadedFilename = Path.Combine(fileSystemManager.LocalAppFolder, fi.Name);
                        if (!CopyFileBuffered(address, downloadedFilename))
                        {
                            // A cancelled copy also returns false, so the caller gets "" and can
                            // read LongRunningProcessWasCancelled to tell cancellation from
                            // failure.
                            downloadedFilename = "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                downloadedFilename = "";

                Log.Error("Exception caught on downloading remote patch file.", null, null, null, ex);
            }
            finally
            {
                finishedCallback.Invoke(downloadedFilename);
            }
        }

        /// <summary>
        /// Download the MSI installer on network location.
        /// </summary>
        /// <param name="finishedCallback"></param>
        public override void DownloadMsiInstaller(Action<string> finishedCallback)
        {
            string downloadedFilename = "";
            try
            {
                string remoteFilename = launcherConfig.MsiFullDownloadFilename;
                // The installer is copied to the user's downloads folder under the configured MSI
                // name, not to LocalAppFolder.
                downloadedFilename = Path.Combine(fileSystemManager.LocalUserDownloadsFolder, launcherConfig.MsiFileName);
                if (!CopyFileBuffered(remoteFilename, downloadedFilename))
                {
                    downloadedFilename = "";
                }
            }
            catch (Exception ex)
            {
                downloadedFilename = "";

                Log.Error("Exception caught on downloading remote patch file.", null, null, null, ex);
            }
            finally
            {
                finishedCallback.Invoke(downloadedFilename);
            }
        }

        private bool CopyFileBuffered(string sourceFile, string destinationFile)
        {
            byte[] buffer = new byte[1024 * 1024]; // 1MB buffer
            // The destination is deleted first because FileMode.CreateNew below throws when the
            // file already exists.
            DeleteDestinationFile(destinationFile, false);

            Log.Info($"Accessing remote file.");
            bool doCancel = false;
            double percent = 0;
            using (FileStream sourceFileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                Log.Info($"Creating local file.");
                // The length is held as a double so the percentage is computed in floating point;
                // a 3,145,728-byte file copied in three 1 MB chunks reports 33, 66 and 100, since
                // the cast truncates.
                double bytesCount = sourceFileStream.Length;

                using(FileStream destinationFileStream = new FileStream(destinationFile, FileMode.CreateNew, FileAccess.Write))
                {
                    double bytesRead = 0;
                    int bytes = 0;
                    // An empty source skips the loop, so percent stays 0 and no division by a zero
                    // length takes place.
                    while ((bytes = sourceFileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        bytesRead += bytes;
                        percent = bytesRead * 100 / bytesCount;
                        destinationFileStream.Write(buffer, 0, bytes);
                        ProgressEventArgs e = new ProgressEventArgs((int)percent);
                        OnLongRunningProgress(e);
                        // Handlers cancel by setting Cancel on the args they received; the check
                        // follows the write, so the chunk just reported is already on disk.
                        if (e.Cancel)
                        {
                            Log.Warn("User cancelled file copy.");
                            doCancel = true;
                            break;
                        }
                    }
                }
                // Runs after the inner using has closed the destination stream, so the partial
                // file can be deleted; a failure there is logged and does not stop the final
                // report.
                if (doCancel)
                {
                    try
                    {
                        DeleteDestinationFile(destinationFile, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Exception caught during cancellation of file copy.", null, null, null, ex);
                    }
                }
            }
            LongRunningProcessWasCancelled = doCancel;
            // The final event repeats the last percentage with Cancel set to the outcome, so
            // listeners learn whether the copy ended by cancellation.
            ProgressEventArgs eventArg = new ProgressEventArgs((int)percent);
            eventArg.Cancel = doCancel;
            OnLongRunningProgress(eventArg);
            return !doCancel;

        }

        /// <summary>
        /// Nothing to release here; the buffer and streams are local to each copy.
        /// </summary>
        protected override void DoDispose()
        {
        }
    }
}
