using System;
using Microsoft.Win32;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// Hands on the system's display changes (screens added, removed or resized) to the windows.
/// </summary>
public class WindowsInteractionHandler
{
    private static readonly Lazy<WindowsInteractionHandler> instance = new(() => new WindowsInteractionHandler());

    public static WindowsInteractionHandler Instance => instance.Value;

    public event EventHandler DisplaySettingsChanged;

    private WindowsInteractionHandler()
    {
        SystemEvents.DisplaySettingsChanged += (s, e) => DisplaySettingsChanged?.Invoke(this, e);
    }
}
