/*
 * Extracts a downloaded patch archive into the local application folder, reporting per-entry
 * progress and stopping on request. Unzip first clears the update folder, then extracts each entry
 * in archive order. Before writing, every entry path is checked so it cannot leave the application
 * folder. The outcome is signalled only through events: Cancelled when a progress listener sets
 * Cancel, otherwise Completed. Completed is raised on success, on failure and when the zip file is
 * missing, so callers must check EncounteredError to tell failure from success.
 */
using System;
using System.IO;
using System.IO.Compression;

using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate.ConfigFiles;

namespace Velrovo.Platform.SelfUpdate
{
    internal class Unzipper
    {
        /// <summary>
        /// Path of the archive to extract; FileExists treats null or empty as missing.
        /// </summary>
        private string localZip;
        private FileSystemManager fm;

        public Unzipper(string localZipFilename, LauncherConfigFile launcherConfig)
        {
            this.localZip = localZipFilename;
            // Used only to resolve the update and application folder paths from the launcher
            // config.
            this.fm = new FileSystemManager(launcherConfig);
        }

        public event UpdateProgressEventHandler Progress;
        protected virtual void OnProgress(UpdateProgressEventArgs e)
        {
            this.Progress?.Invoke(this, e);
        }

        public event EventHandler Cancelled;
        protected virtual void OnCancelled(EventArgs e)
        {
            this.Cancelled?.Invoke(this, e);
        }

        public event EventHandler Completed;
        protected virtual void OnCompleted(EventArgs e)
        {
            this.Completed?.Invoke(this, e);
        }

        /// <summary>
        /// Set only when Unzip catches an exception; stays null after success, cancellation or a
        /// missing file.
        /// </summary>
        public Exception EncounteredError { get; private set; }

        public bool FileExists
        {
            get { return !string.IsNullOrEmpty(this.localZip) && File.Exists(this.localZip); }
        }

        /// <summary>
        /// Runs synchronously on the calling thread, and events fire on that thread.
        /// </summary>
        public void Unzip()
        {
            if (this.FileExists)
            {
                try
                {
                    // clear out local app update folder
                    if (System.IO.Directory.Exists(fm.LocalAppUpdateFolder))
                    {
                        // Recursive delete, so everything under the update folder is removed
                        // before extraction begins.
                        System.IO.Directory.Delete(fm.LocalAppUpdateFolder, true);
                    }
                    
                    Log.Info("Unzipping patch file.");

                    // signal start of unzip operation
                    this.OnProgress(new UpdateProgressEventArgs(UpdateProgressState.UnzippingUpdate, 0, true));

                    bool cancelled = false;

                    // extract zipped file
                    // reference MS docs here: https://msdn.microsoft.com/en-us/library/system.io.compression.zipfile(v=vs.110).aspx

                    using (var archive = ZipFile.OpenRead(this.localZip))
                    {

                        int count = 0;

                        foreach (var entry in archive.Entries)
                        {
                            ++count;

                            // Zip entry names use '/', which is turned into '\' so a directory
                            // entry such as "bin/" ends with a backslash in the destination path.
                            var destination = Path.Combine(this.fm.LocalAppFolder, entry.FullName.Replace(@"/", @"\"));

                            // IsInsideFolder resolves segments such as ".." first, so an entry
                            // like "../x.dll" is rejected. The exception is caught below and
                            // reported through EncounteredError.
                            if (!IsInsideFolder(this.fm.LocalAppFolder, destination))
                            {
                                throw new InvalidDataException($"Zip entry \"{entry.FullName}\" points outside of the application folder.");
                            }

                            var destinationDir = Path.GetDirectoryName(destination);

                            if (!Directory.Exists(destinationDir))
                            {
                                Directory.CreateDirectory(destinationDir);
                            }

                            // A destination that already ends in '\' came from a directory entry.
                            // It is left unchanged, so the comparison below skips extraction and
                            // only the folder is created.
                            string destinationIndicatingDirectory = destination + (destination.EndsWith(@"\") ? @"" : @"\");
                            if (destination != destinationIndicatingDirectory)
                            {     
                                // if we don't test for this, it throws System.UnauthorizedAccessException.
                                // not sure why, but it seems that, when the entry to process is not a file
                                // at all, but just a directory, it tries to overwrite the directory.
                                // so we need to test if the entry ends with "/", and in that case
                                // only create directories, but not extract files.

                                ZipFileExtensions.ExtractToFile(entry, destination, true);
                            }

                            // Percentage of entries processed, truncated toward zero. For example,
                            // 3 of 8 entries gives 37.
                            var percent = (int)((count * 100.0) / archive.Entries.Count);

                            // signal that progress has been made
                            var eventArgs = new UpdateProgressEventArgs(UpdateProgressState.UnzippingUpdate, percent, true);

                            this.OnProgress(eventArgs);

                            // Listeners cancel by setting Cancel during the Progress event. Files
                            // already extracted stay on disk.
                            if (eventArgs.Cancel)
                            {
                                // we were cancelled. set cancelled return flag and leave
                                Log.Warn("User cancelled unzip of patch file.");

                                cancelled = true;
                                break;
                            }
                        }
                    }
                    
                    if (cancelled)
                    {
                        this.OnCancelled(EventArgs.Empty);
                    }
                    else
                    {
                        this.OnCompleted(EventArgs.Empty);
                    }

                }
                catch (Exception ex)
                {
                    this.EncounteredError = ex;
                    // Failures also raise Completed rather than Cancelled; EncounteredError is the
                    // only signal that extraction failed.
                    this.OnCompleted(EventArgs.Empty);
                }
            } 
            else 
            {
                // A missing archive counts as completion with no error.
                this.OnCompleted(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both paths are made absolute and end in a separator before a case-insensitive prefix
        /// test. With base "C:\App", "C:\App\f.dll\" passes, while "C:\AppOther\f\" fails because
        /// the base becomes "C:\App\". An empty base resolves against the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            var separator = Path.DirectorySeparatorChar.ToString();
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!fullBase.EndsWith(separator))
            {
                fullBase += separator;
            }

            // The appended separator lets a path equal to the base folder itself pass the check.
            var fullPath = Path.GetFullPath(path) + separator;
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
