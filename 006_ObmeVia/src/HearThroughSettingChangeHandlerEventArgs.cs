/*
 * Event data telling whether hear-through is enabled for a given device.
 */
using System;

namespace ObmeVia
{
    public class HearThroughSettingChangeHandlerEventArgs : EventArgs
    {
        public int DeviceId { get; internal set; }
        public bool Enabled { get; internal set; }
    }
}
