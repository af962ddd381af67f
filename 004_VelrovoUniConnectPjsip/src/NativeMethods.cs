/*
 * Declares the Win32 LoadLibrary import used to preload native libraries by full path.
 */
using System.Runtime.InteropServices;

namespace Velrovo.UniConnect.Pjsip{
    public static class NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern System.IntPtr LoadLibrary(string dllToLoad);
    }
}
