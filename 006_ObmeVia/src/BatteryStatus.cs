/*
 * Battery snapshot that callers can read but only this assembly can set; ExtraUnits holds further
 * per-component levels.
 */
using System.Collections.Generic;
namespace ObmeVia
{
  public class BatteryStatus
  {
    public int LevelInPercent { get; internal set; }

    public bool Charging { get; internal set; }

    public bool BatteryLow { get; internal set; }

    public BatteryComponent Component { get; internal set; }

    /// <summary>
    /// Has no initializer, so it is null until assigned.
    /// </summary>
    public List<BatteryStatusUnit> ExtraUnits { get; internal set; }
  }
}
