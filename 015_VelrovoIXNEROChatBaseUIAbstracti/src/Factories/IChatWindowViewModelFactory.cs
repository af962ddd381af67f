using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;

public interface IChatWindowViewModelFactory
{
    IChatWindowViewModel CreateChatWindowViewModel(string chatId);
}
