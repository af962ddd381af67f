/*
 * Contract for a chat history view model: messages sit in a suppressible observable collection
 * shown grouped through a collection view, and the view supplies the scrolling callbacks.
 */
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.UI.Collections;
using System.ComponentModel;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

public interface IChatHistoryViewModel
{
    event Action<string> BottomReached;
    Action ScrollToBottom { get; set; }  // Lambda von View → ViewModel
    Func<bool> IsBottomReached { get; set; }  // Lambda von View → ViewModel

    public void OnBottomReached();

    ICollectionView GroupedChatMessages { get; }

    void LoadPreviousMessages();
    SuppressibleObservableCollection<IMessageBubbleDataContext> ChatMessages { get; }

    /// <summary>
    /// Callers pass false for scrollToBottom to add a message without moving the view.
    /// </summary>
    void AddNewMessage(IMessageBubbleDataContext message, bool scrollToBottom = true);

    public Action<int> ScrollToLatestMessageView { get; set; }

    public string TopVisibleGroupTimeString { get; set; }
}
