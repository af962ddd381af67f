/*
 * Carries a native window handle and its size to event handlers; the constructor sets all three
 * values, and each stays writable.
 */
using System;

namespace Velrovo.IXNERO.BusinessLayer
{
    public class VideoWindowEventArgs : EventArgs
    {
        public IntPtr Hwnd { get; set; }

        public uint Width { get; set; }

        public uint Height { get; set; }

        public VideoWindowEventArgs(IntPtr hwnd, uint width, uint height)
        {
            this.Hwnd = hwnd;
            this.Width = width;
            this.Height = height;
        }
    }
}
