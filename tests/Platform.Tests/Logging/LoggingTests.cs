using System;
using System.IO;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Xunit;

namespace Platform.Tests.Logging
{
    public class LoggingTests
    {
        [Fact]
        public void LinesReachEveryAppenderWithLevelsAndLayout()
        {
            string dir = Path.Combine(Path.GetTempPath(), "logtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var logger = new Logger();
            var console = new StringWriter();
            TextWriter oldOut = Console.Out;
            Console.SetOut(console);
            var single = new SingleFileAppender(Path.Combine(dir, "single.log")) { Level = Level.Warn };
            var file = new FileAppender(new FileAppenderConfiguration { WorkingDirectory = Path.Combine(dir, "work"), BackupDirectory = Path.Combine(dir, "backup"), LogFilePrefix = "app" });
            var asyncTarget = new SingleFileAppender(Path.Combine(dir, "async.log"));
            var async = new AsyncAppender(asyncTarget) { Synchronous = true };
            try
            {
                logger.AddAppender(new ConsoleAppender());
                logger.AddAppender(single);
                logger.AddAppender(file);
                logger.AddAppender(async);

                logger.Log(Level.Info, "first line", tag: Tag.Crown);
                logger.Log(Level.Error, "broken", exception: new InvalidOperationException("inner text"));
            }
            finally
            {
                Console.SetOut(oldOut);
                file.Dispose();
                async.Dispose();
                single.Dispose();
                asyncTarget.Dispose();
            }

            string consoleText = console.ToString();
            Assert.Contains(" I [Crown] first line", consoleText);
            Assert.Contains(" E broken", consoleText);
            Assert.Contains("System.InvalidOperationException: inner text", consoleText);

            string singleText = File.ReadAllText(Path.Combine(dir, "single.log"));
            Assert.DoesNotContain("first line", singleText);
            Assert.Contains(" E broken", singleText);

            string fileText = string.Concat(Directory.GetFiles(Path.Combine(dir, "work")).Select(File.ReadAllText));
            Assert.Contains("first line", fileText);
            Assert.Contains("broken", fileText);

            string asyncText = File.ReadAllText(Path.Combine(dir, "async.log"));
            Assert.Contains(" I [Crown] first line", asyncText);
            Assert.Contains(" E broken", asyncText);
        }

        [Fact]
        public void FailingAppenderIsSwitchedOffAndReported()
        {
            var logger = new Logger();
            var failing = new SingleFileAppender(Path.Combine(Path.GetTempPath(), "closed-" + Guid.NewGuid().ToString("N") + ".log"));
            failing.Dispose();
            logger.AddAppender(failing);

            logger.Log(Level.Info, "to a closed file");
            Assert.IsType<ObjectDisposedException>(logger.GetLastException(failing));

            logger.ResetLastException(failing);
            Assert.Null(logger.GetLastException(failing));
        }
    }
}
