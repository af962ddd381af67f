using System.Windows.Media;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Properties;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// The presence icon of one contact: the chat presence, or the presence the host reports while it
/// reports one other than None.
/// </summary>
public class PresenceDataContext : BaseViewModel, IPresenceDataContext
{
    private Available? _availability;
    private ExternalPresenceStates _externalPresence = ExternalPresenceStates.None;
    private ImageSource? _icon;
    private string _statusText;
    private bool _blinking;
    private bool _visibility = true;

    public static PresenceDataContext CreatePresence(Available? state)
    {
        var presence = new PresenceDataContext();
        presence.SetPresence(state);
        return presence;
    }

    public static PresenceDataContext CreatePresence(ExternalPresenceStates state, string statusMessage)
    {
        var presence = new PresenceDataContext();
        presence.SetExternalPresence(state);
        presence.StatusText = statusMessage;
        return presence;
    }

    public ImageSource? Icon
    {
        get => _icon;
        set => SetProperty(ref _icon, value);
    }

    public string StatusText
    {
        get => _statusText;
        set => SetProperty(ref _statusText, value);
    }

    public bool Blinking
    {
        get => _blinking;
        set => SetProperty(ref _blinking, value);
    }

    public bool Visibility
    {
        get => _visibility;
        set => SetProperty(ref _visibility, value);
    }

    public void SetPresence(Available? avail)
    {
        _availability = avail;
        UpdateIcon();
    }

    /// <summary>
    /// A host presence other than None is a customized one: it blinks and shows as busy.
    /// </summary>
    public void SetExternalPresence(ExternalPresenceStates state)
    {
        _externalPresence = state;
        Blinking = state != ExternalPresenceStates.None;
        UpdateIcon();
    }

    private void UpdateIcon()
    {
        var icon = _externalPresence != ExternalPresenceStates.None
            ? Resources.Presence_busy_small
            : _availability switch
            {
                Available.Online or Available.Free2Chat => Resources.Presence_available_small,
                Available.Away or Available.ExtendedAway => Resources.Presence_away_small,
                Available.DoNotDisturb => Resources.Presence_dnd_small,
                Available.Offline => Resources.Presence_offline_small,
                _ => Resources.Presence_unknown_small
            };
        Icon = icon.ToBitmapImageOptimized();
    }
}
