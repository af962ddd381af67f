namespace ObmeVia
{
  /// <summary>
  /// This enum is used to set the application state with its .SetClientState() method.
  /// </summary>
  public enum StateId
  {
    /// <summary>
    /// Line busy state.
    /// </summary>
    LineBusy = 0,

    /// <summary>
    /// Audio link state.
    /// </summary>
    AudioLink = 1,

    /// <summary>
    /// Communication link state.
    /// </summary>
    CommunicationLink = 2,

    /// <summary>
    /// Out of range state.
    /// </summary>
    OutOfRange = 3,

    /// <summary>
    /// Idle busy state.
    /// </summary>
    IdleBusy = 4,

    /// <summary>
    /// Headset docked state.
    /// </summary>
    HeadsetDocked = 5,

    /// <summary>
    /// Headset QD (quick disconnect) wireless connected state.
    /// </summary>
    HeadsetQDConnected = 6,

    /// <summary>
    /// Headset jack wireless connected state.
    /// </summary>
    HeadsetJackConnected = 7
  }
}
