/*
 * Event data naming a device's button and event type by integer keys, all defaulting to zero.
 */
using System;

namespace ObmeVia
{
  public class ButtonConfigurationEventArgs : EventArgs
  {
    public int DeviceId { get; internal set; } = 0;

    public int ButtonTypekey { get; internal set; } = 0;

    /// <summary>
    /// Publicly settable, unlike the other two keys.
    /// </summary>
    public int ButtonEventTypeKey { get; set; } = 0;
  }
}
