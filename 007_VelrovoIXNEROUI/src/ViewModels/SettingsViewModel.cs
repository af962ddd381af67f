/*
 * Backs the settings dialog. Ten tab flags act as a radio group, and StartWithWindows mirrors an
 * autostart value under the current user's Run registry key. Four settings that need a restart are
 * snapshotted at construction: IsRestartRequired compares the current values with that snapshot,
 * LogChanges warns about each difference, ResetSettings writes the snapshot back, and
 * SignalRestart restarts the application. The constructor also attaches the ringtone select, play
 * and delete commands to the user settings object and corrects an autostart value that points to a
 * different executable.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.Resources;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.IXNERO.UI.Command;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public class SettingsViewModel : BindableBase
    {
        private bool generalSettingsChecked = true;
        private bool cTISettingsChecked;
        private bool soundOptionsChecked;
        private bool ringToneChecked;
        private bool callHistoryOptionsChecked;
        private bool outlookChecked;
        private bool chatOptionsChecked;
        private bool hotkeysChecked;
        private bool pickupOptionsChecked; 
        private bool extendedOptionsChecked;

        /// <summary>
        /// Run key of the current user, opened for writing in the constructor. It stays null if
        /// opening it failed.
        /// </summary>
        private RegistryKey registryKey;

        /// <summary>
        /// Command line stored as the autostart value: startUpExe when one is given, otherwise the
        /// quoted path of the running executable.
        /// </summary>
        private readonly string ExeName;

        /// <summary>
        /// Starts as whether the Run key already holds a value named after the product.
        /// </summary>
        private bool startWithWindows;
        /// <summary>
        /// These are the values, at construction time, of the four settings that only take effect
        /// after a restart. IsRestartRequired and LogChanges compare against them, and
        /// ResetSettings restores them.
        /// </summary>
        private bool initialSipLogging;
        private bool initialCtiSetting;
        private bool initialZoomSetting;
        private bool initialSWRendering;

        public IUserSettings UserSettings { get; private set; }

        /// <summary>
        /// The settings of this computer (devices, hotkeys, region), shown beside the user's.
        /// </summary>
        public LocalSettingsViewModel Local { get; }

        public bool GeneralSettingsChecked
        {
            get
            {
                return generalSettingsChecked;
            }

            // The incoming value is ignored. Any assignment, even false, selects this tab and
            // clears the others through SwitchToTab. All ten tab properties behave this way.
            set
            {
                SwitchToTab(tabs.GeneralSettings);
            }
        }

        public bool CTISettingsChecked
        {
            get
            {
                return cTISettingsChecked; 
            }

            set
            {
                SwitchToTab(tabs.CTIMode);
            }
        }

        public bool SoundOptionsChecked
        {
            get
            {
                return soundOptionsChecked;
            }

            set
            {
                SwitchToTab(tabs.SoundOptions);
            }
        }

        public bool RingToneChecked
        {
            get
            {
                return ringToneChecked;
            }

            set
            {
                SwitchToTab(tabs.RingTone);
            }
        }

        public bool CallHistoryOptionsChecked
        {
            get
            {
                return callHistoryOptionsChecked;
            }

            set
            {
                SwitchToTab(tabs.CallHistory);
            }
        }

        public bool OutlookChecked
        {
            get
            {
                return outlookChecked;
            }

            set
            {
                SwitchToTab(tabs.Outlook);
            }
        }

        public bool ChatOptionsChecked
        {
            get
            {
                return chatOptionsChecked;
            }

            set
            {
                SwitchToTab(tabs.ChatOptions);
            }
        }

        public bool HotkeysChecked
        {
            get
            {
                return hotkeysChecked;
            }

            set
            {
                SwitchToTab(tabs.Hotkeys);
            }
        }

        public bool PickupOptionsChecked
        {
            get
            {
                return pickupOptionsChecked;
            }

            set
            {
                SwitchToTab(tabs.Pickup);
            }
        }

        public bool ExtendedOptionsChecked
        {
            get
            {
                return extendedOptionsChecked;
            }

            set
            {
                SwitchToTab(tabs.Extended);
            }
        }

        public bool StartWithWindows
        {
            get => startWithWindows;
            set
            {
                // Returning early on an unchanged value keeps repeated bindings from touching the
                // registry or raising the notification again.
                if (value == startWithWindows)
                {
                    return;
                }

                startWithWindows = value;
                OnPropertyChanged(nameof(StartWithWindows));

                if (value)
                {
                    Log.Debug("Checkbox StartWithWindows checked.", tag: Tag.Settings);
                    try
                    {
                        // An existing value is left as it is; the constructor has already
                        // rewritten it if it pointed elsewhere.
                        if(registryKey.GetValue(Brandings.ProductName) == null)
                        {
                            registryKey.SetValue(Brandings.ProductName, ExeName);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Log.Error("Exception writing registry entry for autostart.", ex, tag: Tag.Settings);
                    }
                }
                else
                {
                    Log.Debug("Checkbox StartWithWindows unchecked.", tag: Tag.Settings);
                    // Passing false makes a missing value a no-op instead of an exception.
                    registryKey.DeleteValue(Brandings.ProductName, false);
                }
            }
        }

        public bool CtiAllowed => UserSettings.AllowCti;

        public bool IsRestartRequired
        {
            get
            {
                // True if any of the four settings differs from its snapshot. For example, turning
                // CTI mode on and then off again gives false.
                return initialSipLogging != UserSettings.EnableSipDetailLogging
                    || initialCtiSetting != UserSettings.SetCtiMode
                    || initialZoomSetting != UserSettings.UseZoom 
                    || initialSWRendering != UserSettings.UseSWRendering;
            }
        }

        #region "Social Features"

        public bool IsChatEnabled => UserSettings.IsChatEnabled;
        #endregion

        private readonly IApplication application;

        public SettingsViewModel(IUserSettings userSettings, IApplication application, string startUpExe)
        {
            UserSettings = userSettings;
            Local = new LocalSettingsViewModel(userSettings);
            // These commands are assigned onto the settings object so that its bindings call the
            // ringtone methods in this class.
            UserSettings.SelectRingToneCommand = new RelayCommand(SelectRingtone);
            UserSettings.PlayRingtoneCommand = new RelayCommand(PlayRingTone);
            UserSettings.DeleteRingToneCommand = new RelayCommand(DeleteRingtone);
            
            this.application = application;
            initialSipLogging = userSettings.EnableSipDetailLogging;
            initialCtiSetting = userSettings.SetCtiMode;
            initialZoomSetting = userSettings.UseZoom;
            initialSWRendering = userSettings.UseSWRendering;

            try
            {
                // The second argument opens the key writable, which the later SetValue and
                // DeleteValue calls need.
                registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                startWithWindows = registryKey.GetValue(Brandings.ProductName) != null;
            }
            catch (System.Exception ex)
            {
                Log.Error("Exception writing registry entry for autostart.", ex, tag: Tag.Settings);
            }
            // The path is quoted so that an autostart command still works when the path contains
            // spaces.
            ExeName = string.IsNullOrEmpty(startUpExe) ? "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"" : startUpExe;
            
            // If an autostart value exists but differs from ExeName, it is overwritten so that
            // autostart launches this executable. If the key could not be opened, the
            // null-conditional skips this step.
            var value = registryKey?.GetValue(Brandings.ProductName);
            if (value != null)
            {
                if (value.ToString() != ExeName)
                {
                    registryKey.SetValue(Brandings.ProductName, ExeName);
                }
            }
        }

        public void SignalRestart()
        {
            // When Zoom was on at startup and is now off, the stored Zoom refresh token is cleared
            // before restarting.
            if (initialZoomSetting && !UserSettings.UseZoom)
            {
                BusinessLayer.Settings.Instance.SetValue(SettingNames.Zoom.REFRESHTOKEN, "", log: true);
            }
            application.Restart();
        }

        /// <summary>
        /// This only writes warnings; it neither reverts settings nor restarts.
        /// </summary>
        public void LogChanges()
        {
            if (initialCtiSetting != UserSettings.SetCtiMode)
            {
                Log.Warn($"Setting CTI-Mode to [\"{UserSettings.SetCtiMode}\"] but changes will not be active until restart.", tag: Tag.Settings);
            }

            if (initialSipLogging != UserSettings.EnableSipDetailLogging)
            {
                Log.Warn($"Setting SIP-Logging to [\"{UserSettings.EnableSipDetailLogging}\"] but changes will not be active until restart.", tag: Tag.Settings);
            }

            if (initialZoomSetting != UserSettings.UseZoom)
            {
                Log.Warn($"Setting UseZoom to [\"{UserSettings.UseZoom}\"] but changes will not be active until restart.", tag: Tag.ExternalCalls);
            }

            if (initialSWRendering != UserSettings.UseSWRendering)
            {
                Log.Warn($"Setting UseSWRendering to [\"{UserSettings.UseSWRendering}\"] but changes will not be active until restart.", tag: Tag.Settings);
            }

        }

        /// <summary>
        /// After this, IsRestartRequired returns false.
        /// </summary>
        public void ResetSettings()
        {
            UserSettings.SetCtiMode = initialCtiSetting;
            UserSettings.EnableSipDetailLogging = initialSipLogging;
            UserSettings.UseZoom = initialZoomSetting;
            UserSettings.UseSWRendering = initialSWRendering;
        }

        private void SwitchToTab(tabs tab)
        {
            // Every flag is assigned so that exactly one is true. All ten are then notified, so
            // the previously selected tab also updates.
            generalSettingsChecked = tab == tabs.GeneralSettings;
            soundOptionsChecked = tab == tabs.SoundOptions;
            ringToneChecked = tab == tabs.RingTone;
            outlookChecked = tab == tabs.Outlook;
            chatOptionsChecked = tab == tabs.ChatOptions;
            hotkeysChecked = tab == tabs.Hotkeys;
            extendedOptionsChecked = tab == tabs.Extended;
            cTISettingsChecked = tab == tabs.CTIMode;
            callHistoryOptionsChecked = tab == tabs.CallHistory;
            pickupOptionsChecked = tab == tabs.Pickup;

            OnPropertyChanged(nameof(GeneralSettingsChecked));
            OnPropertyChanged(nameof(SoundOptionsChecked));
            OnPropertyChanged(nameof(RingToneChecked));
            OnPropertyChanged(nameof(OutlookChecked));
            OnPropertyChanged(nameof(ChatOptionsChecked));
            OnPropertyChanged(nameof(HotkeysChecked));
            OnPropertyChanged(nameof(ExtendedOptionsChecked));
            OnPropertyChanged(nameof(CTISettingsChecked));
            OnPropertyChanged(nameof(CallHistoryOptionsChecked));
            OnPropertyChanged(nameof(PickupOptionsChecked));
        }

        private void SelectRingtone()
        {
            Log.Debug("Button SelectRingtone clicked.");
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Wave Sound files|*.wav";
            openFileDialog.Multiselect = false;
            openFileDialog.ShowDialog();
            // Cancelling leaves FileName empty, which fails File.Exists, so CustomRingTone stays
            // unchanged.
            if (File.Exists(openFileDialog.FileName))
            {
                UserSettings.CustomRingTone = openFileDialog.FileName;
            }

        }

        private void PlayRingTone()
        {
            Log.Debug("Button PlayRingtone clicked.");
            // This acts as a toggle: stop if playing, otherwise play. RingTonePlaying is flipped
            // after either branch.
            if (UserSettings.RingTonePlaying)
            {
                BusinessLayer.Sounds.Instance.StopSound();
            }
            else
            {
                // The default speaker is switched to the ring device so that the preview plays
                // where ringing would.
                AudioDeviceManager.Instance.DefaultSpeakerDeviceName = UserSettings.DefaultRingDevice.Name;
                BusinessLayer.Sounds.Instance.PlayRingTone(UserSettings.RingTone);
            }
            UserSettings.RingTonePlaying = !UserSettings.RingTonePlaying;
        }
        private void DeleteRingtone()
        {
            // An empty string clears the custom ring tone.
            UserSettings.CustomRingTone = "";
        }

        /// <summary>
        /// Identifies which tab SwitchToTab selects.
        /// </summary>
        private enum tabs
        {
            GeneralSettings = 0,
            SoundOptions = 1,
            RingTone = 2,
            CallHistory = 3,
            Outlook = 4,
            ChatOptions = 5,
            Hotkeys = 6,
            Extended = 7,
            CTIMode = 8,
            Pickup = 9,
        }
    }

}
