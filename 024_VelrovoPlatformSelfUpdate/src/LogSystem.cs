/*
 * Attaches one file appender at Info level to the shared Log instance for installer logging, and
 * detaches and disposes it on Shutdown. Every access to the appender is serialized on one lock.
 */
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Logging;

namespace Velrovo.Platform.SelfUpdate
{
    internal static class LogSystem
    {
		public static readonly string FILENAME = "_install.log";
        private static readonly object locker = new object();

        private static SingleFileAppender appender = null;
        private static string logfilename = "";

        public static void Initialize(string filename)
        {
			logfilename = filename;
            CreateAppender(Level.Info);
            StartLogger();
        }

        private static void CreateAppender(Level level)
        {
            lock (locker)
            {
                try
                {
                    // Only the first successful call creates the appender; a creation failure is
                    // swallowed, leaving it null, so StartLogger adds nothing and logging goes on
                    // without the file.
                    if (appender == null)
                    {
                        appender = new SingleFileAppender(logfilename, true) { Level = level };
                    }
                }
                catch { }
            }
        }

        private static void StartLogger()
        {
            lock (locker)
            {
                if (appender != null)
                {
                    Log.Instance.AddAppender(appender);
                }
            }
        }

        public static void Shutdown()
        {
            lock (locker)
            {
                if (appender != null)
                {
                    Log.Instance.RemoveAppender(appender);
                    appender.Dispose();
                    // Clearing the field lets a later Initialize create a fresh appender.
                    appender = null;
                }
            }
        }
    }
}
