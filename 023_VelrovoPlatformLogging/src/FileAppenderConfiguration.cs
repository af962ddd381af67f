namespace Velrovo.Platform.Logging
{
    /// <summary>
    /// WorkingDirectory has no default; the size default is 10 MiB (10 * 1024 * 1024 = 10485760
    /// bytes).
    /// </summary>
    public class FileAppenderConfiguration
    {
        public string WorkingDirectory { get; set; }
        /// <summary>
        /// <para>
        /// Contains all previous log files, which will be backed up when a new log file is created.
        /// However, only the 10 newest backups are kept.
        /// When null, backup is deactivated.
        /// </para>
        /// </summary>
        public string BackupDirectory { get; set; }
        public string LogFilePrefix { get; set; } = "Log";
        public long MaxFileSizeInBytes { get; set; } = 10 * 1024 * 1024;
        public int MaxFileCount { get; set; } = 10;
        public int MaxBackupCount { get; set; } = 10;
    }
}
