using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Threading;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Extensions;
using Velrovo.IXNERO.ChatBase.UI.Screens.Controls;
using Velrovo.IXNERO.ChatBase.UI.Screens.Windows;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.UI.Managers;

/// <summary>
/// Opens, updates and closes the chat windows on the chat base's events and keeps the chat
/// overview, which it hands to the host's base element as its DataContext. All window work runs
/// on the base element's dispatcher.
/// </summary>
public class GuiManager : IDisposable
{
    private const double DefaultWindowWidth = 450;
    private const double DefaultWindowHeight = 550;

    private readonly ConcurrentDictionary<string, ChatWindow> _chatWindows = new();
    private readonly IViewModelFactory _viewModelFactory;
    private readonly IEventAggregator _eventAggregator;
    private readonly IChatService _chatService;
    private readonly UIElement _baseElement;
    private readonly Dispatcher _dispatcher;
    private readonly PeriodicWindowUpdater _windowUpdater;

    /// <remarks>The bootstrapper also hands over the session service and the settings; the window factories read the settings themselves.</remarks>
    public GuiManager(IViewModelFactory viewModelFactory,
        IEventAggregator eventAggregator,
        ISessionService sessionService,
        ChatUIBehaviourSettings settings,
        IChatService chatService,
        UIElement baseElement)
    {
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        _chatService = chatService ?? throw new ArgumentNullException(nameof(chatService));
        _baseElement = baseElement ?? throw new ArgumentNullException(nameof(baseElement));
        _dispatcher = baseElement.Dispatcher;

        SetupChatOverview();

        _eventAggregator.GetEvent<OpenChatWindowRequested>().Subscribe(OnOpenChatWindowRequested);
        _eventAggregator.GetEvent<CloseChatWindowRequested>().Subscribe(OnCloseChatWindowRequested);
        _eventAggregator.GetEvent<CloseAllChatWindowsRequested>().Subscribe(OnCloseAllChatWindowsRequested);
        _eventAggregator.GetEvent<NewMessageReceived>().Subscribe(OnNewMessageReceived);
        _eventAggregator.GetEvent<GroupsMemberChanged>().Subscribe(OnGroupsMemberChanged);
        _eventAggregator.GetEvent<InitialSetupChatOverviewControl>().Subscribe(SetupChatOverview);
        _eventAggregator.GetEvent<UpdateChatOverviewWindowRequested>().Subscribe(OnUpdateChatOverviewWindowRequested);
        _eventAggregator.GetEvent<UpdateUnreadMessageCountOnOverviewEntry>().Subscribe(OnUpdateUnreadMessageCount);

        // Day headings ("Today", "Yesterday") of open windows move on once a day.
        _windowUpdater = new PeriodicWindowUpdater(RefreshChatWindows);
        _windowUpdater.BeginUpdate();
    }

    public IChatOverviewViewModel ChatOverviewViewModel { get; private set; }

    public void Dispose()
    {
        _eventAggregator.GetEvent<OpenChatWindowRequested>().Unsubscribe(OnOpenChatWindowRequested);
        _eventAggregator.GetEvent<CloseChatWindowRequested>().Unsubscribe(OnCloseChatWindowRequested);
        _eventAggregator.GetEvent<CloseAllChatWindowsRequested>().Unsubscribe(OnCloseAllChatWindowsRequested);
        _eventAggregator.GetEvent<NewMessageReceived>().Unsubscribe(OnNewMessageReceived);
        _eventAggregator.GetEvent<GroupsMemberChanged>().Unsubscribe(OnGroupsMemberChanged);
        _eventAggregator.GetEvent<InitialSetupChatOverviewControl>().Unsubscribe(SetupChatOverview);
        _eventAggregator.GetEvent<UpdateChatOverviewWindowRequested>().Unsubscribe(OnUpdateChatOverviewWindowRequested);
        _eventAggregator.GetEvent<UpdateUnreadMessageCountOnOverviewEntry>().Unsubscribe(OnUpdateUnreadMessageCount);
        _windowUpdater.Dispose();
    }

    private void SetupChatOverview()
    {
        _dispatcher.Invoke(() =>
        {
            ChatOverviewViewModel = _viewModelFactory.ChatOverviewViewModelFactory.CreateOverviewViewModel();
            if (_baseElement is FrameworkElement element)
            {
                element.DataContext = ChatOverviewViewModel;
            }
        });
    }

    /// <summary>
    /// A window the user asks for is opened or brought to the front. A window asked for by the
    /// system (a new message) is opened without focus and flashes.
    /// </summary>
    private void OnOpenChatWindowRequested(OpenChatWindowRequestedArgs args)
    {
        var byUser = args.TriggerSource == TriggerSource.SelfInvokedAction;
        _dispatcher.Invoke(() =>
        {
            if (!_chatWindows.TryGetValue(args.Id, out var window))
            {
                window = CreateChatWindow(args.Id, byUser);
                window.Show();
                _eventAggregator.GetEvent<ChatWindowOpened>().Publish(new ChatWindowOpenedArgs(args.Id));
            }

            if (byUser)
            {
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Activate();
            }
            else
            {
                window.Flash();
            }
        });
    }

