using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Velrovo.Platform.WpfHotkey;

/// <summary>
/// A key combination as the settings store it: the modifiers in the order Shift, Alt, Ctrl, Win,
/// then the key's name, joined with '-' ("Ctrl-Home", "F8"). With modifiers only the text ends in
/// '-' ("Shift-Ctrl-"), and nothing held is "".
/// </summary>
public class HotkeyEventArgs : EventArgs
{
    public Keys Key { get; }
    public bool Shift { get; }
    public bool Alt { get; }
    public bool Control { get; }
    public bool Win { get; }

    public HotkeyEventArgs(Keys key, bool shift, bool alt, bool control, bool win)
    {
        Key = key;
        Shift = shift;
        Alt = alt;
        Control = control;
        Win = win;
    }

    /// <summary>
    /// Reads a combination from its display text; an unknown key name gives Keys.None.
    /// </summary>
    public HotkeyEventArgs(string keyString)
    {
        var parts = (keyString ?? "").Split('-');
        foreach (var part in parts.Take(parts.Length - 1))
        {
            switch (part)
            {
                case "Shift": Shift = true; break;
                case "Alt": Alt = true; break;
                case "Ctrl": Control = true; break;
                case "Win": Win = true; break;
            }
        }
        Key = Enum.TryParse(parts[^1], out Keys key) ? key : Keys.None;
    }

    public string ToUserDisplayString()
    {
        var parts = new List<string>();
        if (Shift) parts.Add("Shift");
        if (Alt) parts.Add("Alt");
        if (Control) parts.Add("Ctrl");
        if (Win) parts.Add("Win");
        var key = Key == Keys.None ? "" : Key.ToString();
        return parts.Count == 0 ? key : string.Join("-", parts) + "-" + key;
    }
}

/// <summary>
/// A key going down or up while the watcher listens to the keyboard; the combination is the one
/// held after the change.
/// </summary>
public class KeyPressEventArgs : HotkeyEventArgs
{
    public bool KeyDown { get; }
    public bool KeyUp => !KeyDown;

    public KeyPressEventArgs(Keys key, bool shift, bool alt, bool control, bool win, bool keyDown)
        : base(key, shift, alt, control, win)
    {
        KeyDown = keyDown;
    }
}
