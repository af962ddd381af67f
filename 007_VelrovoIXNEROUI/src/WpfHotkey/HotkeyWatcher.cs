using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Velrovo.Platform.WpfHotkey;

/// <summary>
/// Global hotkeys of one window through the Windows API (RegisterHotKey, WM_HOTKEY on the window's
/// message hook), and every key going down or up through a low-level keyboard hook, for the
/// settings window to capture a new combination; the keyboard hook is installed only while
/// KeyPress has a listener.
/// </summary>
public sealed class HotkeyWatcher : IDisposable
{
    private const int WM_HOTKEY = 0x0312;
    private const int WH_KEYBOARD_LL = 13;
    private const int WM_KEYDOWN = 0x0100;
    private const int WM_KEYUP = 0x0101;
    private const int WM_SYSKEYDOWN = 0x0104;
    private const int WM_SYSKEYUP = 0x0105;
    private const uint MOD_ALT = 0x1, MOD_CONTROL = 0x2, MOD_SHIFT = 0x4, MOD_WIN = 0x8, MOD_NOREPEAT = 0x4000;

    private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnhookWindowsHookEx(IntPtr hhk);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandle(string lpModuleName);

    private readonly IntPtr windowHandle;
    private readonly HwndSource source;
    private readonly Dictionary<int, string> registered = new();
    private readonly HashSet<Keys> held = new();
    private readonly LowLevelKeyboardProc keyboardProc;
    private IntPtr keyboardHook;
    private EventHandler<KeyPressEventArgs> keyPress;
    private int nextId = 1;

    /// <summary>
    /// A registered combination was pressed.
    /// </summary>
    public event EventHandler<HotkeyEventArgs> Hotkey;

    /// <summary>
    /// Any key went down or up. The first listener installs the system-wide keyboard hook, the
    /// last one to leave removes it.
    /// </summary>
    public event EventHandler<KeyPressEventArgs> KeyPress
    {
        add
        {
            keyPress += value;
            if (keyPress != null && keyboardHook == IntPtr.Zero)
            {
                using var module = Process.GetCurrentProcess().MainModule;
                keyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, keyboardProc, GetModuleHandle(module?.ModuleName), 0);
            }
        }
        remove
        {
            keyPress -= value;
            if (keyPress == null)
            {
                RemoveKeyboardHook();
            }
        }
    }

    public HotkeyWatcher(IntPtr windowHandle)
    {
        this.windowHandle = windowHandle;
        source = HwndSource.FromHwnd(windowHandle);
        source?.AddHook(WndProc);
        keyboardProc = KeyboardHook;
    }

    /// <summary>
    /// Registers the combination as a global hotkey; false when Windows refuses it (taken by
    /// another program) or it has no key.
    /// </summary>
    public bool RegisterHotkey(Keys key, bool shift, bool alt, bool control, bool win)
    {
        var text = new HotkeyEventArgs(key, shift, alt, control, win).ToUserDisplayString();
        if (key == Keys.None || registered.ContainsValue(text))
        {
            return key != Keys.None;
        }
        int id = nextId++;
        if (!RegisterHotKey(windowHandle, id, Modifiers(shift, alt, control, win) | MOD_NOREPEAT, (uint)key))
        {
            return false;
        }
        registered[id] = text;
        return true;
    }

    public void UnregisterHotkey(Keys key, bool shift, bool alt, bool control, bool win)
    {
        var text = new HotkeyEventArgs(key, shift, alt, control, win).ToUserDisplayString();
        foreach (var entry in new Dictionary<int, string>(registered))
        {
            if (entry.Value == text)
            {
                UnregisterHotKey(windowHandle, entry.Key);
                registered.Remove(entry.Key);
            }
        }
    }

    public void UnregisterAll()
    {
        foreach (var id in registered.Keys)
        {
            UnregisterHotKey(windowHandle, id);
        }
        registered.Clear();
    }

    private static uint Modifiers(bool shift, bool alt, bool control, bool win)
    {
        return (shift ? MOD_SHIFT : 0) | (alt ? MOD_ALT : 0) | (control ? MOD_CONTROL : 0) | (win ? MOD_WIN : 0);
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == WM_HOTKEY && registered.TryGetValue(wParam.ToInt32(), out var text))
        {
            Hotkey?.Invoke(this, new HotkeyEventArgs(text));
            handled = true;
        }
        return IntPtr.Zero;
    }

    private IntPtr KeyboardHook(int nCode, IntPtr wParam, IntPtr lParam)
    {
        if (nCode >= 0)
        {
            int message = wParam.ToInt32();
            var key = (Keys)Marshal.ReadInt32(lParam);
            bool down = message == WM_KEYDOWN || message == WM_SYSKEYDOWN;
            bool up = message == WM_KEYUP || message == WM_SYSKEYUP;
            // Auto-repeat of a held key is not a change.
            if ((down && held.Add(key)) || (up && held.Remove(key)))
            {
                keyPress?.Invoke(this, Current(down));
            }
        }
        return CallNextHookEx(keyboardHook, nCode, wParam, lParam);
    }

    /// <summary>
    /// The combination held now: the modifiers and the last other key still down.
    /// </summary>
    private KeyPressEventArgs Current(bool keyDown)
    {
        bool shift = false, alt = false, control = false, win = false;
        var key = Keys.None;
        foreach (var k in held)
        {
            switch (k)
            {
                case Keys.LShiftKey or Keys.RShiftKey or Keys.ShiftKey: shift = true; break;
                case Keys.LMenu or Keys.RMenu or Keys.Menu: alt = true; break;
                case Keys.LControlKey or Keys.RControlKey or Keys.ControlKey: control = true; break;
                case Keys.LWin or Keys.RWin: win = true; break;
                default: key = k; break;
            }
        }
        return new KeyPressEventArgs(key, shift, alt, control, win, keyDown);
    }

    /// <summary>
    /// Removes the keyboard hook; the keys it saw held are forgotten with it.
    /// </summary>
    private void RemoveKeyboardHook()
    {
        if (keyboardHook != IntPtr.Zero)
        {
            UnhookWindowsHookEx(keyboardHook);
            keyboardHook = IntPtr.Zero;
        }
        held.Clear();
    }

    public void Dispose()
    {
        UnregisterAll();
        source?.RemoveHook(WndProc);
        keyPress = null;
        RemoveKeyboardHook();
    }
}
