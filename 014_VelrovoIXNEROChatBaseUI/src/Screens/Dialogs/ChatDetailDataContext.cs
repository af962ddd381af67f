/*
 * Carries one chat's display data for the group dialog and holds its partner avatar status view
 * model.
 */
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using System.Runtime.CompilerServices;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Dialogs;

public class ChatDetailDataContext : IChatDetailDataContext, IViewModelUnload
{
    public string ExternalId { get; set; }
    public string DisplayName { get; set; }
    public string GroupName { get; set; }
    public string PhoneNumber { get; set; }
    public bool IsNotPartOf { get; set; }
    
    public IPartnerAvatarStatusViewModel PartnerAvatarStatusViewModel { get; set; }
    
    /// <summary>
    /// Unloads the avatar view model when it supports IViewModelUnload, then drops the reference so
    /// a second call does nothing.
    /// </summary>
    public void Unload()
    {
        (PartnerAvatarStatusViewModel as IViewModelUnload)?.Unload();
        PartnerAvatarStatusViewModel = null;
    }
}
