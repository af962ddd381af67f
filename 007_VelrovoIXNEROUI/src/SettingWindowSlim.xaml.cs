/*
 * Captures, stores and registers four global hotkeys, each typed into a textbox whose Tag holds
 * its settings key. Focusing a box records its text as the baseline, and key events from the
 * hotkey watcher then update that box until a valid combination appears. A valid combination
 * clears the same value from any other box, is written to settings and registered with the
 * watcher, and the manager then reloads its hotkeys. Forbidden or hopeless input restores the
 * baseline and flashes that box's error image for one second. Closing may ask about a restart and
 * then detaches the key handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Velrovo.IXNERO.BusinessLayer;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Platform.Logging;
using Velrovo.Platform.WpfHotkey;
using Velrovo.UniConnect.Logging;
using MessageBox = System.Windows.MessageBox;

namespace Velrovo.IXNERO.UI
{
    /// <summary>
    /// Setting window for locally storing custom settings
    /// </summary>
    public partial class SettingWindowSlim
    {
        /// <summary>
        /// list of descrete keys which are forbidden for registration as hotkey
        /// </summary>
        static List<string> forbiddenHotkeys = new List<string>() { "Escape", "Ctrl-Escape", "Win-Escape", "Space", "Return", "Enter", "Tab", "Shift-Tab", "Alt-Tab", "Win-Tab",
            "Backspace", "Ctrl-F4", "Alt-F4", "Alt-Ctrl-Delete", "PrintScreen", "Alt-PrintScreen", "NumLock", "Capital", "Win-L", "Win-M", "Win-E", "Win-Oemplus",
            "Win-OemMinus" ,"Ctrl-A", "Ctrl-X", "Ctrl-C", "Ctrl-V", "Ctrl-S", "Ctrl-W", "Shift-Ctrl-Escape" };

        /// <summary>
        /// Stays null when the constructor returns early; in that case hotkeyCollection stays null
        /// and the key handler is never attached, so no capture happens.
        /// </summary>
        private readonly HotkeyManager hotkeyManager;
        private readonly List<System.Windows.Controls.TextBox> hotkeyCollection;
        private readonly Dictionary<string, System.Windows.Controls.Image> errorImages = new();
        /// <summary>
        /// Box currently capturing keys; while it is null, watcher key events are ignored.
        /// </summary>
        private System.Windows.Controls.TextBox selectedTextbox;
        /// <summary>
        /// Combination registered for the focused box when it gained focus; it is unregistered once
        /// a new valid combination is pressed and is then cleared so this happens only once.
        /// </summary>
        private string previousHotkey = "";
        /// <summary>
        /// Last display string shown, used to skip repeated events and shorter prefixes of what was
        /// already shown.
        /// </summary>
        private string lastKeyPressString = "";
        /// <summary>
        /// Text restored whenever capture fails.
        /// </summary>
        private string initialHotKey = "";

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="hotkeyManager">Manager for setting custom HotKeys</param>
        public SettingWindowSlim(HotkeyManager hotkeyManager, MenuViewModel menuViewModel, SystemTray systemTray)
        {
            InitializeComponent();

            //Navigation from Call or Organizer Screens?
            if (hotkeyManager == null)
            {
                Log.Warn("HotKeyManager is null.. HotKeys settings will not take effect.");
                return;
            }

            this.hotkeyManager = hotkeyManager;
            this.hotkeyManager.HotkeyWatcher.KeyPress += HotkeyWatcher_KeyPress;

            // Each Tag is the settings key used to read and write the value and to find the box's
            // error image.
            tbHotkeyAnswerAudio.Tag = SettingNames.HOTKEY_ANSWER_HANGUP_AUDIO;
            tbHotkeyHangup.Tag = SettingNames.HOTKEY_HANGUP_CALL;
            tbHotkeyClipboard.Tag = SettingNames.HOTKEY_DIAL_FROM_CLIPBOARD;
            tbHotkeyHold.Tag = SettingNames.HOTKEY_HOLD;

            // get current hotkey-settings
            tbHotkeyAnswerAudio.Text = Settings.Instance.GetString((string)tbHotkeyAnswerAudio.Tag, HotKeys.HOTKEY_ANSWER_HANGUP_AUDIO_DEFAULT);
            tbHotkeyHangup.Text = Settings.Instance.GetString((string)tbHotkeyHangup.Tag, HotKeys.HOTKEY_HANGUP_CALL_DEFAULT);
            tbHotkeyClipboard.Text = Settings.Instance.GetString((string)tbHotkeyClipboard.Tag, HotKeys.HOTKEY_DIAL_FROM_CLIPBOARD_DEFAULT);
            tbHotkeyHold.Text = Settings.Instance.GetString((string)tbHotkeyHold.Tag, HotKeys.HOTKEY_HOLD_DEFAULT);

            // Keys must match the Tags exactly, because the key handler indexes this dictionary by
            // the focused box's Tag.
            this.errorImages = new Dictionary<string, System.Windows.Controls.Image>() {
                { SettingNames.HOTKEY_ANSWER_HANGUP_AUDIO, imageAnswerAudioError },
                { SettingNames.HOTKEY_HANGUP_CALL, imageHangupError },
                { SettingNames.HOTKEY_DIAL_FROM_CLIPBOARD, imageClipboardError },
                { SettingNames.HOTKEY_HOLD, imageHoldError }
            };
            // Used to find other boxes that already hold the same combination.
            this.hotkeyCollection = new List<System.Windows.Controls.TextBox>() { tbHotkeyAnswerAudio, tbHotkeyClipboard, tbHotkeyHangup, tbHotkeyHold };

            if (menuViewModel != null)
            {
                menuViewModel.BringToview += (s, e) => BringToView();
            }
            if (systemTray != null)
            {
                systemTray.BringToView += (s, e) => BringToView();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Requires DataContext to be a SettingsViewModel.
            if (((SettingsViewModel)DataContext).IsRestartRequired)
            {
                var result = MessageBox.Show(this, Properties.Resources.RestartRequired, Properties.Resources.Settings, MessageBoxButton.YesNoCancel);

                switch (result)
                {
                    case MessageBoxResult.Yes:
                        ((SettingsViewModel)DataContext).SignalRestart();
                        break;
                    case MessageBoxResult.No:
                        ((SettingsViewModel)DataContext).LogChanges();
                        break;
                    // Cancel reverts the settings and keeps the window open; the early return
                    // leaves the key handler attached, since the window stays in use.
                    case MessageBoxResult.Cancel:
                        ((SettingsViewModel)DataContext).ResetSettings();
                        e.Cancel = true;
                        return;
                }
            }

            if (this.hotkeyManager != null)
            {
                this.hotkeyManager.HotkeyWatcher.KeyPress -= HotkeyWatcher_KeyPress;
            }

            base.OnClosing(e);
        }

        private void BringToView()
        {
            var workingArea = SystemParameters.WorkArea;
            // Centers the window in the work area: width 1920, left 0 and window width 400 give
            // (1920 - 400) / 2 + 0 = 760.
            this.Left = (workingArea.Width - this.Width) / 2 + workingArea.Left;
            this.Top = (workingArea.Height - this.Height) / 2 + workingArea.Top;
        }

        bool CanHotkeyTheoreticallyBecomeValid(string keyString)
        { 
            // True for an empty string, a string starting with "F" longer than one character, or
            // any string with "-", so a partial combination such as "Ctrl-" keeps capture going
            // while "A" does not.
            return (keyString == "") || ((keyString.StartsWith("F") && (keyString.Length > 1)) || keyString.Contains("-"));
        }

        bool IsValidHotkey(string keyString)
        {
            // Examples: "Ctrl-C" is forbidden, "Ctrl-" ends with "-" and is incomplete, "K" has no
            // modifier and does not start with "F", while "F5" and "Ctrl-K" pass.
            if (forbiddenHotkeys.Contains(keyString))
                return false;
            if (keyString.EndsWith("-"))
                return false;
            if (!keyString.Contains("-"))
            {
                if ((!keyString.StartsWith("F")) || (keyString.Length <= 1))
                    //If no modifier, only reliable keys allowed (F1-F12)
                    return false;
            }
            return true;
        }
        private void HotkeyWatcher_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (selectedTextbox != null)
            {
                string pressedKeyString = e.ToUserDisplayString();

                // hotkey not allowed (i.e just Escape)
                if (forbiddenHotkeys.Contains(pressedKeyString))
                {
                    // Tab combinations are rejected silently, without the error image, but still
                    // restore the baseline.
                    if (!pressedKeyString.Contains("Tab"))
                        HotkeyNotAllowed(errorImages[(string)selectedTextbox.Tag]);
                    this.selectedTextbox.Text = this.initialHotKey;
                    return;
                }

                //Unreg prev hotkey
                if (e.KeyDown && previousHotkey != "" && IsValidHotkey(pressedKeyString))
                {
                    var previousKeyString = new HotkeyEventArgs(previousHotkey);
                    this.hotkeyManager.HotkeyWatcher.UnregisterHotkey(previousKeyString.Key, previousKeyString.Shift, previousKeyString.Alt, previousKeyString.Control, previousKeyString.Win);
                    previousHotkey = "";
                }

                // Step over, until we have a stable result.
                if (!lastKeyPressString.StartsWith(pressedKeyString))
                {
                    lastKeyPressString = pressedKeyString;

                    selectedTextbox.Text = pressedKeyString != "" ? pressedKeyString : this.initialHotKey;

                    if (IsValidHotkey(pressedKeyString))
                    {
                        //clear settings of a duplicate hotkey
                        this.hotkeyCollection.Where(x => ((string)x.Tag != (string)selectedTextbox.Tag) && x.Text == selectedTextbox.Text).ToList()
                            .ForEach(x =>
                            {
                                Settings.Instance.SetValue((string)x.Tag, "", true);
                                x.Text = "";
                            });
                        SaveHotkey(selectedTextbox, pressedKeyString);
                        Keyboard.ClearFocus();
                        // Clearing the selection stops the following key-up events from editing or
                        // reverting the saved box.
                        this.selectedTextbox = null;
                        return;
                    }

                    // Strings that cannot grow into a valid combination, e.g. a lone "A", are
                    // rejected at once.
                    if (!(CanHotkeyTheoreticallyBecomeValid(pressedKeyString)))
                    {
                        HotkeyNotAllowed(errorImages[(string)selectedTextbox.Tag]);
                        this.selectedTextbox.Text = this.initialHotKey;
                        return;
                    }
                }
                else if (e.KeyUp)
                {
                    // On release, a shown string that is still incomplete, e.g. "Ctrl-", is
                    // reverted, and lastKeyPressString is reset so the next press is processed.
                    if (!IsValidHotkey(lastKeyPressString))
                    {
                        this.selectedTextbox.Text = this.initialHotKey;
                        lastKeyPressString = "";
                    }
                }
            }
        }

        // makes a hotkey textbox editable and in a temporary state
        private void tbHotkey_GotFocus(object sender, RoutedEventArgs e)
        {
            // Baseline, registration to release and prefix tracking all start from the box's
            // current text.
            this.selectedTextbox = (System.Windows.Controls.TextBox)sender;
            this.initialHotKey = this.selectedTextbox.Text;
            this.previousHotkey = this.selectedTextbox.Text;
            this.lastKeyPressString = "";
        }

        private void tbHotkey_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.selectedTextbox != null)
            {
                // Leaving a box with incomplete or forbidden text, including empty text, restores
                // the baseline.
                if (!IsValidHotkey(this.selectedTextbox.Text))
                {
                    this.selectedTextbox.Text = this.initialHotKey;
                }
            }
            this.selectedTextbox = null;
            this.lastKeyPressString = "";
            this.previousHotkey = "";
        }

        // applies custom hotkeys
        private void SaveHotkey(System.Windows.Controls.TextBox textBox, string keyString)
        {
            if (textBox != null)
            {
                Log.Debug($"Setting hotkey: Tag={(string)textBox.Tag}; value={keyString};");
                // Persists first, then registers, so the stored value and the registration
                // describe the same combination.
                Settings.Instance.SetValue((string)textBox.Tag, keyString, true);

                //Register new hotkey
                var newKeyString = new HotkeyEventArgs(keyString);
                this.hotkeyManager.HotkeyWatcher.RegisterHotkey(newKeyString.Key, newKeyString.Shift, newKeyString.Alt, newKeyString.Control, newKeyString.Win);

                this.lastKeyPressString = "";
                this.initialHotKey = keyString;
                // Makes the new combination the one released if the user presses another valid one
                // while the box still has focus.
                this.previousHotkey = keyString;

                // Runs after the setting is stored and the combination registered.
                this.hotkeyManager.LoadHotkeys();
            }
        }

        private void tbHotkey_KeyDown(object sender, KeyEventArgs e)
        {
            // system key presses are not passed on to the textbox
            if (e.Key == Key.System)
                e.Handled = true;
        }

        // display error image
        void HotkeyNotAllowed(System.Windows.Controls.Image infoImage)
        {
            // Reset so that pressing the same rejected string again is processed rather than
            // skipped as a repeat.
            lastKeyPressString = "";
                                
            // A separate thread keeps the one-second display from blocking the UI; both visibility
            // changes go through SafeInvoke with this window.
            new System.Threading.Thread((img) =>
            {
                SafeInvoke.InvokeMethod(() => ((System.Windows.Controls.Image)img).Visibility = Visibility.Visible, this);
                System.Threading.Thread.Sleep(1000);
                try 
                {
                    SafeInvoke.InvokeMethod(() => ((System.Windows.Controls.Image)img).Visibility = Visibility.Hidden, this);
                }
                catch
                {
                }
            }).Start(infoImage);
        }
    }
}
