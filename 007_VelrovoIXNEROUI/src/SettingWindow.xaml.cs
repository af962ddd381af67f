/*
 * Lets the user record global hotkeys for five call and window actions by pressing them while one
 * of the hotkey text boxes has focus. Each box's Tag holds its settings key, which is used to load
 * the current value, to save a new one and to find the box's error image. Key presses come from
 * the hotkey manager's watcher, not from the text boxes. Focusing a box starts a recording, and
 * the first valid combination is saved, registered and cleared from any other box that held it.
 * Invalid or forbidden input restores the value the box had when it got focus. On closing, the
 * window may ask about a restart and then unsubscribes from the watcher, unless the close is
 * cancelled.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Velrovo.Platform.Logging;
using Velrovo.Platform.WpfHotkey;
using Velrovo.IXNERO.BusinessLayer;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.IXNERO.UI.ViewModels;
using System.Threading;
using Const = Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.UI
{
    /// <summary>
    /// Interaction logic for SettingWindow.xaml
    /// </summary>
    public partial class SettingWindow : Window
    {
        /// <summary>
        /// Stays null when the constructor returns early, which is why OnClosing checks it before
        /// unsubscribing.
        /// </summary>
        private readonly HotkeyManager hotkeyManager;
        /// <summary>
        /// All five hotkey boxes, scanned after each save so that one combination is held by only
        /// one box.
        /// </summary>
        private readonly List<TextBox> hotkeyCollection;
        /// <summary>
        /// The box currently recording; while it is null, watcher events are ignored.
        /// </summary>
        private TextBox selectedTextbox;
        /// <summary>
        /// Keyed by the same setting names that are stored in the boxes' Tags, so a box's Tag looks
        /// up its own error image.
        /// </summary>
        private readonly Dictionary<string, Image> errorImages = new Dictionary<string, Image>();

        //current state
        private string previousHotkey = "";
        /// <summary>
        /// The last display string acted on while recording; later strings that are a prefix of it
        /// are not re-evaluated.
        /// </summary>
        private string lastKeyPressString = "";
        /// <summary>
        /// The value the focused box had on focus, or after the last save, and the one restored on
        /// any rejection.
        /// </summary>
        private string initialHotKey = "";

        public SettingWindow(HotkeyManager hotkeyManager, MenuViewModel menuViewModel, SystemTray systemTray)
        {
            InitializeComponent();

            // Without a manager, everything below is skipped, including the Tags, the stored
            // values, the lookup tables and the bring-to-view subscriptions.
            if (hotkeyManager == null)
            {
                Log.Warn("HotKeyManager is null.. HotKeys settings will not take effect.");
                return;
            }
            this.hotkeyManager = hotkeyManager;
            // Recording depends on this watcher subscription, not on the text boxes' own key
            // events.
            this.hotkeyManager.HotkeyWatcher.KeyPress += HotkeyWatcher_KeyPress;

            tbHotkeyAnswerAudio.Tag = SettingNames.HOTKEY_ANSWER_HANGUP_AUDIO;
            tbHotkeyHangup.Tag = SettingNames.HOTKEY_HANGUP_CALL;
            tbHotkeyClipboard.Tag = SettingNames.HOTKEY_DIAL_FROM_CLIPBOARD;
            tbHotkeyHold.Tag = SettingNames.HOTKEY_HOLD;
            tbHotkeyResetWindowPos.Tag = SettingNames.HOTKEY_RESET_WINDOW_POSITIONS;

            // Each box shows the stored setting for its Tag, or the default constant when nothing
            // is stored.
            tbHotkeyAnswerAudio.Text = Settings.Instance.GetString((string)tbHotkeyAnswerAudio.Tag, Const.HotKeys.HOTKEY_ANSWER_HANGUP_AUDIO_DEFAULT);
            tbHotkeyHangup.Text = Settings.Instance.GetString((string)tbHotkeyHangup.Tag, Const.HotKeys.HOTKEY_HANGUP_CALL_DEFAULT);
            tbHotkeyClipboard.Text = Settings.Instance.GetString((string)tbHotkeyClipboard.Tag, Const.HotKeys.HOTKEY_DIAL_FROM_CLIPBOARD_DEFAULT);
            tbHotkeyHold.Text = Settings.Instance.GetString((string)tbHotkeyHold.Tag, Const.HotKeys.HOTKEY_HOLD_DEFAULT);
            tbHotkeyResetWindowPos.Text = Settings.Instance.GetString((string)tbHotkeyResetWindowPos.Tag, Const.HotKeys.HOTKEY_RESET_WINDOW_POSITIONS_DEFAULT);

            errorImages = new Dictionary<string, Image> {
                { SettingNames.HOTKEY_ANSWER_HANGUP_AUDIO, imageAnswerAudioError },
                { SettingNames.HOTKEY_HANGUP_CALL, imageHangupError },
                { SettingNames.HOTKEY_DIAL_FROM_CLIPBOARD, imageClipboardError },
                { SettingNames.HOTKEY_HOLD, imageHoldError },
                { SettingNames.HOTKEY_RESET_WINDOW_POSITIONS, imageResetWindowPosError },
            };
            hotkeyCollection = new List<TextBox> { tbHotkeyAnswerAudio, tbHotkeyClipboard, tbHotkeyHangup, tbHotkeyHold, tbHotkeyResetWindowPos };
            // The closed handler is attached before the subscriptions, so every handler added
            // below is also removed when the window closes.
            this.Closed += (s, e) =>
            {
                menuViewModel.BringToview -= OnBringToView;
                if (systemTray != null)
                    systemTray.BringToView -= OnBringToView;
            };
            menuViewModel.BringToview += OnBringToView;
            if (systemTray != null)
            {
                systemTray.BringToView += OnBringToView;
            }
        }

        private void OnBringToView(object sender, EventArgs e)
        {
            BringToView();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancel resets the settings and keeps the window open. It returns before the watcher
            // is unsubscribed, so recording keeps working.
            if (((SettingsViewModel)DataContext).IsRestartRequired)
            {
                switch (MessageBox.Show(this, Properties.Resources.RestartRequired, Properties.Resources.Settings, MessageBoxButton.YesNoCancel))
                {
                    case MessageBoxResult.Yes:
                        ((SettingsViewModel)DataContext).SignalRestart();
                        break;

                    case MessageBoxResult.No:
                        ((SettingsViewModel)DataContext).LogChanges();
                        break;

                    case MessageBoxResult.Cancel:
                        ((SettingsViewModel)DataContext).ResetSettings();
                        e.Cancel = true;
                        return;
                }
            }

            if (hotkeyManager != null)
                hotkeyManager.HotkeyWatcher.KeyPress -= HotkeyWatcher_KeyPress;

            base.OnClosing(e);
        }

        private void BringToView()
        {
            var desktopWorkingArea = SystemParameters.WorkArea;
            // Centres the window in the work area. For example, with a work area 1920 wide
            // starting at 0 and a window 600 wide, Left becomes (1920 - 600) / 2 + 0 = 660.
            Left = (desktopWorkingArea.Width - Width) / 2 + desktopWorkingArea.Left;
            Top = (desktopWorkingArea.Height - Height) / 2 + desktopWorkingArea.Top;
        }

        /// <summary>
        /// Decides whether a string that is not yet a valid hotkey may still grow into one. Empty
        /// strings, strings such as "Ctrl-" that contain a dash, and strings starting with "F" that
        /// are longer than one character pass. A lone "A" fails and is rejected at once.
        /// </summary>
        private bool CanHotkeyTheoreticallyBecomeValid(string keyString)
        {
            if (keyString == "") return true;
            if (keyString.StartsWith("F")) if (keyString.Length>1) return true;
            if (keyString.Contains("-")) return true;
            return false;
        }

        private bool IsValidHotkey(string keyString)
        {
            // Rejects forbidden strings first, so "Ctrl-C" is invalid despite its dash. "Ctrl-"
            // with only a modifier fails the trailing-dash check, "Ctrl-K" passes, "F5" passes and
            // a plain "K" fails.
            if (forbiddenHotkeys.Contains(keyString)) return false;
            if (keyString.EndsWith("-")) return false;
            if (keyString.Contains("-")) return true;

            //los F1, F2, ..., F12
            if (keyString.StartsWith("F")) if (keyString.Length > 1) return true;

            //es gilt zu beachten, dass nun alle nicht allowed hotkeys gefiltert wurden die NUR aus F Tasten bestehen.
            return false;
        }

        private void HotkeyWatcher_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (selectedTextbox == null)
            {
                return;
            }

            var txt = ((HotkeyEventArgs)e).ToUserDisplayString();

            //saftey
            if (forbiddenHotkeys.Contains(txt))
            {
                // Forbidden strings containing "Tab" restore the box without flashing the error
                // image.
                if (!txt.Contains("Tab"))
                {
                    HotkeyNotAllowed(errorImages[(string)selectedTextbox.Tag]);
                }
                selectedTextbox.Text = initialHotKey;
                return;
            }

            //letzten hotkey freigeben
            if (e.KeyDown)
            {
                // The hotkey held when the box got focus is unregistered on the first key down
                // that forms a valid combination, just before the new one is registered. It runs
                // at most once per focus, because previousHotkey is then emptied.
                if (previousHotkey != "" && IsValidHotkey(txt))
                {
                    var argsUnregister = new HotkeyEventArgs(previousHotkey);
                    hotkeyManager.HotkeyWatcher.UnregisterHotkey(argsUnregister.Key, argsUnregister.Shift, argsUnregister.Alt, argsUnregister.Control, argsUnregister.Win);
                    previousHotkey = "";
                }
            }

            // A string that is a prefix of the last one, including the empty string, skips this
            // block and only reaches the key-up check below. For example, pressing Ctrl shows
            // "Ctrl-" and keeps recording, and adding K gives "Ctrl-K", which is saved.
            if (!lastKeyPressString.StartsWith(txt))
            { // hinzufügen/entfernen des klickes kann eingabe weder zu valid noch zu invalid machen
                lastKeyPressString = txt;

                selectedTextbox.Text = txt != "" ? txt : initialHotKey;

                if (IsValidHotkey(txt))
                {
                    // Any other box showing the same combination has its text and stored setting
                    // cleared, so the new binding replaces the old one.
                    hotkeyCollection.Where(x => x.Tag != selectedTextbox.Tag && x.Text == selectedTextbox.Text).ToList().ForEach(x =>
                   {
                       Settings.Instance.SetValue((string)x.Tag, "", true);
                       x.Text = "";
                   });
                    SaveHotkey(selectedTextbox, txt);
                    // Ends the recording. Later watcher events are ignored until a box gets focus
                    // again.
                    Keyboard.ClearFocus();
                    selectedTextbox = null;
                }
                else if (!CanHotkeyTheoreticallyBecomeValid(txt))
                {
                    HotkeyNotAllowed(errorImages[(string)selectedTextbox.Tag]);
                    selectedTextbox.Text = initialHotKey;
                }
                return;
            }

            // A key-up while the last string is still invalid, for example releasing Ctrl after
            // "Ctrl-", puts the box back to its starting value.
            if (e.KeyUp && !IsValidHotkey(lastKeyPressString))
            {//war, wenigstenz erst, ein einzelner modifier -> reset
                selectedTextbox.Text = initialHotKey;
                lastKeyPressString = "";
            }
        }

        private void tbHotkey_GotFocus(object sender, RoutedEventArgs e)
        {
            selectedTextbox = (TextBox)sender;
            initialHotKey = selectedTextbox.Text; //update initialhotkey

            // Kept so that the watcher can unregister this binding once a valid replacement is
            // pressed.
            previousHotkey = selectedTextbox.Text;
            lastKeyPressString = "";
        }

        private void tbHotkey_LostFocus(object sender, RoutedEventArgs e)
        {
            // Text left in a half-finished state such as "Ctrl-" is not kept when focus moves
            // away.
            if (selectedTextbox != null && !IsValidHotkey(selectedTextbox.Text))
            {
                selectedTextbox.Text = initialHotKey;
            }
            selectedTextbox = null;

            lastKeyPressString = "";
            // Clearing this means that a later focus on another box never unregisters this box's
            // hotkey.
            previousHotkey = "";
        }

        private void SaveHotkey(TextBox textBox, string keyString)
        {
            if (textBox != null)
            {
                Log.Debug($@"Setting hotkey: Tag={textBox.Tag}; value={keyString};");
                // The setting is written before the watcher registration and the manager reload.
                Settings.Instance.SetValue((string)textBox.Tag, keyString, true);

                var args = new HotkeyEventArgs(keyString);
                hotkeyManager.HotkeyWatcher.RegisterHotkey(args.Key, args.Shift, args.Alt, args.Control, args.Win);

                // The new key becomes both the restore value and the binding to unregister next
                // time.
                lastKeyPressString = "";
                initialHotKey = keyString;
                previousHotkey = keyString;

                hotkeyManager.LoadHotkeys();
            }
        }

        private void tbHotkey_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System) e.Handled = true; // Cancels keydown event for system keys.
        }

        /// <summary>
        /// Flashes the given error image for about one second on a background thread, with each
        /// visibility change passed through SafeInvoke together with this window. Each rejection
        /// starts its own thread.
        /// </summary>
        private void HotkeyNotAllowed(Image infoImage)
        {
            // Clearing this makes the next key press be evaluated again instead of being treated
            // as a prefix.
            lastKeyPressString = "";
            new Thread(new ParameterizedThreadStart(img =>
            {
                SafeInvoke.InvokeMethod(() =>
                {
                    ((Image)img).Visibility = Visibility.Visible;
                }, this);
                Thread.Sleep(1000);
                // An exception from hiding the image is swallowed, so it cannot end the background
                // thread unhandled.
                try
                {
                    SafeInvoke.InvokeMethod(() =>
                    {
                        ((Image)img).Visibility = Visibility.Hidden;
                    }, this);
                }
                catch { }
            })).Start(infoImage);
        }

        #region ForbiddenHotkeys
        /// <summary>
        /// Matched exactly against the watcher's display strings. It is checked both on every key
        /// press and inside IsValidHotkey, which also covers the check made on losing focus.
        /// </summary>
        private static List<string> forbiddenHotkeys = new List<string>(){
                "Escape",
                "Ctrl-Escape",
                "Win-Escape",
                "Space",
                "Return",
                "Enter",
                "Tab",
                "Shift-Tab",
                "Alt-Tab",
                "Win-Tab",
                "Backspace",
                "Ctrl-F4",
                "Alt-F4",
                "Alt-Ctrl-Delete",
                "PrintScreen",
                "Alt-PrintScreen",
                "NumLock",
                "Capital",
                "Win-L",
                "Win-M",
                "Win-E",
                "Win-Oemplus",
                "Win-OemMinus",
                "Ctrl-A",
                "Ctrl-X",
                "Ctrl-C",
                "Ctrl-V",
                "Ctrl-S",
                "Ctrl-W",
                "Shift-Ctrl-Escape",
            };
        //https://download.microsoft.com/download/3/1/6/316bc291-236c-4462-bb76-259e567bc099/microsoft_windows_7_keyboard_shortcuts.pdf
        #endregion
    }
}
