using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;

/// <summary>
/// What the chat UI reads from and tells the chat base.
/// </summary>
public interface IChatService
{
    ChatInfoData GetChatInfo(string chatId);
    void ClearUnreadCount(string chatId);
    IEnumerable<ChatOverviewData> GetChatOverviews();
    IEnumerable<ChatPartnerModel> GetChatPartners(string chatId);
    ChatMessage GetChatMessage(string messageId);

    /// <summary>
    /// One page of a chat's messages; currentMessageCount is the number already loaded and is the
    /// paging offset.
    /// </summary>
    IEnumerable<ChatMessage> GetChatMessages(string chatId, int currentMessageCount, bool descending = false);
    ChatMessage GetLastMessage(string chatId);
    IEnumerable<ChatUserInfo> GetAllContacts();
    void ResetWindowPositions();
    void UpdateChatDimensionPositions(string chatId, double windowWidth, double windowHeight, double windowX, double windowY);
    void SetChatState(IEnumerable<string> to, ChatState state);
}
