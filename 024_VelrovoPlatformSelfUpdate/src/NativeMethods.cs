/*
 * Declares the shell32 known-folder lookup, which returns an HRESULT and the path through its out
 * string, plus the folder ID passed to it.
 */
using System;
using System.Runtime.InteropServices;

namespace Velrovo.Platform.SelfUpdate
{
	internal static class NativeMethods
	{
		public static readonly Guid DownloadsFolderID = new Guid("374DE290-123F-4565-9164-39C4925E467B");

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out string pszPath);
	}
}
