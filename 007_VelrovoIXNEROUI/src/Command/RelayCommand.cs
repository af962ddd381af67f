using System;

namespace Velrovo.IXNERO.UI.Command;

/// <summary>
/// The client's command: the chat UI's relay command (same shape), under the name the view models
/// use.
/// </summary>
public class RelayCommand(Action execute, Func<bool> canExecute = null)
    : Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure.RelayCommand(execute, canExecute);

/// <summary>
/// Runs an action with the command parameter cast to T.
/// </summary>
public class RelayCommand<T>(Action<T> execute, Func<T, bool> canExecute = null)
    : Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure.RelayCommand<T>(execute, canExecute);
