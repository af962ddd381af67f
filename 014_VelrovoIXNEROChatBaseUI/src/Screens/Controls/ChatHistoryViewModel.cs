using System.ComponentModel;
using System.Windows.Data;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.UI.Collections;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// The messages of one chat window, oldest first, grouped by day; older pages are loaded on
/// request through the loader the factory hands in.
/// </summary>
public class ChatHistoryViewModel : BaseViewModel, IChatHistoryViewModel
{
    private readonly string _chatId;
    private readonly IChatMessageColorPicker _colorPicker;
    private readonly Func<string, IChatMessageColorPicker, int, bool, IEnumerable<IMessageBubbleDataContext>> _loadMessages;
    private string _topVisibleGroupTimeString;

    public ChatHistoryViewModel(string chatId,
        IChatMessageColorPicker colorPicker,
        IEnumerable<IMessageBubbleDataContext> messages,
        Func<string, IChatMessageColorPicker, int, bool, IEnumerable<IMessageBubbleDataContext>> loadMessages)
    {
        _chatId = chatId;
        _colorPicker = colorPicker ?? throw new ArgumentNullException(nameof(colorPicker));
        _loadMessages = loadMessages ?? throw new ArgumentNullException(nameof(loadMessages));
        ChatMessages = new SuppressibleObservableCollection<IMessageBubbleDataContext>(messages);
        GroupedChatMessages = CollectionViewSource.GetDefaultView(ChatMessages);
        GroupedChatMessages.GroupDescriptions.Add(new PropertyGroupDescription(nameof(IMessageBubbleDataContext.GroupTimeString)));
    }

    public event Action<string> BottomReached;

    public Action ScrollToBottom { get; set; }
    public Func<bool> IsBottomReached { get; set; }
    public Action<int> ScrollToLatestMessageView { get; set; }
    public ICollectionView GroupedChatMessages { get; }
    public SuppressibleObservableCollection<IMessageBubbleDataContext> ChatMessages { get; }

    public string TopVisibleGroupTimeString
    {
        get => _topVisibleGroupTimeString;
        set => SetProperty(ref _topVisibleGroupTimeString, value);
    }

    public void OnBottomReached() => BottomReached?.Invoke(_chatId);

    /// <summary>
    /// Loads the page before the loaded messages (newest first) and puts it on top, oldest first,
    /// with one change notification.
    /// </summary>
    public void LoadPreviousMessages()
    {
        var olderMessages = _loadMessages(_chatId, _colorPicker, ChatMessages.Count, true).ToList();
        if (olderMessages.Count == 0)
        {
            return;
        }

        ChatMessages.SuppressNotification = true;
        foreach (var message in olderMessages)
        {
            ChatMessages.Insert(0, message);
        }

        ChatMessages.SuppressNotification = false;
    }

    public void AddNewMessage(IMessageBubbleDataContext message, bool scrollToBottom = true)
    {
        ChatMessages.Add(message);
        if (scrollToBottom)
        {
            ScrollToBottom?.Invoke();
        }
    }
}
