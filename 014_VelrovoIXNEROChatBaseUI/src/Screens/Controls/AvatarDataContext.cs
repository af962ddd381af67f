using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// Holds the avatar picture of one contact.
/// </summary>
public class AvatarDataContext : BaseViewModel, IAvatarDataContext
{
    private object _avatar;

    public object Avatar
    {
        get => _avatar;
        set => SetProperty(ref _avatar, value);
    }
}
