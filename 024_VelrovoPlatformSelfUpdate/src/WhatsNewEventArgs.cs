/*
 * Event data holding a PatchNotesInfo that WhatsNewReader fills in before raising its completion
 * event.
 */
using System;

namespace Velrovo.Platform.SelfUpdate
{
    public class WhatsNewEventArgs : EventArgs
    {
        internal WhatsNewEventArgs()
        {
            this.PatchNotesInfo = new PatchNotesInfo();
        }

        public PatchNotesInfo PatchNotesInfo
        {
            get;
            private set;
        }

        public override string ToString()
        {
            return this.PatchNotesInfo.ToString();
        }
    }
}
