namespace ObmeVia
{
  /// <summary>
  /// DectInfoType says which of the parsed parts the device supports, so unsupported parts may be
  /// null while RawData still holds the bytes.
  /// </summary>
  public class DectInformation
  {
    /// <summary>
    /// Indicate which DECT information are supported by the DECT device.
    /// </summary>
    public DectInfoType DectInfoType { get; set; }

    /// <summary>
    /// Density information
    /// </summary>
    public DectInfoDensity DectInfoDensity { get; set; }

    /// <summary>
    /// Error count information
    /// </summary>
    public DectInfoErrorCount DectInfoErrorCount { get; set; }

    /// <summary>
    /// Raw data
    /// </summary>
    public byte[] RawData { get; set; }
  }
}
