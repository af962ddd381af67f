using System;
using System.Collections.Generic;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// Collects the errors of this run for the error mail and hands the ones to show to the windows.
/// </summary>
public class ErrorReporter
{
    private static readonly Lazy<ErrorReporter> instance = new(() => new ErrorReporter());
    private readonly List<string> errors = [];

    public static ErrorReporter Instance => instance.Value;

    /// <summary>
    /// Raised for every error that is to be shown to the user.
    /// </summary>
    public event ItemEventHandler<string> ShowErrorMessage;

    public void ReportError(string message, bool showMessage = true)
    {
        Log.Warn($"Error reported: {message}", tag: Tag.UserInterface);
        lock (errors)
        {
            errors.Add($"{DateTime.Now:yyyy-MM-dd HH:mm:ss}: {message}");
        }
        if (showMessage)
        {
            ShowErrorMessage?.Invoke(this, new ItemEventArgs<string>(message));
        }
    }

    /// <summary>
    /// The errors reported so far, one a line with their time.
    /// </summary>
    public string GetErrorList()
    {
        lock (errors)
        {
            return string.Join("\r\n", errors);
        }
    }
}
