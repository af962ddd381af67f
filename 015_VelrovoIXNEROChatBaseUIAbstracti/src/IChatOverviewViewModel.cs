using System.Collections.ObjectModel;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

/// <summary>
/// The viewmodel for the view that shows where you can select a chat to start
/// </summary>
public interface IChatOverviewViewModel
{
    /// <summary>
    /// The viewmodels of all so far presented chats
    /// </summary>
    ObservableCollection<IChatOverviewEntryDataContext> ChatOverviews { get; }
}
