/*
 * Runs an action on an element's UI thread, returning false when the dispatcher is shutting down
 * or the call throws.
 */
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using System;
using System.Windows;

namespace Velrovo.IXNERO.UI
{
    public static class SafeInvoke
    {
        public static bool InvokeMethod(Action d, UIElement ele)
        {
            if (ele.Dispatcher.HasShutdownStarted)
            {
                Log.Debug("Dispatcher is shutting down. Cannot invoke method", null, Tag.UI, null, new Exception());
                return false;
            }
            try
            {
                // Off the UI thread the action is only queued with BeginInvoke, so true means
                // scheduled rather than finished, and exceptions thrown later by the action are
                // not caught here.
                if (!ele.Dispatcher.CheckAccess())
                {
                    ele.Dispatcher.BeginInvoke(d, new object[0]);
                }
                else
                {
                    d();
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Error("UI.SafeInvoke: Error invoking method.", null, Tag.UI, null, e);
                return false;
            }
        }
    }
}
