using System.Windows.Input;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;

/// <summary>
/// A command whose CanExecute can be re-queried by the view model.
/// </summary>
public interface IRelayCommand : ICommand
{
    void RaiseCanExecuteChanged();
}
