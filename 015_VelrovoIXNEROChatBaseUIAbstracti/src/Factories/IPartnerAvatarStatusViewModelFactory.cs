using Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;

public interface IPartnerAvatarStatusViewModelFactory
{
    IPartnerAvatarStatusViewModel CreatePartnerAvatarStatusViewModel(string chatId);
    IEnumerable<IPartnerAvatarStatusViewModel> CreatePartnerAvatarStatusViewModels(IEnumerable<ChatPartnerModel> partners);
}
