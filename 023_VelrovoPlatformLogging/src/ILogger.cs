using System;
using System.Runtime.CompilerServices;

namespace Velrovo.Platform.Logging
{
    /// <summary>
    /// A logger that hands events to its appenders.
    /// </summary>
    public interface ILogger
    {
        void AddAppender(IAppender appender);

        void RemoveAppender(IAppender appender);

        void ClearAppenders();

        bool AppenderExists(IAppender appender);

        bool AppenderExists(Type appenderType);

        Exception GetLastException(IAppender appender);

        void ResetLastException(IAppender appender);

        void Log(Level level,
                 string message,
                 IContext context = null,
                 object tag = null,
                 string errorCode = null,
                 Exception exception = null,
                 [CallerMemberName] string sourceMemberName = "",
                 [CallerFilePath] string sourceFilePath = "",
                 [CallerLineNumber] int sourceLineNumber = 0);

        void Snapshot(string directory);
    }
}
