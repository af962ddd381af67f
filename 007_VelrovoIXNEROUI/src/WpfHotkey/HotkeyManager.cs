using System;
using System.Windows;
using System.Windows.Interop;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.Platform.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.Platform.WpfHotkey;

/// <summary>
/// The global hotkeys of a main window, as the hotkey settings name them: the reset of the window
/// positions always, the call hotkeys (answer/hang up, hang up, dial from the clipboard, hold)
/// when hotkeys are on and each is on.
/// </summary>
public class HotkeyManager
{
    private readonly Window window;

    /// <summary>
    /// Raised when a hotkey setting that is not a combination changed (on/off), so the hotkeys
    /// are loaded again.
    /// </summary>
    public static event EventHandler HotkeySettingsChanged;

    public static void OnHotkeySettingsChanged() => HotkeySettingsChanged?.Invoke(null, EventArgs.Empty);

    public HotkeyManager(Window window)
    {
        this.window = window;
    }

    /// <summary>
    /// Null until StartHotkeyWatcher ran.
    /// </summary>
    public HotkeyWatcher HotkeyWatcher { get; private set; }

    public static string HotkeyResetWindowPositions => Settings.Instance.GetString(SettingNames.HOTKEY_RESET_WINDOW_POSITIONS, HotKeys.HOTKEY_RESET_WINDOW_POSITIONS_DEFAULT);
    public static string HotkeyAnswerHangupAudio => Settings.Instance.GetString(SettingNames.HOTKEY_ANSWER_HANGUP_AUDIO, HotKeys.HOTKEY_ANSWER_HANGUP_AUDIO_DEFAULT);
    public static string HotkeyHangupCall => Settings.Instance.GetString(SettingNames.HOTKEY_HANGUP_CALL, HotKeys.HOTKEY_HANGUP_CALL_DEFAULT);
    public static string HotkeyDialFromClipboard => Settings.Instance.GetString(SettingNames.HOTKEY_DIAL_FROM_CLIPBOARD, HotKeys.HOTKEY_DIAL_FROM_CLIPBOARD_DEFAULT);
    public static string HotkeyHold => Settings.Instance.GetString(SettingNames.HOTKEY_HOLD, HotKeys.HOTKEY_HOLD_DEFAULT);

    /// <summary>
    /// Needs the window's handle, so it is called from SourceInitialized on. The watcher stops
    /// when the window closes.
    /// </summary>
    public void StartHotkeyWatcher()
    {
        if (HotkeyWatcher != null)
        {
            return;
        }
        HotkeyWatcher = new HotkeyWatcher(new WindowInteropHelper(window).EnsureHandle());
        HotkeySettingsChanged += HotkeyManager_HotkeySettingsChanged;
        window.Closed += (s, e) =>
        {
            HotkeySettingsChanged -= HotkeyManager_HotkeySettingsChanged;
            HotkeyWatcher.Dispose();
        };
        LoadHotkeys();
    }

    private void HotkeyManager_HotkeySettingsChanged(object sender, EventArgs e)
    {
        window.Dispatcher.BeginInvoke(new Action(LoadHotkeys));
    }

    /// <summary>
    /// Registers the hotkeys the settings hold now, in place of the ones registered before.
    /// </summary>
    public void LoadHotkeys()
    {
        if (HotkeyWatcher == null)
        {
            return;
        }
        HotkeyWatcher.UnregisterAll();
        Register(HotkeyResetWindowPositions);
        if (!Settings.Instance.GetBool(SettingNames.USE_HOTKEYS, true))
        {
            return;
        }
        if (Settings.Instance.GetBool(SettingNames.USE_ANSWERAUDIO, true)) Register(HotkeyAnswerHangupAudio);
        if (Settings.Instance.GetBool(SettingNames.USE_HANGUP, true)) Register(HotkeyHangupCall);
        if (Settings.Instance.GetBool(SettingNames.USE_DIALCLIPBOARD, true)) Register(HotkeyDialFromClipboard);
        if (Settings.Instance.GetBool(SettingNames.USE_HOLD, true)) Register(HotkeyHold);
    }

    private void Register(string keyString)
    {
        if (string.IsNullOrEmpty(keyString))
        {
            return;
        }
        var args = new HotkeyEventArgs(keyString);
        if (!HotkeyWatcher.RegisterHotkey(args.Key, args.Shift, args.Alt, args.Control, args.Win))
        {
            Log.Warn($"Hotkey could not be registered: \"{keyString}\";", tag: Velrovo.UniConnect.Logging.Tag.UI);
        }
    }
}
