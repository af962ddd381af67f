namespace ObmeVia
{
  using System;

  /// <summary>
  /// SDK will be reacting on InFocus events only if it has set application ID and audio device / call control device.
  /// </summary>
  public interface IIntegrationService
  {
    /// <summary>
    /// Software Client State with synchronous acknowledgement.
    /// </summary>
    ClientStateId ClientState { set; }

    /// <summary>
    /// Name of the audio input device.
    /// </summary>
    /// <value>
    /// The audio input device.
    /// </value>
    string AudioInputDeviceName { set; }

    /// <summary>
    /// Name of the audio output device.
    /// </summary>
    /// <value>
    /// The audio output device.
    /// </value>
    string AudioOutputDeviceName { set; }

    /// <summary>
    /// Name of the call control device.
    /// </summary>
    /// <value>
    /// The call control device.
    /// </value>
    string CallControlDeviceName { set; }

    /// <summary>
    /// Gets a value indicating whether this instance is in focus.
    /// </summary>
    /// <value>
    /// true if this instance is in focus; otherwise, false.
    /// </value>
    bool IsInFocus { get; }

    /// <summary>
    /// Occurs when in focus changed.
    /// </summary>
    event EventHandler FocusChanged;

    /// <summary>
    /// Connects the client.
    /// </summary>
    /// <param name="id">Used for API version >= 600</param>
    /// <param name="clientName">Client name</param>
    /// <param name="clientVersion">Client version</param>
    /// <returns>true/false</returns>
    bool ConnectClient(Guid id, string clientName, Version clientVersion);

    /// <summary>
    /// Disconnects the client.
    /// </summary>
    /// <param name="id">Used for API version >= 600.
    /// If multiple clients are connected to a device, it is the application responsibility to keep each session in sync.
    ///</param>
    void DisconnectClient(Guid id);
  }
}
