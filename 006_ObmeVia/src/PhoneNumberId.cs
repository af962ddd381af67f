namespace ObmeVia
{
  /// <summary>
  /// Phone numbers that can be configured.
  /// </summary>
  public enum PhoneNumberId
  {
    /// <summary>
    /// This is the emergency phone number.
    /// </summary>
    EmergencyNumber = 0,

    /// <summary>
    /// This is the voice mail phone number.
    /// </summary>
    VoiceMailNumber = 1,

    /// <summary>
    /// This is the speed dial phone number.
    /// </summary>
    SpeedDialNumber = 2
  }
}
