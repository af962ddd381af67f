/*
 * The view model runs one chat window. It tells partners about the local user's typing through
 * IChatService, drives a small typing-state machine with an inactivity timer, and keeps a set of
 * partners reported as typing, built from ChatStateChanged events, to produce the indicator text.
 * Its commands publish aggregator events for sending messages, leaving a group, and adding
 * participants or starting a new group. The connection-dependent commands re-query CanExecute
 * whenever ConnectionChanged arrives. Unload reverses the constructor's aggregator and history
 * subscriptions, stops the timer and sends CloseChat to every partner.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Velrovo.IXNERO.ChatBase.Abstractions.Events;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Screens.Controls;
using Velrovo.IXNERO.ChatBase.UI.Screens.Dialogs;
using Velrovo.Platform.Toolbox;
using Velrovo.IXNERO.Events;
using ChatState = Velrovo.IXNERO.ChatBase.Abstractions.Models.ChatState;
using Timer = System.Timers.Timer;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Windows
{
    public class ChatWindowViewModel : BaseViewModel, IChatWindowViewModel, IThemePathable, IViewModelUnload
    {
        /// <summary>
        /// The chat id is used as the target of every published event and as the seed for the
        /// new-group dialog.
        /// </summary>
        private readonly string _chatId;
        private readonly IChatService _chatService;
        private readonly Func<string, IChatMessageColorPicker, IMessageBubbleDataContext> _createMessageBubbleDataContext;
        private readonly Func<string, IImmutableList<string>, INewGroupDialogViewModel> _createNewGroupViewModel;
        private readonly Func<string, IChatMessageColorPicker, IEnumerable<IChatPartnerDataContext>> _createPartnerDataContext;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// External ids of partners whose last reported state was TypingText. UpdateTypingSet
        /// changes it only while holding _currentlyTypingLock's write lock.
        /// </summary>
        private readonly HashSet<string> _currentlyTypingSet = new();
        private readonly System.Threading.ReaderWriterLockSlim _currentlyTypingLock = new();
        /// <summary>
        /// The interval is set before each Start: 10000 ms after a keystroke and 5000 ms after
        /// StoppedTyping. As a System.Timers.Timer without a SynchronizingObject, it raises Elapsed
        /// on a thread-pool thread.
        /// </summary>
        private readonly Timer _inactivityTimer = new();
        private ChatTextBox _chatTextBoxControlInstance;
        /// <summary>
        /// The local user's state as last sent to partners, compared before sending so TypingText
        /// goes out only on the transition.
        /// </summary>
        private ChatState _currentChatState;
        private bool _isEmojiDrawerVisible;
        private string _typingIndicatorContent;
        /// <summary>
        /// Non-null while the add-participant dialog is open. Its Closed handler resets the field,
        /// which lets the dialog be opened again.
        /// </summary>
        private NewGroupDialog _newGroupDialogInstance;

        public ChatWindowViewModel(
            string chatId,
            string title,
            bool isReadOnly,
            bool isGroupChat,
            IEnumerable<IChatPartnerDataContext> chatPartners,
            IChatHistoryViewModel chatHistoryViewModel,
            IChatMessageColorPicker colorPicker,
            IEventAggregator eventAggregator,
            Func<string, IImmutableList<string>, INewGroupDialogViewModel> createNewGroupViewModel,
            Func<string, IChatMessageColorPicker, IMessageBubbleDataContext> createMessageBubbleDataContext,
            Func<string, IChatMessageColorPicker, IEnumerable<IChatPartnerDataContext>> createPartnerDataContext,
            IChatService chatService,
            ISessionService sessionService)
        {
            if (string.IsNullOrEmpty(chatId))
            {
                throw new ArgumentException(nameof(chatId));
            }

            if (chatPartners == null)
            {
                throw new ArgumentNullException(nameof(chatPartners));
            }

            _chatId = chatId;
            ColorPicker = colorPicker ?? throw new ArgumentNullException(nameof(colorPicker));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _createNewGroupViewModel =
                createNewGroupViewModel ?? throw new ArgumentNullException(nameof(createNewGroupViewModel));
            _createMessageBubbleDataContext = createMessageBubbleDataContext ??
                                              throw new ArgumentNullException(nameof(createMessageBubbleDataContext));
            _createPartnerDataContext =
                createPartnerDataContext ?? throw new ArgumentNullException(nameof(createPartnerDataContext));
            _chatService = chatService ?? throw new ArgumentNullException(nameof(chatService));
            // The session service is not stored; it lives on only inside the CanExecute lambdas
            // below, which read IsConnected live.
            var checkedSessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));

            ChatHistoryViewModel = chatHistoryViewModel ?? throw new ArgumentNullException(nameof(chatHistoryViewModel));
            IsReadonly = isReadOnly;
            IsGroupChat = isGroupChat;

            // ConnectionChanged is handled on the UI thread because its handler raises
            // CanExecuteChanged for bound commands.
            _eventAggregator.GetEvent<ConnectionChanged>().Subscribe(OnConnectionChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ChatStateChanged>().Subscribe(OnChatStateChanged);

            ChatPartnerSectionItems = new ObservableCollection<IChatPartnerDataContext>(chatPartners);

            // Group chats fall back to the default group name when title is null; one-to-one chats
            // keep the title as given, even null.
            if (IsGroupChat)
            {
                DisplayName = title ?? Properties.Resources.DefaultGroupName;
            }
            else
            {
                DisplayName = title;
            }

            OpenAddChatPartnerDialog = new RelayCommand(OpenAddChatPartnerDialogHandler, () => checkedSessionService.IsConnected);
            // The isReadOnly parameter is captured here, so assigning IsReadonly later does not
            // change whether LeaveGroup can execute.
            LeaveGroup = new RelayCommand(LeaveGroupHandler, () => checkedSessionService.IsConnected && IsGroupChat && !isReadOnly);
            OnCurrentlyTypingCommand = new RelayCommand(OnCurrentlyTypingCommandExecuting);
            PartnerControlClickCommand = new RelayCommand<string>(ScrollToLatestMessage);
            EmojiToggleCommand = new RelayCommand(EmojiToggleCommandHandler);
            EmojiSelectionCommand = new RelayCommand<string>(AddEmojiToMessageInputField);
            SendMessageCommand = new RelayCommand(SendMessageCommandHandler, () => checkedSessionService.IsConnected);
            ChatHistoryViewModel.BottomReached += OnChatHistoryViewModelOnBottomReached;
            ChatPartnerSectionItems.CollectionChanged += ChatPartnerSectionItemsOnCollectionChanged;
            // Unload detaches the timer and BottomReached handlers.
            _inactivityTimer.Elapsed += InactivityTimerOnElapsed;
        }

        public RelayCommand CallButtonCommand { get; set; }
        public RelayCommand SendMessageCommand { get; set; }
        public RelayCommand OnCurrentlyTypingCommand { get; set; }
        public string DisplayName { get; set; }
        public bool IsReadonly { get; set; }

        /// <summary>
        /// Reads the text box on every access and yields an empty string until a ChatTextBox has
        /// been assigned.
        /// </summary>
        public string SendMessageContent =>
            (ChatTextBoxControlInstance as ChatTextBox)?.AsString() ?? string.Empty;

        public IChatHistoryViewModel ChatHistoryViewModel { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Top { get; set; }
        public double Left { get; set; }
        public ObservableCollection<IChatPartnerDataContext> ChatPartnerSectionItems { get; }
        public ObservableCollection<IEmojiDataContext> Emojis { get; set; }
        /// <summary>
        /// Depends only on IsGroupChat, which is init-only, so the value is fixed for the window's
        /// lifetime.
        /// </summary>
        public bool CallButtonVisible => !IsGroupChat;
        public bool IsGroupChat { get; init; }

        public string TypingIndicatorContent
        {
            get => _typingIndicatorContent;
            private set => SetProperty(ref _typingIndicatorContent, value);
        }

        public ICommand EmojiToggleCommand { get; set; }
        public RelayCommand<string> EmojiSelectionCommand { get; set; }
        public RelayCommand OpenAddChatPartnerDialog { get; set; }
        public RelayCommand LeaveGroup { get; set; }
        public RelayCommand<string> PartnerControlClickCommand { get; set; }

        public bool IsEmojiDrawerVisible
        {
            get => _isEmojiDrawerVisible;
            set => SetProperty(ref _isEmojiDrawerVisible, value);
        }

        /// <summary>
        /// The setter throws InvalidOperationException for anything but a ChatTextBox. The getter
        /// therefore returns either null, before the view assigns it, or a ChatTextBox.
        /// </summary>
        public UIElement ChatTextBoxControlInstance
        {
            get => _chatTextBoxControlInstance;
            set
            {
                if (value is not ChatTextBox chatTextBox)
                {
                    throw new InvalidOperationException();
                }

                _chatTextBoxControlInstance = chatTextBox;
            }
        }

        public Action CloseWindowAction { get; set; }
        public IChatMessageColorPicker ColorPicker { get; set; }

        /// <summary>
        /// Both factories receive the current ColorPicker, so replacing ColorPicker affects only
        /// contexts created afterwards.
        /// </summary>
        public IMessageBubbleDataContext CreateMessageBubbleDataContext(string messageId) =>
            _createMessageBubbleDataContext(messageId, ColorPicker);

        public IEnumerable<IChatPartnerDataContext> CreatePartnersDataContext(string chatId) =>
            _createPartnerDataContext(chatId, ColorPicker);
        
        public Window AssociatedWindow { get; set; }
        public string ThemePath { get; set; }

        /// <summary>
        /// The dialog is closed first, and its Closed handler clears the field. The timer is then
        /// stopped, detached and disposed, so no new ticks are scheduled before CloseChat is sent
        /// to every partner.
        /// </summary>
        public void Unload()
        {
            _newGroupDialogInstance?.Close();
            _inactivityTimer.Stop();
            _inactivityTimer.Elapsed -= InactivityTimerOnElapsed;
            _inactivityTimer.Dispose();
            _chatService.SetChatState(ChatPartnerSectionItems.Select(x => x.ExternalId), ChatState.CloseChat);
            _eventAggregator.GetEvent<ConnectionChanged>().Unsubscribe(OnConnectionChanged);
            _eventAggregator.GetEvent<ChatStateChanged>().Unsubscribe(OnChatStateChanged);
            ChatPartnerSectionItems.ForEach(item => (item as IViewModelUnload)?.Unload());
            (ChatHistoryViewModel as IViewModelUnload)?.Unload();
            ChatHistoryViewModel.BottomReached -= OnChatHistoryViewModelOnBottomReached;
        }


        /// <summary>
        /// Re-evaluates CanExecute for the commands so that buttons bound to IsConnected enable or
        /// disable as the connection changes.
        /// </summary>
        private void OnConnectionChanged(ConnectionChangedEventArgs obj)
        {
            OpenAddChatPartnerDialog.RaiseCanExecuteChanged();
            LeaveGroup.RaiseCanExecuteChanged();
            PartnerControlClickCommand.RaiseCanExecuteChanged();
            SendMessageCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Trace: after TypingText, 10 s without a keystroke sends StoppedTyping and restarts the
        /// timer for 5 s. If no keystroke comes in those 5 s, the next tick sends Inactive and
        /// leaves the timer stopped. Stopping first keeps the auto-resetting timer from firing
        /// again in the Inactive case.
        /// </summary>
        private void InactivityTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            _inactivityTimer.Stop();

            if (_currentChatState == ChatState.TypingText)
            {
                _currentChatState = ChatState.StoppedTyping;
                _inactivityTimer.Interval = 5000;
                _inactivityTimer.Start();
            }
            else
            {
                _currentChatState = ChatState.Inactive;
            }

            _chatService.SetChatState(ChatPartnerSectionItems.Select(x => x.ExternalId), _currentChatState);
        }

        /// <summary>
        /// Runs on each typing command. Non-empty text sends TypingText only when the state
        /// changes, then restarts the 10 s timer, so every keystroke postpones StoppedTyping. Empty
        /// text stops the timer and sends OpenChat each time, without a change check.
        /// </summary>
        private void OnCurrentlyTypingCommandExecuting()
        {
            if (!string.IsNullOrEmpty(SendMessageContent))
            {
                if (_currentChatState != ChatState.TypingText)
                {
                    _currentChatState = ChatState.TypingText;
                    _chatService.SetChatState(ChatPartnerSectionItems.Select(x => x.ExternalId), _currentChatState);
                }

                _inactivityTimer.Stop();
                _inactivityTimer.Interval = 10000;
                _inactivityTimer.Start();
            }
            else
            {
                _inactivityTimer.Stop();
                _currentChatState = ChatState.OpenChat;
                _chatService.SetChatState(ChatPartnerSectionItems.Select(x => x.ExternalId), _currentChatState);
            }
        }

        /// <summary>
        /// Publishes the leave request with the flag set to true, then closes the window if a close
        /// action has been assigned.
        /// </summary>
        private void LeaveGroupHandler()
        {
            _eventAggregator.GetEvent<LeaveGroupRequested>().Publish(new LeaveGroupRequestedArgs(_chatId, true));
            CloseWindowAction?.Invoke();
        }

        /// <summary>
        /// Only one dialog can be open at a time: a second call returns while the first is still
        /// open.
        /// </summary>
        private void OpenAddChatPartnerDialogHandler()
        {
            if (_newGroupDialogInstance != null)
            {
                return;
            }

            var vm = _createNewGroupViewModel(_chatId,
                ChatPartnerSectionItems.Select(x => x.ExternalId).ToImmutableList());

            vm.IsCreatingNew = !IsGroupChat;

            // A one-to-one chat becomes a new group that starts from its single partner. It throws
            // if the partner list is empty. The dialog's own entry for that partner is reused when
            // present; otherwise a bare context carrying only the external id is made.
            if (!IsGroupChat)
            {
                var partner = ChatPartnerSectionItems.FirstOrDefault();

                if (partner == null)
                {
                    throw new InvalidOperationException();
                }

                var dataContext = vm.Chats.FirstOrDefault(x => x.ExternalId == partner.ExternalId) ??
                                  new ChatDetailDataContext { ExternalId = partner.ExternalId };

                vm.IsCreatingNew = true;
                vm.InitialGroupUsers = new[] { dataContext };
            }

            // Can execute only while at least one chat is selected in the dialog.
            vm.ActionCommand = new RelayCommand(() =>
            {
                var newChats = vm.CurrentlySelectedChats.Select(x => x.ExternalId);

                // Existing groups publish only the newly selected ids, under the current display
                // name.
                if (IsGroupChat)
                {
                    _eventAggregator.GetEvent<NewParticipantAddedToGroup>().Publish(
                        new NewParticipantAddedToGroupEventArgs(GroupId: _chatId, DisplayName, newChats));
                }
                else
                {
                    // Current partners come first, then the selection. For example, partner p1
                    // plus selections p2 and p3 gives p1, p2, p3. Concat does not remove
                    // duplicates.
                    var participantExternalIds = ChatPartnerSectionItems.Select(x => x.ExternalId).Concat(newChats);
                    // An empty or null dialog title falls back to the default group name.
                    var currentDisplayName = string.IsNullOrEmpty(vm.GroupTitle)
                        ? Properties.Resources.DefaultGroupName
                        : vm.GroupTitle;

                    _eventAggregator.GetEvent<NewGroupChatCreated>().Publish(
                        new NewGroupChatCreatedEventArgs(currentDisplayName, participantExternalIds));
                }

                vm.CloseWindow?.Invoke();
            }, () => vm.CurrentlySelectedChats.Any());

            // The dialog is owned by AssociatedWindow. Its Closed handler clears the instance
            // field.
            _newGroupDialogInstance = new NewGroupDialog(vm, AssociatedWindow);
            _newGroupDialogInstance.Closed += OnNewGroupDialogInstanceOnClosed;
            _newGroupDialogInstance.Show();
        }

        private void OnNewGroupDialogInstanceOnClosed(object sender, EventArgs e)
        {
            _newGroupDialogInstance = null;
        }

        /// <summary>
        /// Flips the drawer's visibility and moves focus back to the text box so typing continues.
        /// </summary>
        private void EmojiToggleCommandHandler()
        {
            IsEmojiDrawerVisible = !IsEmojiDrawerVisible;
            ChatTextBoxControlInstance.Focus();
        }

        /// <summary>
        /// Reaching the bottom of the history stops the animation on every partner; the string
        /// argument is ignored.
        /// </summary>
        private void OnChatHistoryViewModelOnBottomReached(string _)
        {
            ChatPartnerSectionItems.ForEach(item => item.IsAnimating = false);
        }

        /// <summary>
        /// Empty input does nothing. The text box is cleared only after the send event and the
        /// local bubble have both read SendMessageContent. Clearing earlier would send and show
        /// empty text.
        /// </summary>
        private void SendMessageCommandHandler()
        {
            if (string.IsNullOrEmpty(SendMessageContent))
            {
                return;
            }

            Platform.Logging.Log.Debug("Raising SendNewMessage to chat " + _chatId);
            _eventAggregator.GetEvent<SendNewMessage>()
                .Publish(new SendNewMessageEventArgs(SendMessageContent, _chatId,
                    ChatPartnerSectionItems.Select(x => x.ExternalId), DisplayName));

            _eventAggregator.GetEvent<UpdateChatOverviewWindowRequested>()
                .Publish(new UpdateChatOverviewWindowRequestedArgs());

            // The outgoing message is added to the local history straight away, marked not
            // incoming and stamped with local time.
            ChatHistoryViewModel.AddNewMessage(new MessageBubbleDataContext
            {
                Content = SendMessageContent,
                IsIncoming = false,
                Timestamp = DateTime.Now
            }, true);

            (ChatTextBoxControlInstance as ChatTextBox)?.ClearContent();
        }

        /// <summary>
        /// Updates the typing set, then rebuilds the indicator text. SetProperty raises
        /// PropertyChanged for it.
        /// </summary>
        private void OnChatStateChanged(ChatStateChangedEventArgs args)
        {
            UpdateTypingSet(args);
            TypingIndicatorContent = GetTypingIndicatorText();
        }

        /// <summary>
        /// TypingText adds the id and any other state removes it. Because the set ignores
        /// duplicates, repeated typing reports for one partner leave a single entry.
        /// </summary>
        private void UpdateTypingSet(ChatStateChangedEventArgs args)
        {
            _currentlyTypingLock.EnterWriteLock();

            try
            {
                if (args.State == ChatState.TypingText)
                {
                    _currentlyTypingSet.Add(args.ExternalId);
                }
                else
                {
                    _currentlyTypingSet.Remove(args.ExternalId);
                }
            }
            finally
            {
                _currentlyTypingLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The count comes from the set, but names come only from ids that are also in the partner
        /// list. Count 0 gives null. Count 1 gives that partner's name, or null if the id is not a
        /// partner. With two ids whose names are First and Second, the result is "First, Second".
        /// </summary>
        private string GetTypingIndicatorText()
        {
            var count = _currentlyTypingSet.Count;

            if (count == 0)
            {
                return null;
            }

            var typingPartners =
                ChatPartnerSectionItems
                    .Where(x => _currentlyTypingSet.Contains(x.ExternalId))
                    .Select(x => x.PartnerDisplayName);

            return count == 1 ? typingPartners.FirstOrDefault() : string.Join(", ", typingPartners);
        }

        /// <summary>
        /// The raised properties depend only on IsGroupChat; the change is re-announced to bindings
        /// whenever the partner list changes.
        /// </summary>
        private void ChatPartnerSectionItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(CallButtonVisible));
            RaisePropertyChanged(nameof(IsGroupChat));
        }
        
        /// <summary>
        /// Inserts the selected emoji into the text box at its current input state through the
        /// ChatTextBox field.
        /// </summary>
        private void AddEmojiToMessageInputField(string unicode)
        {
            _chatTextBoxControlInstance.AddEmoji(unicode);
        }
        
        /// <summary>
        /// Finds the partner's most recent message and passes its index in ChatMessages to the
        /// scroll callback. Nothing happens if the partner sent no message or no callback is set.
        /// </summary>
        private void ScrollToLatestMessage(string partnerId)
        {
            var message = ChatHistoryViewModel.ChatMessages.LastOrDefault(x => x.SenderExternalId == partnerId);

            if (message == null)
            {
                return;
            }
            
            var index = ChatHistoryViewModel.ChatMessages.IndexOf(message);
            ChatHistoryViewModel.ScrollToLatestMessageView?.Invoke(index);
        }
    }
}
