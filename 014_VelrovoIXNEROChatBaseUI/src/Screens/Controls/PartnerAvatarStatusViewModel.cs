using Velrovo.IXNERO.ChatBase.Abstractions.Events;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// Avatar and presence of one contact, kept up to date from the presence events until unloaded.
/// While the host supplies presence, the chat presence is not shown.
/// </summary>
public class PartnerAvatarStatusViewModel : BaseViewModel, IPartnerAvatarStatusViewModel, IViewModelUnload
{
    private readonly string _id;
    private readonly IExternalDelegates _externalDelegates;
    private readonly IEventAggregator _eventAggregator;
    private IAvatarDataContext _avatarDataContext;
    private IPresenceDataContext _presenceDataContext;

    public PartnerAvatarStatusViewModel(string id, IAvatarDataContext avatar, IPresenceDataContext presence,
        IExternalDelegates externalDelegates, IEventAggregator eventAggregator)
    {
        _id = id;
        _avatarDataContext = avatar;
        _presenceDataContext = presence;
        _externalDelegates = externalDelegates ?? throw new ArgumentNullException(nameof(externalDelegates));
        _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

        _eventAggregator.GetEvent<PresenceChanged>().Subscribe(OnPresenceChanged);
        _eventAggregator.GetEvent<ExternalPresenceChanged>().Subscribe(OnExternalPresenceChanged);
        _eventAggregator.GetEvent<StatusMessageChanged>().Subscribe(OnStatusMessageChanged);
    }

    public IAvatarDataContext AvatarDataContext
    {
        get => _avatarDataContext;
        set => SetProperty(ref _avatarDataContext, value);
    }

    public IPresenceDataContext PresenceDataContext
    {
        get => _presenceDataContext;
        set => SetProperty(ref _presenceDataContext, value);
    }

    public void Unload()
    {
        _eventAggregator.GetEvent<PresenceChanged>().Unsubscribe(OnPresenceChanged);
        _eventAggregator.GetEvent<ExternalPresenceChanged>().Unsubscribe(OnExternalPresenceChanged);
        _eventAggregator.GetEvent<StatusMessageChanged>().Unsubscribe(OnStatusMessageChanged);
    }

    private void OnPresenceChanged(ContactPresenceEventArgs args)
    {
        if (args.Id == _id && _externalDelegates.GetExternalPresence == null)
        {
            PresenceDataContext?.SetPresence(args.Available);
        }
    }

    private void OnExternalPresenceChanged(ExternalPresenceEventArgs args)
    {
        if (args.Id == _id)
        {
            PresenceDataContext?.SetExternalPresence(args.State);
        }
    }

    private void OnStatusMessageChanged(StatusMessageEventArgs args)
    {
        if (args.Id == _id && PresenceDataContext != null)
        {
            PresenceDataContext.StatusText = args.Message;
        }
    }
}
