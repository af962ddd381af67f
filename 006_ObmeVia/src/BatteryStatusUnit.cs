/*
 * One component's battery level, used as an entry in ExtraUnits lists.
 */
namespace ObmeVia
{
  public class BatteryStatusUnit
  {
    public int LevelInPercent { get; internal set; }

    public BatteryComponent Component { get; internal set; }
  }
}
