using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Platform.Logging;
using Brandings = Velrovo.IXNERO.Resources.Brandings;
using LogTag = Velrovo.UniConnect.Logging.Tag;
using SearchManager = Velrovo.UniConnect.SearchEngine.SearchManager;
using SettingNames = Velrovo.IXNERO.Resources.Const.SettingNames;

namespace Velrovo.IXNERO.UI
{
    /// <summary>
    /// What the client adds to the application: the branding's theme, the restart the settings
    /// ask for, the operator screen of a login made in the login window, and the dialling of the
    /// number the client was started with.
    /// </summary>
    public partial class App : IApplication
    {
        /// <summary>
        /// Puts the theme of the server's domain (Brandings.DomainThemes), else the branding's
        /// default theme, in place of the theme loaded before.
        /// </summary>
        public static void ApplyTheme(string serverName)
        {
            var theme = Brandings.DomainThemes.FirstOrDefault(t => !string.IsNullOrEmpty(serverName) && serverName.EndsWith(t.Key, StringComparison.OrdinalIgnoreCase)).Value
                ?? Brandings.THEME_DEFAULT;
            var dictionaries = Current.Resources.MergedDictionaries;
            var source = new Uri(theme, UriKind.Relative);
            if (dictionaries.Count == 1 && dictionaries[0].Source == source)
            {
                return;
            }
            dictionaries.Clear();
            dictionaries.Add(new ResourceDictionary { Source = source });
        }

        /// <summary>
        /// The operator screen of an identity that logged in in the login window, as App opens it
        /// for a provisioned operator identity, with the tray icon unless the visible mode is set.
        /// </summary>
        internal void ShowOperatorScreen(Identity identity)
        {
            SystemTray tray = null;
            if (!identity.IsVisibleMode)
            {
                tray = new SystemTray { DataContext = identity };
                tray.Show();
            }
            var viewModel = new OperatorViewModel(identity, identity, identity.EnvironmentManager, identity.TeamService, identity.PresenceService, identity, identity, identity.CallHistory, identity, identity.ActiveCallManager, identity.DndHandling, identity.DndHandling, identity.RoutesManager, SearchManager.Instance, identity.CallCenterTeams, identity, identity, identity.UserSettings, identity, identity, identity, identity.SetForward);
            var screen = new OperatorScreen(identity.EnvironmentManager, tray) { DataContext = viewModel };
            screen.Show();
        }

        /// <summary>
        /// Dials the number the client was started with (callto:/tel:), at the first login after
        /// the start only: the number is taken.
        /// </summary>
        internal static void DialCallToNumber(ICallService callService)
        {
            var number = CallToNumber;
            if (string.IsNullOrEmpty(number))
            {
                return;
            }
            CallToNumber = "";
            Log.Info($"Calling the number the client was started with: number=\"{number}\";", tag: LogTag.Dialing);
            Task.Run(() => callService.InitiateCall(number));
        }

        /// <summary>
        /// Starts the client again (settings that apply at start): the new process is let past
        /// the single-instance check by RESTARTAPP, and this one ends.
        /// </summary>
        public void Restart()
        {
            Log.Info("Restarting the client.", tag: LogTag.Application);
            Settings.Instance.SetValue(SettingNames.RESTARTAPP, true);
            Process.Start(new ProcessStartInfo(Environment.ProcessPath) { UseShellExecute = false });
            Shutdown();
        }
    }
}
