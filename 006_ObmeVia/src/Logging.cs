namespace ObmeVia
{
  /// <summary>
  /// Logging flag to determine if logging is to be done locally or in cloud.
  /// </summary>
  public enum Logging
  {
    /// <summary>
    /// Logging to be done locally.
    /// </summary>
    Local = 0,

    /// <summary>
    /// Logging in cloud.
    /// </summary>
    Cloud = 1,

    /// <summary>
    /// Logging in both local as well as cloud.
    /// </summary>
    All = 2
  }
}
