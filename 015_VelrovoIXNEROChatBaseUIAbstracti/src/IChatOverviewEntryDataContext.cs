/*
 * Describes one row of the chat overview list: its name, unread count, last entry and its time,
 * the avatars shown, and commands for clicking or deleting the chat.
 */
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

public interface IChatOverviewEntryDataContext
{
    string ChatDisplayName { get; set; }
    bool IsReadOnly { get; set; }
    int UnreadMessagesCount { get; set; }
    string LastEntry { get; set; }
    bool IsGroupChat { get; set; }
    DateTime LastEntryTimestamp { get; set; }
    IPartnerAvatarStatusViewModel PartnerAvatarStatusViewModel { get; set; }
    IEnumerable<IPartnerAvatarStatusViewModel> PartnerAvatarStatusViewModels { get; set; }
    IRelayCommand OnDeleteClicked { get; }
    public IRelayCommand ChatClicked { get; }
}
