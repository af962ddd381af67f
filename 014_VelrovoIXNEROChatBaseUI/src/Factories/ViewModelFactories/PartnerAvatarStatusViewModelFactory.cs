/*
 * Builds avatar-with-presence view models for chat partners. It combines a presence context, an
 * optimized photo from the photo service, the external delegates and the event aggregator. The
 * presence source depends on whether an external presence delegate is set.
 */
using Velrovo.IXNERO.ChatBase.Abstractions;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Utilities;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Screens.Controls;
using Velrovo.IXNERO.Events;


namespace Velrovo.IXNERO.ChatBase.UI.Factories.ViewModelFactories;

public class PartnerAvatarStatusViewModelFactory(
    IPresenceService presenceService,
    IPhotoService photoService,
    IExternalDelegates externalDelegates,
    IEventAggregator eventAggregator)
    : IPartnerAvatarStatusViewModelFactory
{
    private readonly IPresenceService _presenceService = presenceService ?? throw new ArgumentNullException(nameof(presenceService));
    private readonly IPhotoService _photoService = photoService ?? throw new ArgumentNullException(nameof(photoService));
    private readonly IExternalDelegates _externalDelegates = externalDelegates ?? throw new ArgumentNullException(nameof(externalDelegates));
    private readonly IEventAggregator _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

    public IPartnerAvatarStatusViewModel CreatePartnerAvatarStatusViewModel(string chatId)
    {
        // An empty id throws here, so a partner with an empty ExternalId fails in the batch method
        // too.
        ArgumentException.ThrowIfNullOrEmpty(chatId);

        PresenceDataContext presence;
        // When an external presence delegate exists, the presence includes a status message;
        // otherwise only the state is used.
        if(_externalDelegates.GetExternalPresence != null)
        {
            var state = _presenceService.GetPresence(chatId);
            var statusMessage = _presenceService.GetStatusMessage(chatId);
            presence = PresenceDataContext.CreatePresence(state, statusMessage);
            
        }
        else
        {
            presence = PresenceDataContext.CreatePresence(_presenceService.GetPresenceState(chatId));
        }
        var photo = _photoService.GetImageOptimized(chatId);

        var avatar = new AvatarDataContext
        {
            Avatar = photo
        };

        var viewModel = new PartnerAvatarStatusViewModel(chatId, avatar, presence, _externalDelegates, _eventAggregator);
        return viewModel;
    }
    /// <summary>
    /// Because this is an iterator, the null check runs only when enumeration begins, not when the
    /// method is called. The view models are created one by one as the sequence is enumerated.
    /// </summary>
    public IEnumerable<IPartnerAvatarStatusViewModel> CreatePartnerAvatarStatusViewModels(IEnumerable<ChatPartnerModel> partners)
    {
        ArgumentNullException.ThrowIfNull(partners);

        foreach (var partner in partners)
        {
            yield return CreatePartnerAvatarStatusViewModel(partner.ExternalId);
        }
    }
}
