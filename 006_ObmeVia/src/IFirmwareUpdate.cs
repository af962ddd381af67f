namespace ObmeVia
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Allows to start a firmware update and check for new firmware updates.
  /// </summary>
  public interface IFirmwareUpdate
  {
    /// <summary>
    /// Gets a value indicating whether this instance is firmware lock enabled.
    /// </summary>
    bool IsFirmwareLockEnabled { get; }

    /// <summary>
    /// Determines whether [is firmware available for update] [the specified authorization key].
    /// </summary>
    /// <param name="authorizationKey">The authorization key.</param>
    /// <returns>
    ///   <c>true</c> if [is firmware available for update] [the specified authorization key]; otherwise, <c>false</c>.
    /// </returns>
    bool IsFirmwareAvailableForUpdate(string authorizationKey);

    /// <summary>
    /// Gets the latest firmware.
    /// </summary>
    /// <param name="authorizationKey">The authorization key.</param>
    /// <returns>IFirmware object</returns>
    IFirmware GetLatestFirmware(string authorizationKey);

    /// <summary>
    /// Gets all firmwares.
    /// </summary>
    /// <param name="authorizationKey">The authorization key.</param>
    /// <returns>list of IFirmware</returns>
    List<IFirmware> GetAllFirmwares(string authorizationKey);

    /// <summary>
    /// Gets the firmware file path.
    /// </summary>
    /// <param name="version">The version.</param>
    /// <returns>File path of firmware file</returns>
    string GetFirmwareFilePath(string version);

    /// <summary>
    /// Blocking firmware download.
    /// </summary>
    /// <param name="version">The version.</param>
    /// <param name="authorizationKey">The authorization key.</param>
    /// <returns>DeviceStatus</returns>
    DeviceStatus DownloadFirmware(string version, string authorizationKey);

    /// <summary>
    /// Local FW update API will work both for main and updater mode this is supported on USB devices only.
    /// </summary>
    /// <param name="filePath">file path</param>
    /// <returns>DeviceStatus</returns>
    DeviceStatus UpdateDevice(string filePath);

    /// <summary>
    /// Cancels the firmware update.
    /// </summary>
    /// <returns>DeviceStatus</returns>
    DeviceStatus CancelUpdate();

    /// <summary>
    /// Gets the firmware error details.
    /// </summary>
    /// <returns>IFirmwareErrorDetails</returns>
    [Obsolete("This method is deprecated", true)]
    IFirmwareErrorDetails GetFirmwareErrorDetails();

    /// <summary>
    /// Downloads the firmware updater.
    ///
    /// This method should be called when the wireless device is in main mode
    /// and not connected to the Host.
    /// </summary>
    /// <param name="authorizationId">ID required passed by the Application </param>
    /// <returns>DeviceStatus</returns>
    DeviceStatus DownloadFirmwareUpdater(string authorizationId);
  }
}
