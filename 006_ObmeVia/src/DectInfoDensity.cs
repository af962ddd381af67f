using System;

namespace ObmeVia
{
  public class DectInfoDensity
  {
    /// <summary>
    /// UInt16 caps the sum at 65535 however many slots are added in.
    /// </summary>
    public System.UInt16 SumMeasuredRSSI { get; set; }

    /// <summary>
    /// Integer value of highest rssi reference of slots
    /// </summary>
    public byte MaximumReferenceRSSI { get; set; }

    /// <summary>
    /// Density of number of measured slots
    /// </summary>    
    public byte NumberMeasuredSlots { get; set; }

    /// <summary>
    /// Age of collected measurements in seconds
    /// </summary>
    public System.UInt16 DataAgeSeconds { get; set; }
  }
}
