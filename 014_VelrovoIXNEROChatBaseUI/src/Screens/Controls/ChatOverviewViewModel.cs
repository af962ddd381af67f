using System.Collections.ObjectModel;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// The list of chats, newest activity first, as the overview shows it.
/// </summary>
public class ChatOverviewViewModel(IEnumerable<IChatOverviewEntryDataContext> entries) : BaseViewModel, IChatOverviewViewModel
{
    public ObservableCollection<IChatOverviewEntryDataContext> ChatOverviews { get; } = new(entries);
}
