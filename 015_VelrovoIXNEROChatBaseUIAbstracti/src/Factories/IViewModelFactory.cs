namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;

/// <summary>
/// The view-model factories of the chat UI in one place.
/// </summary>
public interface IViewModelFactory
{
    IChatOverviewViewModelFactory ChatOverviewViewModelFactory { get; }
    IChatWindowViewModelFactory ChatWindowViewModelFactory { get; }
    INewGroupDialogViewModelFactory NewGroupDialogViewModelFactory { get; }
    IPartnerAvatarStatusViewModelFactory PartnerAvatarStatusViewModelFactory { get; }
}
