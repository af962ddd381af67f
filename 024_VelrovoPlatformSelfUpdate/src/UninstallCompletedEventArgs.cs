/*
 * Event data carrying the UninstallResult of an uninstall. An implicit conversion lets a bare
 * result be passed or raised wherever these args are expected.
 */
using System;

namespace Velrovo.Platform.SelfUpdate
{
    internal class UninstallCompletedEventArgs : EventArgs
    {
        public UninstallResult Result;

        public UninstallCompletedEventArgs(UninstallResult result)
        {
            this.Result = result;
        }

        public static implicit operator UninstallCompletedEventArgs(UninstallResult result)
        {
            return new UninstallCompletedEventArgs(result);
        }
    }
}
