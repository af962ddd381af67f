/*
 * Creates the dialog view model for adding members to a group chat. It lists every contact from
 * the chat service and marks those not yet in the chat.
 */
using System.Collections.Immutable;

using Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Screens.Dialogs;


namespace Velrovo.IXNERO.ChatBase.UI.Factories.ViewModelFactories;

public class GroupDialogViewModelFactory(IChatService chatService, IPartnerAvatarStatusViewModelFactory partnerAvatarFactory) : INewGroupDialogViewModelFactory
{
    private readonly IChatService _chatService = chatService ?? throw new ArgumentNullException(nameof(chatService));
    private readonly IPartnerAvatarStatusViewModelFactory _partnerAvatarFactory = partnerAvatarFactory ?? throw new ArgumentNullException(nameof(partnerAvatarFactory));

    #region Implementation of INewGroupDialogViewModelFactory

    public INewGroupDialogViewModel CreateNewGroupDialogViewModel(string chatId, IImmutableList<string> currentMembers)
    {
        // Deferred Select: avatar view models are created again each time the contacts are
        // enumerated.
        var contacts = _chatService.GetAllContacts().Select(x =>
        {
            return new ChatDetailDataContext
            {
                DisplayName = x.DisplayName,
                ExternalId = x.Id,
                GroupName = x.GroupName,
                IsNotPartOf = !currentMembers.Contains(x.Id),
                PhoneNumber = x.PhoneNumber,
                PartnerAvatarStatusViewModel = _partnerAvatarFactory.CreatePartnerAvatarStatusViewModel(x.Id)
            };
        });

        return new NewGroupDialogViewModel(contacts)
        {
            ThemePath = UIBootstrapper.ChatUISettings.ThemePath,
        };
    }

    #endregion

}