    private ChatWindow CreateChatWindow(string chatId, bool activate)
    {
        var viewModel = _viewModelFactory.ChatWindowViewModelFactory.CreateChatWindowViewModel(chatId);
        if (viewModel.Width.AlmostEqualsToZero() || viewModel.Height.AlmostEqualsToZero())
        {
            viewModel.Width = DefaultWindowWidth;
            viewModel.Height = DefaultWindowHeight;
            viewModel.Left = (SystemParameters.WorkArea.Width - DefaultWindowWidth) / 2;
            viewModel.Top = (SystemParameters.WorkArea.Height - DefaultWindowHeight) / 2;
        }

        var window = new ChatWindow(viewModel) { ShowActivated = activate };
        // Looking at the window counts as having read its messages.
        window.Activated += (_, _) => _eventAggregator.GetEvent<ChatWindowOpened>().Publish(new ChatWindowOpenedArgs(chatId));
        window.Closed += (_, _) =>
        {
            _chatWindows.TryRemove(chatId, out _);
            _chatService.UpdateChatDimensionPositions(chatId, viewModel.Width, viewModel.Height, viewModel.Left, viewModel.Top);
        };
        _chatWindows[chatId] = window;
        return window;
    }

    private void OnCloseChatWindowRequested(CloseChatWindowRequestedArgs args)
    {
        if (_chatWindows.TryGetValue(args.Id, out var window))
        {
            _dispatcher.Invoke(window.Close);
        }
    }

    private void OnCloseAllChatWindowsRequested()
    {
        _dispatcher.Invoke(() => _chatWindows.Values.ToList().ForEach(window => window.Close()));
    }

    /// <summary>
    /// Adds the message to the open window of its chat. When the reader is not at the bottom, the
    /// history does not scroll and the sender's partner entry is highlighted instead.
    /// </summary>
    private void OnNewMessageReceived(NewMessageReceivedEventArgs args)
    {
        if (!_chatWindows.TryGetValue(args.ChatId, out var window))
        {
            return;
        }

        _dispatcher.Invoke(() =>
        {
            var viewModel = window.ViewModel;
            var message = viewModel.CreateMessageBubbleDataContext(args.MessageId);
            var isBottomReached = viewModel.ChatHistoryViewModel.IsBottomReached?.Invoke() ?? true;
            viewModel.ChatHistoryViewModel.AddNewMessage(message, isBottomReached);
            if (!isBottomReached)
            {
                foreach (var partner in viewModel.ChatPartnerSectionItems.Where(x => x.ExternalId == message.SenderExternalId))
                {
                    partner.IsAnimating = true;
                }
            }
        });
    }

    private void OnGroupsMemberChanged(GroupsMemberChangedEventArgs args)
    {
        if (!_chatWindows.TryGetValue(args.ChatId, out var window))
        {
            return;
        }

        _dispatcher.Invoke(() =>
        {
            var partners = window.ViewModel.ChatPartnerSectionItems;
            foreach (var partner in partners)
            {
                (partner as IViewModelUnload)?.Unload();
            }

            partners.Clear();
            foreach (var partner in window.ViewModel.CreatePartnersDataContext(args.ChatId))
            {
                partners.Add(partner);
            }
        });
    }

    private void OnUpdateChatOverviewWindowRequested(UpdateChatOverviewWindowRequestedArgs args)
    {
        _dispatcher.Invoke(() =>
        {
            var entries = _viewModelFactory.ChatOverviewViewModelFactory.CreateOverviewEntriesDataContext().ToList();
            ChatOverviewViewModel.ChatOverviews.Clear();
            entries.ForEach(ChatOverviewViewModel.ChatOverviews.Add);
        });
    }

    private void OnUpdateUnreadMessageCount(UpdateUnreadMessageCountOnOverviewEntryArgs args)
    {
        _dispatcher.Invoke(() =>
        {
            foreach (var entry in ChatOverviewViewModel.ChatOverviews.OfType<ChatOverviewEntryDataContext>().Where(x => x.ChatId == args.ChatId))
            {
                entry.UnreadMessagesCount = args.UnreadMessageCount;
            }
        });
    }

    /// <summary>
    /// Queued without waiting, so stopping the updater from the UI thread cannot wait on itself.
    /// </summary>
    private void RefreshChatWindows()
    {
        _dispatcher.BeginInvoke(() =>
        {
            foreach (var window in _chatWindows.Values)
            {
                window.ViewModel.ChatHistoryViewModel.GroupedChatMessages.Refresh();
            }
        });
    }
}
