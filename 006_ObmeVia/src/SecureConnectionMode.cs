namespace ObmeVia
{
  /// <summary>
  /// SecureConnection Mode
  /// </summary>
  public enum SecureConnectionMode
  {
    /// <summary>
    /// Connected device is in legacy communication mode
    /// </summary>
    SecureConnectionLegacy = 0,

    /// <summary>
    /// Connected device is in secure communication mode
    /// </summary>
    SecureConnectionSecure = 1,

    /// <summary>
    /// Connected device is in restricted mode. Limited functions available
    /// </summary>
    SecureConnectionRestricted = 2
  }
}
