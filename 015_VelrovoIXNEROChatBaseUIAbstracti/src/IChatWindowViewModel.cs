using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels
{
    /// <summary>
    /// The fundamental viewmodel delivering the window with all chat-elements
    /// </summary>
    public interface IChatWindowViewModel : IThemePathable
    {
        /// <summary>
        /// Title seen on the top of the chat window.
        /// </summary>
        string DisplayName { get; set; }
        bool IsReadonly { get; set; }
        /// <summary>
        /// Get-only; the text being composed is read here and changed through the chat text box
        /// control.
        /// </summary>
        string SendMessageContent { get; }
        IChatHistoryViewModel ChatHistoryViewModel { get; set; }
        /// <summary>
        /// Width, Height, Top and Left mirror the window geometry so an implementation can store
        /// and restore it.
        /// </summary>
        double Width { get; set; }
        double Height { get; set; }
        double Top { get; set; }
        double Left { get; set; }
        ObservableCollection<IChatPartnerDataContext> ChatPartnerSectionItems { get; }
        ObservableCollection<IEmojiDataContext> Emojis { get; set; }
        /// <summary>
        /// Toggle visibility of call-button.
        /// </summary>
        bool CallButtonVisible { get; }
        bool IsGroupChat { get; }
        /// <summary>
        /// Show which partner is currently typing a message.
        /// </summary>
        string TypingIndicatorContent { get; }
        ICommand EmojiToggleCommand { get; set; }
        /// <summary>
        /// The string parameter is passed in from the view when an emoji is chosen, for example its
        /// Unicode text.
        /// </summary>
        RelayCommand<string> EmojiSelectionCommand { get; set; }
        /// <summary>
        /// Open a popup displaying the currently selected chat-partners and serving as an interface for adding new partners to the chat.
        /// Enabled only in the case of a group chat.
        /// </summary>
        RelayCommand OpenAddChatPartnerDialog { get; set; }
        /// <summary>
        /// Accessible only in group chats affirms leaving the group with further consequences (especially chat-history).
        /// </summary>
        RelayCommand LeaveGroup { get; set; }
        /// <summary>
        /// The string parameter comes from the clicked partner control, for example a partner's
        /// ExternalId.
        /// </summary>
        RelayCommand<string> PartnerControlClickCommand { get; set; }
        /// <summary>
        /// Set visibility of EmojiDrawer.
        /// </summary>
        bool IsEmojiDrawerVisible { get; set; }
        /// <summary>
        /// The view hands over its text box so the view model can insert text or set focus
        /// directly.
        /// </summary>
        UIElement ChatTextBoxControlInstance { get; set; }
        /// <summary>
        /// Set by the view so the view model can close the window without holding a Window
        /// reference.
        /// </summary>
        Action CloseWindowAction { get; set; }
        
        /// <summary>
        /// Um Nachrichten der ChatBase einen eindeutige ID zuordnen zu können, muss sie wissen welche Nachricht zu welchem Chat gehört.
        /// Deshalb kann das UI selbst nicht entscheiden, ob ein ViewModel für eine Nachricht erstellt werden soll.
        /// Statt dessen bekommt es die ID der Nachricht geliefert die es erstellen soll, und erstellt dann das ViewModel und liefert es zurück.
        /// Die ID wird dabei nur zur Identifizierung benutzt, da sie serverbasiert ist, und der Server für das UI nnicht zugreifbar ist.
        /// </summary>
        /// <param name="messageId">ID of the message that should be acted with, e.g. displayed in the UI.</param>
        /// <returns>The ViewModel of the specified message.</returns>
        IMessageBubbleDataContext CreateMessageBubbleDataContext(string messageId);
        /// <summary>
        /// Builds the partner entries for the chat with the given chatId, for filling
        /// ChatPartnerSectionItems.
        /// </summary>
        IEnumerable<IChatPartnerDataContext> CreatePartnersDataContext(string chatId);
        /// <summary>
        /// Die ChatBase soll in der Lage sein, ein ChatWindow ungehindert zu verstecken, oder zu schließen.
        /// Deshalb braucht sie einen expliziten Verweis auf ihr ChatWindow.
        /// </summary>
        Window? AssociatedWindow { get; set; }
        /// <summary>
        /// Supplies the colors that message bubbles and partner entries display.
        /// </summary>
        IChatMessageColorPicker ColorPicker { get; set; }
    }
}
