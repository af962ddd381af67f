/*
 * Event data with the same battery fields as BatteryStatus, tagged with a DeviceId.
 */
using System;
using System.Collections.Generic;

namespace ObmeVia
{
  public class BatteryStatusUpdateEventArgs: EventArgs
  {
    public int DeviceId { get; internal set; }

    public int LevelInPercent { get; internal set; } = 0;

    public bool Charging { get; internal set; } = false;

    public bool BatteryLow { get; internal set; } = false;

    public BatteryComponent Component { get; internal set; }

    /// <summary>
    /// Left null unless set, unlike the scalar fields, which default to zero or false.
    /// </summary>
    public List<BatteryStatusUnit> ExtraUnits { get; internal set; }
  }
}
