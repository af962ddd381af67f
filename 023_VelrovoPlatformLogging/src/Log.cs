using System.Runtime.CompilerServices;

namespace Velrovo.Platform.Logging
{
    /// <summary>
	/// <para>
	/// Static logging class used to easily access the global logger.
	/// No configuration required.
    /// You are free to add or remove appenders.
    /// </para>
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// The logger is created on first access, and Lazy's default mode makes creation
		/// thread-safe so every caller shares one instance.
		/// </summary>
		public static Logger Instance => instance.Value;

	    /// <summary>
	    /// Logger is built with its parameterless constructor and starts with no appenders, so
	    /// nothing is written until one is added.
	    /// </summary>
	    private static readonly System.Lazy<Logger> instance = new System.Lazy<Logger>();
        
        /// <summary>
        /// Use this to log debug messages.
        /// These are used for detailed troubleshooting.
        /// The messages will usually have a high degree of detail and may have a short lifetime in the log files.
        /// </summary>
        /// <param name="message">logging message</param>
        /// <param name="context">context</param>
        /// <param name="tag">tag</param>
        /// <param name="errorCode">errorCode (if available, otherwise null)</param>
        /// <param name="exception">exception that was thrown (if available, otherwise null)</param>
        /// <param name="sourceMemberName">name of member where LogDebug was called from</param>
        /// <param name="sourceFilePath">path to the file where LogDebug was called from</param>
        /// <param name="sourceLineNumber">line number where LogDebug was called from</param>
		public static void Debug(string message,
                                IContext context = null,
								object tag = null,
								string errorCode = null,
                                System.Exception exception = null,
                                [CallerMemberName] string sourceMemberName = "",
                                [CallerFilePath] string sourceFilePath = "",
                                [CallerLineNumber] int sourceLineNumber = 0)
		{
			// The caller information arguments are forwarded unchanged, so the recorded source
			// points at the code that called Log.Debug, not at this wrapper.
			Instance.Log(Level.Debug, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		/// <summary>
        /// Use this to log info messages.
        /// These should be used to provide a separation between steps in order to quickly locate more relevant information when performing troubleshooting.
        /// </summary>
        /// <param name="message">logging message</param>
        /// <param name="context">context</param>
        /// <param name="tag">tag</param>
        /// <param name="errorCode">errorCode (if available, otherwise null)</param>
        /// <param name="exception">exception that was thrown (if available, otherwise null)</param>
        /// <param name="sourceMemberName">name of member where LogDebug was called from</param>
        /// <param name="sourceFilePath">path to the file where LogDebug was called from</param>
        /// <param name="sourceLineNumber">line number where LogDebug was called from</param>
		public static void Info(string message,
                                IContext context = null,
                                object tag = null,
                                string errorCode = null,
                                System.Exception exception = null,
                                [CallerMemberName] string sourceMemberName = "",
                                [CallerFilePath] string sourceFilePath = "",
                                [CallerLineNumber] int sourceLineNumber = 0)
		{
			// As with Debug, passing the caller values on explicitly keeps the recorded member,
			// file and line those of the original caller.
			Instance.Log(Level.Info, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}
		
		/// <summary>
        /// Use this to log warnings.
        /// The operation can proceed without problems and without critical loss of data, but attention is required.
        /// </summary>
        /// <param name="message">logging message</param>
        /// <param name="context">context</param>
        /// <param name="tag">tag</param>
        /// <param name="errorCode">errorCode (if available, otherwise null)</param>
        /// <param name="exception">exception that was thrown (if available, otherwise null)</param>
        /// <param name="sourceMemberName">name of member where LogDebug was called from</param>
        /// <param name="sourceFilePath">path to the file where LogDebug was called from</param>
        /// <param name="sourceLineNumber">line number where LogDebug was called from</param>
		public static void Warn(string message,
                                IContext context = null,
                                object tag = null,
                                string errorCode = null,
                                System.Exception exception = null,
                                [CallerMemberName] string sourceMemberName = "",
                                [CallerFilePath] string sourceFilePath = "",
                                [CallerLineNumber] int sourceLineNumber = 0)
		{
			// The level is fixed here; any tag, context, error code and exception go through to
			// Logger.Log unchanged.
			Instance.Log(Level.Warn, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		/// <summary>
        /// Use this to log functional errors.
        /// The operation or function cannot proceed without loss of data or leaving the system in an undefined state.
        /// </summary>
        /// <param name="message">logging message</param>
        /// <param name="context">context</param>
        /// <param name="tag">tag</param>
        /// <param name="errorCode">errorCode (if available, otherwise null)</param>
        /// <param name="exception">exception that was thrown (if available, otherwise null)</param>
        /// <param name="sourceMemberName">name of member where LogDebug was called from</param>
        /// <param name="sourceFilePath">path to the file where LogDebug was called from</param>
        /// <param name="sourceLineNumber">line number where LogDebug was called from</param>
		public static void Error(string message,
                                IContext context = null,
                                object tag = null,
                                string errorCode = null,
                                System.Exception exception = null,
                                [CallerMemberName] string sourceMemberName = "",
                                [CallerFilePath] string sourceFilePath = "",
                                [CallerLineNumber] int sourceLineNumber = 0)
		{
			// The exception is only stored on the event; formatting, including the inner exception
			// chain, is left to each appender's layout.
			Instance.Log(Level.Error, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		/// <summary>
        /// Use this to log errors where the process cannot continue.
        /// </summary>
        /// <param name="message">logging message</param>
        /// <param name="context">context</param>
        /// <param name="tag">tag</param>
        /// <param name="errorCode">errorCode (if available, otherwise null)</param>
        /// <param name="exception">exception that was thrown (if available, otherwise null)</param>
        /// <param name="sourceMemberName">name of member where LogDebug was called from</param>
        /// <param name="sourceFilePath">path to the file where LogDebug was called from</param>
        /// <param name="sourceLineNumber">line number where LogDebug was called from</param>
		public static void Fatal(string message,
                                IContext context = null,
                                object tag = null,
                                string errorCode = null,
                                System.Exception exception = null,
                                [CallerMemberName] string sourceMemberName = "",
                                [CallerFilePath] string sourceFilePath = "",
                                [CallerLineNumber] int sourceLineNumber = 0)
		{
			// Fatal only sets the level of the message and does not end the process; whatever
			// follows is up to the caller.
			Instance.Log(Level.Fatal, message, context, tag, errorCode, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		// The forms below serve callers that give a UniConnect tag in the context position
		// (also named logTag), an exception in the context position (also named ex, with a tag named after it), or the
		// calling method by name.

		public static void Debug(string message, UniConnect.Logging.Tag logTag, System.Exception exception = null,
								[CallerMemberName] string sourceMemberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			Instance.Log(Level.Debug, message, null, logTag, null, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		public static void Info(string message, UniConnect.Logging.Tag logTag, System.Exception exception = null,
								[CallerMemberName] string sourceMemberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			Instance.Log(Level.Info, message, null, logTag, null, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		public static void Warn(string message, UniConnect.Logging.Tag logTag, System.Exception exception = null,
								[CallerMemberName] string sourceMemberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			Instance.Log(Level.Warn, message, null, logTag, null, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		public static void Error(string message, UniConnect.Logging.Tag logTag, System.Exception exception = null,
								[CallerMemberName] string sourceMemberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			Instance.Log(Level.Error, message, null, logTag, null, exception, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		public static void Debug(string message, System.Exception ex,
								[CallerMemberName] string sourceMemberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0,
								object tag = null)
		{
			Instance.Log(Level.Debug, message, null, tag, null, ex, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		public static void Error(string message, System.Exception ex,
								[CallerMemberName] string sourceMemberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0,
								object tag = null)
		{
			Instance.Log(Level.Error, message, null, tag, null, ex, sourceMemberName, sourceFilePath, sourceLineNumber);
		}

		public static void Error(string message, System.Exception exception, object tag, string method,
								[CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			Instance.Log(Level.Error, message, null, tag, null, exception, method, sourceFilePath, sourceLineNumber);
		}
	}
}
