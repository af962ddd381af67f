using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;

public interface IChatOverviewViewModelFactory
{
    IChatOverviewViewModel CreateOverviewViewModel();
    IEnumerable<IChatOverviewEntryDataContext> CreateOverviewEntriesDataContext();
}
