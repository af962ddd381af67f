/*
 * Calendar time fields as consecutive 32-bit ints, kept in the order the native side reads them.
 */
using System.Runtime.InteropServices;

namespace ObmeVia
{ 
    [StructLayout(LayoutKind.Sequential)]
    internal struct Timedate
    {
        public int sec;
        public int min;
        public int hour;
        public int mday;
        public int mon;
        public int year;
        public int wday;
    }
}
