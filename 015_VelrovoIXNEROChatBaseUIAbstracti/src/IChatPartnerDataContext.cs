using System.Windows.Media;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

/// <summary>
/// A datacontext for a chatpartner object, which provides the full presence-status and name of a partner (e.g. for the list shown next to a chat), as well as all values we would not like to have handled in the UI.
/// </summary>
public interface IChatPartnerDataContext
{
    /// <summary>
    /// Read-only so a partner's identity cannot change after the data context has been created.
    /// </summary>
    string ExternalId { get; }
    string PartnerDisplayName { get; set; }
    string PartnerStatus { get; set; }
    Brush PartnerColor { get; set; }

    IPartnerAvatarStatusViewModel PartnerAvatarStatusViewModel { get; set; }
    /// <summary>
    /// Lets the view start or stop an animation on this partner's entry from the view model.
    /// </summary>
    bool IsAnimating { get; set; }
}
