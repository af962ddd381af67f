using System.Windows;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Properties;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// One chat in the overview: a click opens its window, delete removes its history after asking,
/// and for a group the user still belongs to it leaves the group first.
/// </summary>
public class ChatOverviewEntryDataContext : BaseViewModel, IChatOverviewEntryDataContext
{
    private readonly IEventAggregator _eventAggregator;
    private string _chatDisplayName;
    private bool _isReadOnly;
    private int _unreadMessagesCount;
    private string _lastEntry;
    private bool _isGroupChat;
    private DateTime _lastEntryTimestamp;
    private IPartnerAvatarStatusViewModel _partnerAvatarStatusViewModel;
    private IEnumerable<IPartnerAvatarStatusViewModel> _partnerAvatarStatusViewModels;

    public ChatOverviewEntryDataContext(string chatId, IEventAggregator eventAggregator)
    {
        ChatId = chatId;
        _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        ChatClicked = new RelayCommand(() => _eventAggregator.GetEvent<OpenChatWindowRequested>()
            .Publish(new OpenChatWindowRequestedArgs(ChatId, TriggerSource.SelfInvokedAction)));
        OnDeleteClicked = new RelayCommand(DeleteChat);
    }

    public string ChatId { get; }

    public string ChatDisplayName
    {
        get => _chatDisplayName;
        set => SetProperty(ref _chatDisplayName, value);
    }

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set => SetProperty(ref _isReadOnly, value);
    }

    public int UnreadMessagesCount
    {
        get => _unreadMessagesCount;
        set => SetProperty(ref _unreadMessagesCount, value);
    }

    public string LastEntry
    {
        get => _lastEntry;
        set => SetProperty(ref _lastEntry, value);
    }

    public bool IsGroupChat
    {
        get => _isGroupChat;
        set => SetProperty(ref _isGroupChat, value);
    }

    public DateTime LastEntryTimestamp
    {
        get => _lastEntryTimestamp;
        set => SetProperty(ref _lastEntryTimestamp, value);
    }

    public IPartnerAvatarStatusViewModel PartnerAvatarStatusViewModel
    {
        get => _partnerAvatarStatusViewModel;
        set => SetProperty(ref _partnerAvatarStatusViewModel, value);
    }

    public IEnumerable<IPartnerAvatarStatusViewModel> PartnerAvatarStatusViewModels
    {
        get => _partnerAvatarStatusViewModels;
        set => SetProperty(ref _partnerAvatarStatusViewModels, value);
    }

    public IRelayCommand OnDeleteClicked { get; }
    public IRelayCommand ChatClicked { get; }

    private void DeleteChat()
    {
        var leaveGroup = IsGroupChat && !IsReadOnly;
        var question = leaveGroup ? string.Format(Resources.LeaveGroupOnDelete, ChatDisplayName) : Resources.DeleteChatHistoryForSure;
        if (MessageBox.Show(question, Resources.DeleteChatHistory, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
        {
            return;
        }

        if (leaveGroup)
        {
            _eventAggregator.GetEvent<LeaveGroupRequested>().Publish(new LeaveGroupRequestedArgs(ChatId, true));
        }

        _eventAggregator.GetEvent<DeleteChatRequested>().Publish(new DeleteChatRequestedArgs(ChatId));
    }
}
