namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;

/// <summary>
/// One entry of the chat overview.
/// </summary>
public class ChatOverviewData
{
    public string ChatId { get; set; }
    public string DisplayName { get; set; }
    public bool IsGroupChat { get; set; }
    public bool IsLeftGroup { get; set; }
    public IEnumerable<ChatPartnerModel> Partners { get; set; }
    public string LastEntry { get; set; }
    public DateTime LastEntryTimestamp { get; set; }
    public int UnreadMessageCount { get; set; }
}
