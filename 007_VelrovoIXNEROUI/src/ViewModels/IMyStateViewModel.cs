/*
 * Declares read-only presence, status message, DND, route DND, profile and dial-out route state,
 * with one command per selection that can be opened.
 */
using System.Reflection.Metadata;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.Net.Services.PresenceService;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface IMyStateViewModel
    {
        PresenceStates RawPresence { get; }
        string StatusMessage { get;  }
        /// <summary>
        /// DndState and RouteDndState each come with a matching display name string.
        /// </summary>
        DndState DndState { get;  }
        string DndStateName { get;  }
        DndState RouteDndState { get; }
        string RouteDndStateName { get; }
        string ProfileName { get;  }
        string DialoutRouteName { get;  }
        bool IsAPIOnline { get; }

        /// <summary>
        /// HasProfiles, HasRoutes and ShowRouteDnd are plain flags, kept apart from the values they
        /// relate to.
        /// </summary>
        bool HasProfiles { get; }
        bool HasRoutes { get; }

        bool ShowRouteDnd { get; }

        Command.RelayCommand OpenDndSelection { get;  }
        Command.RelayCommand OpenRouteDndSelection { get;  }
        Command.RelayCommand OpenDialoutSelection { get;  }
        Command.RelayCommand OpenProfileSelection { get;  }
    }
}
