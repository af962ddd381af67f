/*
 * Helpers for marshalling actions onto a control's UI thread and for setting a progress bar's
 * value.
 */
using System;
using System.Windows.Forms;

namespace Velrovo.AutoUpdate.Launcher
{
    static class Extensions
    {
        public static void RunOnUIThread(this Control control, Action code)
        {
            if (control.InvokeRequired)
            {
                // BeginInvoke is asynchronous, so the caller continues before the code runs.
                control.BeginInvoke(code);
                return;
            }
            code();
        }

        public static void InstantValue(this ProgressBar progressBar, int value)
        {
            if (value < 0) return;

            progressBar.Value = value;
            if (value > 0)
            {
                // Moving down and back leaves the same value, e.g. 50 → 49 → 50.
                progressBar.Value--;
                progressBar.Value++;
            }
        }
    }
}
