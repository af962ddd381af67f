/*
 * Base window that restores its size and position from settings when its native window is created,
 * saves them when it closes, and pulls it back into view if it sits mostly off-screen. Setting
 * keys are filled with the concrete subclass's type name, so each derived window keeps its own
 * bounds. The on-screen check runs after restoring and again on every display-settings change,
 * while the subscription is held from initialization until closing.
 */
using Velrovo.IXNERO.BusinessLayer;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;

namespace Velrovo.IXNERO.UI
{
    public abstract class PositionSaverWindow : Window
    {
        /// <summary>
        /// Win32 call used only for logging; flag 0 asks for the process's GDI object count.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern uint GetGuiResources(IntPtr hProcess, uint uiFlags);
        protected abstract Identity FindIdentity();

        protected PositionSaverWindow()
        {
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Bounds are restored only in the normal state, so a maximized or minimized window
            // keeps its default size and place; each key is a format string filled with the
            // subclass name, and the current value is passed with it.
            if (WindowState == WindowState.Normal)
            {
                Left = Settings.Instance.GetDouble(
                    string.Format(SettingNames.SAVED_WINDOWPOSITION_X, GetType().Name), Left);
                Top = Settings.Instance.GetDouble(
                    string.Format(SettingNames.SAVED_WINDOWPOSITION_Y, GetType().Name), Top);
                Width = Settings.Instance.GetDouble(
                    string.Format(SettingNames.SAVED_WINDOWWIDTH, GetType().Name), Width);
                Height = Settings.Instance.GetDouble(
                    string.Format(SettingNames.SAVED_WINDOWHEIGHT, GetType().Name), Height);
            }

            WindowsInteractionHandler.Instance.DisplaySettingsChanged += Instance_DisplaySettingsChanged;

            EnsureWindowOnScreen();

            Log.Debug($"{GetType().Name}: opening window-position: x:{Left}; y:{Top}; window-size: width:{Width}; height:{Height};", null, Velrovo.UniConnect.Logging.Tag.UI);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            WindowsInteractionHandler.Instance.DisplaySettingsChanged -= Instance_DisplaySettingsChanged;

            // Skipped when maximized or minimized, so those bounds never overwrite the stored
            // normal bounds.
            if (WindowState == WindowState.Normal)
            {
                Settings.Instance.SetValue(
                    string.Format(SettingNames.SAVED_WINDOWPOSITION_X, GetType().Name), Left, true);
                Settings.Instance.SetValue(
                    string.Format(SettingNames.SAVED_WINDOWPOSITION_Y, GetType().Name), Top, true);
                Settings.Instance.SetValue(
                    string.Format(SettingNames.SAVED_WINDOWWIDTH, GetType().Name), Width, true);
                Settings.Instance.SetValue(
                    string.Format(SettingNames.SAVED_WINDOWHEIGHT, GetType().Name), Height, true);
            }

            base.OnClosing(e);

            Log.Debug($"{GetType().Name}: closing window-position: x:{Left}; y:{Top}; window-size: width:{Width}; height:{Height};", null, Velrovo.UniConnect.Logging.Tag.UI);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
        }

        void Instance_DisplaySettingsChanged(object sender, EventArgs e)
        {
            Log.Debug("Received event \"DisplaySettingsChanged\".", null, Velrovo.UniConnect.Logging.Tag.UI);
            EnsureWindowOnScreen();
        }

        void EnsureWindowOnScreen()
        {
            // A setting can turn the off-screen check off entirely.
            bool? checkWindowPositionOnStart =
                Settings.Instance.GetBool(SettingNames.CHECK_WINDOW_POSITIONS, true);
            if (!checkWindowPositionOnStart.Value)
                return;

            Delayed.RunSoonest(this, 250, delegate (object o, int i)
            {
                SafeInvoke.InvokeMethod(delegate
                {
                    // The virtual screen spans all monitors. The window counts as lost when fewer
                    // than 100 px show at the left, its left edge is within 50 px of the right
                    // end, or its top is above the screen or within 50 px of the bottom; e.g. a
                    // 0..1920 screen and an 800-wide window give Left < -700 or Left > 1870.
                    var screenMinX = SystemParameters.VirtualScreenLeft;
                    var screenMaxX = screenMinX + SystemParameters.VirtualScreenWidth;
                    var screenMinY = SystemParameters.VirtualScreenTop;
                    var screenMaxY = screenMinY + SystemParameters.VirtualScreenHeight;

                    Log.Debug($"Screen resolution: x: from [{screenMinX}] to [{screenMaxX}]; y: from [{screenMinY}] to [{screenMaxY}].", null, Velrovo.UniConnect.Logging.Tag.UI);
                    Log.Debug($"Checking window: [\"{GetType()}\"]. left={Left}; top={Top}; height={Height}; width={Width}; current GDI Objects: {GetGuiResources(Process.GetCurrentProcess().Handle, 0)}", null, Velrovo.UniConnect.Logging.Tag.UI);

                    //Check window position to move it into visible area.
                    if (Left < (screenMinX - Width + 100) || Left > screenMaxX - 50 ||
                        Top < screenMinY || Top > screenMaxY - 50)
                    {
                        Log.Debug($"Window [\"{Name}\"] needs to be repositioned.", null, Velrovo.UniConnect.Logging.Tag.UI);
                        // Moves the window to the bottom-right corner of the primary screen, e.g.
                        // a 1920x1080 screen and an 800x600 window give Left 1120, Top 480.
                        Top = Double.Round(SystemParameters.PrimaryScreenHeight - Height, 2);
                        Left = Double.Round(SystemParameters.PrimaryScreenWidth - Width, 2);
                    }
                }, this);
            }, null, 1);
        }
    }
}
