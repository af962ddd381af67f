/*
 * Event data carrying a battery reading; every field starts at zero or false until it is set.
 */
using System;

namespace ObmeVia
{
  public class BatteryChangeEventArgs : EventArgs
  {
    public int LevelInPercent { get; set; } = 0;

    public bool Charging { get; set; } = false;

    public bool BatteryLow { get; set; } = false;
  }
}
