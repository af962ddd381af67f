/*
 * Bundles the four chat view model factories into one object, so callers can reach them through a
 * single dependency.
 */
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;

namespace Velrovo.IXNERO.ChatBase.UI.Factories.ViewModelFactories;

public class ViewModelFactory : IViewModelFactory
{
    /// <summary>
    /// Stores the arguments as given without null checks, unlike the factories it holds.
    /// </summary>
    public ViewModelFactory(IChatOverviewViewModelFactory chatOverviewViewModelFactory,
        IChatWindowViewModelFactory chatWindowViewModelFactory,
        INewGroupDialogViewModelFactory newGroupDialogViewModelFactory,
        IPartnerAvatarStatusViewModelFactory partnerAvatarStatusViewModelFactory)
    {
        ChatOverviewViewModelFactory = chatOverviewViewModelFactory;
        ChatWindowViewModelFactory = chatWindowViewModelFactory;
        NewGroupDialogViewModelFactory = newGroupDialogViewModelFactory;
        PartnerAvatarStatusViewModelFactory = partnerAvatarStatusViewModelFactory;
    }

    /// <summary>
    /// The setters allow any factory to be replaced after construction.
    /// </summary>
    public IChatOverviewViewModelFactory ChatOverviewViewModelFactory { get; set; }
    public IChatWindowViewModelFactory ChatWindowViewModelFactory { get; set; }
    public INewGroupDialogViewModelFactory NewGroupDialogViewModelFactory { get; set; }
    public IPartnerAvatarStatusViewModelFactory PartnerAvatarStatusViewModelFactory { get; set; }
}
