namespace ObmeVia
{
  /// <summary>
  /// This interface describes, what information is given by Multi ESN.
  /// </summary>
  public interface IElectronicSerialNumber
  {
    /// <summary>
    /// Key of one entry in a device's multi-ESN list, paired with the serial text in Value.
    /// </summary>
    int Key { get; }

    string Value { get; }
  }
}
