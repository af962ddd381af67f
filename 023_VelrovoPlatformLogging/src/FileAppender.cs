/*
 * Writes log lines to a size-limited file, rotates it through numbered files in a working
 * directory, and keeps earlier runs in timestamped backup directories. On construction the
 * appender resolves both directories against the executable folder, moves any log files left by a
 * previous run into a new backup directory, prunes old backups and opens prefix.log. Each appended
 * event is written and flushed, then RotateLogsIfNecessary checks the file size. The first
 * rotation turns prefix.log into prefix-start.log, and later rotations shift numbered files up
 * through ShiftLogs. The rotation state is held in numFiles and startFileCreated.
 */
using System;
using System.IO;
using System.Linq;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Logging
{
    public class FileAppender : AppenderBase, IDisposable
    {
        #region Constructors

        public FileAppender(FileAppenderConfiguration config)
            : this(config, new DefaultLayout())
        {
        }
        
        public FileAppender(FileAppenderConfiguration config, ILayout layout)
        {
            Configuration = config;
            this.layout = layout;

            workingDirectory = config.WorkingDirectory;
            backupDirectory = config.BackupDirectory;

            string exeFolder = App.Assemblies.Exe.Folder;
            if (!Path.IsPathRooted(workingDirectory))
            {
                workingDirectory = Path.Combine(exeFolder, workingDirectory);
            }

            if (!Path.IsPathRooted(backupDirectory))
            {
                backupDirectory = Path.Combine(exeFolder, backupDirectory);
            }

            // The start file, for example app-start.log for prefix "app", holds the beginning of a
            // run and is never shifted.
            logStartFile = Path.Combine(workingDirectory, config.LogFilePrefix + logFileDelimiter + logStartFileSuffix + logFileExtension);
            Directory.CreateDirectory(workingDirectory);
            Directory.CreateDirectory(backupDirectory);


            // Leftover files must be moved before the new writer opens prefix.log, because
            // StreamWriter(path) would overwrite the previous run's current file.
            if (!IsWorkingDirEmpty()) // backup logs which are still in the working dir
            {
                MoveLogsToBackupDir();
            }

            // Runs after the new backup directory is created, so that directory counts toward
            // MaxBackupCount.
            RemoveOldBackups();

            currentStream = new StreamWriter(CreateLogFileName(0));
        }

        #endregion

        #region Properties
        
        public FileAppenderConfiguration Configuration { get; private set; }

        /// <summary>Gets a value indicating whether this logger can snapshot; always `false`.</summary>
        public override bool CanSnapshot => false;

        #endregion

        #region Private properties

        private int numFiles = 1;
        private readonly string workingDirectory;
        private readonly string backupDirectory;
        private readonly string logStartFile;
        private readonly ILayout layout;
        private bool startFileCreated = false;
        private StreamWriter currentStream;
        

        #endregion

        #region Remove old backups

        private void RemoveOldBackups()
        {
            // Backup names end in a yyyyMMdd-HHmmssfff timestamp, so sorting descending puts the
            // newest first and everything from index MaxBackupCount on is deleted recursively;
            // with MaxBackupCount 3 and five backups, the two oldest go.
            string[] oldLogs = Directory.GetDirectories(backupDirectory).Where(x => IsBackup(x)).OrderByDescending(x => x).ToArray();

            for (int i = Configuration.MaxBackupCount; i < oldLogs.Count(); i++)
            {
                Directory.Delete(oldLogs[i], true);
            }
        }

        #endregion

        #region Creating backups

        /// <summary>
        /// Moves all files from the working directory into a new directory in the backup dir.
        /// It first renames the current log file to the "start" file: ~/prefix-start.log, or, if that file
        /// already exists, to ~/prefix-00.log.
        /// </summary>
        private void MoveLogsToBackupDir()
        {
            {
                // prefix.log becomes the start file if the run never rotated; otherwise it becomes
                // prefix-00.log, ahead of the older prefix-01.log and above.
                var currentFile = CreateLogFileName(0, false);

                if (File.Exists(currentFile))
                {
                    if (File.Exists(logStartFile))
                    {
                        File.Move(currentFile, CreateLogFileName(0, true));
                    }
                    else
                    {
                        File.Move(currentFile, logStartFile);
                    }
                }
            }

            {
                string backupDir = Path.Combine(backupDirectory, CreateBackupName());
                Directory.CreateDirectory(backupDir);

                // Every file passing IsLogFile is moved, including the start file and the numbered
                // files; other files stay in the working directory.
                foreach (string f in Directory.GetFiles(workingDirectory))
                {
                    if (IsLogFile(f))
                    {
                        File.Move(f, Path.Combine(backupDir, Path.GetFileName(f)));
                    }
                }
            }
        }

        private string CreateBackupName()
        {
            return Configuration.LogFilePrefix + backupDirDelimiter + DateTime.Now.ToString("yyyyMMdd-HHmmssfff");
        }

        /// <summary>
        /// Index 0 without appendNumber gives the live file prefix.log; otherwise the index is
        /// zero-padded to two digits, so index 3 gives prefix-03.log and index 0 with appendNumber
        /// gives prefix-00.log.
        /// </summary>
        private string CreateLogFileName(int index, bool appendNumber = false)
        {
            string dir = workingDirectory;

            string file = dir;

            file = Path.Combine(file, Configuration.LogFilePrefix);

            if (index > 0 | appendNumber)
            {
                file += logFileDelimiter;
                file += index.ToString("D" + maxFileIndexLength);

            }

            file += logFileExtension;

            return file;
        }

        #endregion

        #region Check Working Dir

        private bool IsWorkingDirEmpty()
        {
            foreach (string f in Directory.GetFiles(workingDirectory))
            {
                if (IsLogFile(f))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsLogFile(string path)
        {
            // Both tests must hold, so prefix-start.log and prefix-NN.log also count as log files.
            return (Path.GetExtension(path) == logFileExtension) && (Path.GetFileName(path).StartsWith(Configuration.LogFilePrefix));
        }

        private bool IsBackup(string path)
        {
            return ((File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory)
                && (Path.GetFileName(path).StartsWith(Configuration.LogFilePrefix));
        }

        #endregion

        #region Rotate

        private void RotateLogsIfNecessary()
        {
            // The check runs after writing, so a file can exceed the limit by up to one line;
            // Length is current because AppendFilteredEvent flushes first.
            if (currentStream.BaseStream.Length >= Configuration.MaxFileSizeInBytes)
            {
                currentStream.Close();

                // The first rotation of a run keeps its beginning as prefix-start.log; only later
                // rotations shift numbered files.
                if (!startFileCreated)
                {
                    startFileCreated = true;
                    File.Move(CreateLogFileName(0, false), logStartFile);
                }
                else
                {
                    ShiftLogs();
                }

                currentStream = new StreamWriter(CreateLogFileName(0));
            }
        }

        private void ShiftLogs()
        {
            // Files move from the highest index down so no move lands on an existing file, and the
            // file at index MaxFileCount-2 is deleted instead. With MaxFileCount 4, the first
            // shift moves prefix.log to -01 (numFiles 2). The second moves -01 to -02 and
            // prefix.log to -01 (numFiles 3). The third deletes -02, then moves as before, leaving
            // four files.
            int max = Configuration.MaxFileCount - 2;

            for (int i = numFiles - 1; i >= 0; i--)
            {
                if (i == max)
                {
                    File.Delete(CreateLogFileName(i));
                }
                else
                {
                    File.Move(CreateLogFileName(i), CreateLogFileName(i + 1));
                }
            }

            // numFiles counts the live file plus the numbered files and stops at MaxFileCount-1,
            // with the start file making up the total.
            if (numFiles < Configuration.MaxFileCount - 1)
            {
                numFiles++;
            }
        }

        #endregion

        #region Append

        protected override void AppendFilteredEvent(LoggingEvent loggingEvent)
        {
            if (layout != null)
            {
                // The appender's own Level is passed to the layout together with the event.
                currentStream.WriteLine(layout.Format(Level, loggingEvent));
            }
            else
            {
                currentStream.WriteLine(loggingEvent.Message);
            }

            currentStream.Flush();
            RotateLogsIfNecessary();
        }

        #endregion

        #region IDisposable Support

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    currentStream.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Private constants

        private const string logFileDelimiter = "-";
        private const string backupDirDelimiter = "_";
        private const string logStartFileSuffix = "start";
        private const string logFileExtension = ".log";
        private const int maxFileIndexLength = 2;

        #endregion
    }
}
