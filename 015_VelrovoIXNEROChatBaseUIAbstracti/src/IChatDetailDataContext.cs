/*
 * Holds the identity, display names and phone number of one chat entry, plus its
 * avatar-and-presence view model.
 */
namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

public interface IChatDetailDataContext
{
    string ExternalId { get; set; }
    string DisplayName { get; set; }
    string GroupName { get; set; }
    string PhoneNumber { get; set; }

    bool IsNotPartOf { get; set; }
    IPartnerAvatarStatusViewModel PartnerAvatarStatusViewModel { get; set; }
}
