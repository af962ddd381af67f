namespace ObmeVia
{
  /// <summary>
  /// This interface decribes the error details if a DeviceStatus.ERROR is returned.
  /// </summary>
  public interface IFirmwareErrorDetails
  {
    /// <summary>
    /// Gets the type of the exception.
    /// </summary>
    /// <value>
    /// The type of the exception.
    /// </value>
    string ExceptionType { get; }

    /// <summary>
    /// Error text accompanying ExceptionType when a firmware call returns DeviceStatus.ERROR.
    /// </summary>
    string Message { get; }

    string Description { get; }
  }
}
