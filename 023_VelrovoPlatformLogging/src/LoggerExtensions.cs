/*
 * Gives any ILogger five level-named shortcuts, each fixing the level and passing every other
 * argument through to ILogger.Log unchanged. The caller attributes are filled in where these
 * methods are called, so the member name, file and line recorded are those of the code calling
 * Debug or Error, not of this class.
 */
using System;
using System.Runtime.CompilerServices;

namespace Velrovo.Platform.Logging
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Debug (0) is the lowest real level; an AppenderBase appender left at its default Level
        /// still accepts it.
        /// </summary>
        public static void Debug(this ILogger logger,
							    string message,
                                IContext context = null,
                                object tag = null,
								string errorCode = null,
								Exception exception = null,
								[CallerMemberName] string sourceMemberName = "",
								[CallerFilePath] string sourceFilePath = "",
								[CallerLineNumber] int sourceLineNumber = 0)
		{
			// The caller values are forwarded explicitly rather than left to any defaults Log
			// declares.
			logger.Log(Level.Debug, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		public static void Info(this ILogger logger,
							    string message,
                                IContext context = null,
                                object tag = null,
								string errorCode = null,
								Exception exception = null,
								[CallerMemberName] string sourceMemberName = "",
								[CallerFilePath] string sourceFilePath = "",
								[CallerLineNumber] int sourceLineNumber = 0)
		{
			logger.Log(Level.Info, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}
		
		public static void Warn(this ILogger logger,
							    string message,
                                IContext context = null,
                                object tag = null,
								string errorCode = null,
								Exception exception = null,
								[CallerMemberName] string sourceMemberName = "",
								[CallerFilePath] string sourceFilePath = "",
								[CallerLineNumber] int sourceLineNumber = 0)
		{
			logger.Log(Level.Warn, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		public static void Error(this ILogger logger,
							    string message,
                                IContext context = null,
                                object tag = null,
								string errorCode = null,
								Exception exception = null,
								[CallerMemberName] string sourceMemberName = "",
								[CallerFilePath] string sourceFilePath = "",
								[CallerLineNumber] int sourceLineNumber = 0)
		{
			// With an exception argument, an appender using DefaultLayout appends its formatted
			// text, inner exceptions included, as extra prefixed lines.
			logger.Log(Level.Error, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		public static void Fatal(this ILogger logger,
							    string message,
                                IContext context = null,
                                object tag = null,
								string errorCode = null,
								Exception exception = null,
								[CallerMemberName] string sourceMemberName = "",
								[CallerFilePath] string sourceFilePath = "",
								[CallerLineNumber] int sourceLineNumber = 0)
		{
			// Fatal (4) is the highest level, so it passes any appender filter set at or below
			// Fatal.
			logger.Log(Level.Fatal, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}
    }
}
