using System.Windows.Media;
using Velrovo.IXNERO.ChatBase.Abstractions.Events;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// One partner in a chat window's partner list; its status text follows the status events until
/// unloaded.
/// </summary>
public class ChatPartnerDataContext : BaseViewModel, IChatPartnerDataContext, IViewModelUnload
{
    private readonly IEventAggregator _eventAggregator;
    private string _partnerDisplayName;
    private string _partnerStatus;
    private Brush _partnerColor;
    private IPartnerAvatarStatusViewModel _partnerAvatarStatusViewModel;
    private bool _isAnimating;

    public ChatPartnerDataContext(string externalId, IExternalDelegates externalDelegates, IEventAggregator eventAggregator)
    {
        ExternalId = externalId;
        _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        _partnerStatus = externalDelegates?.GetStatusMessage?.Invoke(externalId);
        _eventAggregator.GetEvent<StatusMessageChanged>().Subscribe(OnStatusMessageChanged);
    }

    public string ExternalId { get; }

    public string PartnerDisplayName
    {
        get => _partnerDisplayName;
        set => SetProperty(ref _partnerDisplayName, value);
    }

    public string PartnerStatus
    {
        get => _partnerStatus;
        set => SetProperty(ref _partnerStatus, value);
    }

    public Brush PartnerColor
    {
        get => _partnerColor;
        set => SetProperty(ref _partnerColor, value);
    }

    public IPartnerAvatarStatusViewModel PartnerAvatarStatusViewModel
    {
        get => _partnerAvatarStatusViewModel;
        set => SetProperty(ref _partnerAvatarStatusViewModel, value);
    }

    public bool IsAnimating
    {
        get => _isAnimating;
        set => SetProperty(ref _isAnimating, value);
    }

    public void Unload()
    {
        _eventAggregator.GetEvent<StatusMessageChanged>().Unsubscribe(OnStatusMessageChanged);
        (PartnerAvatarStatusViewModel as IViewModelUnload)?.Unload();
    }

    private void OnStatusMessageChanged(StatusMessageEventArgs args)
    {
        if (args.Id == ExternalId)
        {
            PartnerStatus = args.Message;
        }
    }
}
