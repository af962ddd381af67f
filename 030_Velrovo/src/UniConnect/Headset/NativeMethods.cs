/*
 * Binds the Windows kernel32 LoadLibrary function for loading native DLLs.
 */
using System.Runtime.InteropServices;

namespace Velrovo.UniConnect.Headset;

public static class NativeMethods
{
    /// <summary>
    /// Unicode binds LoadLibraryW; a zero handle means loading failed.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    internal static extern nint LoadLibrary(string dllToLoad);
}
