using System.Windows.Media;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels
{
    /// <summary>
    /// Another part of the whole presence indicator, the part containing the styles of indicators for the presence.
    /// </summary>
    public interface IPresenceDataContext
    {
        /// <summary>
        /// Either a generic visualisation (online, away, busy) or a custom one, settable from the ChatBase (e.g. meeting, break)
        /// </summary>
        ImageSource? Icon { get; set; }
        /// <summary>
        /// A generic status text that can be seen when hovering over the presence-icon.
        /// </summary>
        public string StatusText { get; set; }
        /// <summary>
        /// Determines blinking-behaviour. Should be true when a status can be set by the user but not vice versa. (effectively meaning "customized")
        /// </summary>
        public bool Blinking { get; set; }
        /// <summary>
        /// Whether the presence indicator is shown at all.
        /// </summary>
        public bool Visibility { get; set; }
        /// <summary>
        /// A null value is allowed by the signature; how it is shown is up to the implementation.
        /// </summary>
        void SetPresence(Available? avail);
        void SetExternalPresence(ExternalPresenceStates state);
    }
}
