using System.Windows.Input;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;

/// <summary>
/// Runs an action; without a canExecute function the command is always enabled.
/// </summary>
public class RelayCommand(Action execute, Func<bool>? canExecute = null) : IRelayCommand
{
    private readonly Action _execute = execute ?? throw new ArgumentNullException(nameof(execute));

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => canExecute?.Invoke() ?? true;

    public void Execute(object? parameter) => _execute();

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

/// <summary>
/// Runs an action with the command parameter cast to T.
/// </summary>
public class RelayCommand<T>(Action<T> execute, Func<T, bool>? canExecute = null) : IRelayCommand
{
    private readonly Action<T> _execute = execute ?? throw new ArgumentNullException(nameof(execute));

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => canExecute?.Invoke((T)parameter!) ?? true;

    public void Execute(object? parameter) => _execute((T)parameter!);

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}
