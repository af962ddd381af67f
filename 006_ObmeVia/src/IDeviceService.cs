namespace ObmeVia
{
  using System;
  using System.Collections.ObjectModel;

  /// <summary>
  /// Summary description for IDeviceService.
  /// </summary>
  public interface IDeviceService : IDisposable
  {
    /// <summary>
    /// Gets the available devices.
    /// </summary>
    ReadOnlyCollection<IDevice> AvailableDevices { get; }

    /// <summary>
    /// Sdk Version
    /// </summary>
    /// <returns>string format of SDK</returns>
    string SdkVersion { get; }

    /// <summary>
    /// Gets whether HIDevents from 3rd party hils are enabled.
    /// </summary>
    bool IsHIDEventsFromNonFenlarioDevicesEnabled { get; }

    /// <summary>
    /// Gets whether HID-events from Fenlario devices are enabled.
    /// </summary>
    bool IsStdHIDEventsFromFenlarioDevicesEnabled { get; }

    /// <summary>
    /// Occurs when first scan for devices done.
    /// </summary>
    event EventHandler<EventArgs> FirstScanDone;

    /// <summary>
    /// Occurs when device attached.
    /// </summary>
    event EventHandler<DeviceAddedEventArgs> DeviceAdded;

    /// <summary>
    /// Occurs when device detached.
    /// </summary>
    event EventHandler<DeviceRemovedEventArgs> DeviceRemoved;

    /// <summary>
    /// Occurs when translated button input.
    /// </summary>
    event EventHandler<TranslatedButtonInputEventArgs> TranslatedButtonInput;

    /// <summary>
    /// Occurs when raw button input.
    /// </summary>
    event EventHandler<RawButtonInputEventArgs> RawButtonInput;

    /// <summary>
    /// Occurs when button configuration input.
    /// </summary>
    event EventHandler<ButtonConfigurationEventArgs> ButtonConfigurationInput;

    /// <summary>
    /// Occurs when Bluetooth pairing list.
    /// </summary>
    event EventHandler<BluetoothPairingListEventArgs> BluetoothPairingList;

    /// <summary>
    /// Occurs when logging input.
    /// </summary>
    event EventHandler<LoggingEventArgs> LoggingInput;

    /// <summary>
    /// Occurs when firmware update progress input.
    /// </summary>
    event EventHandler<FirmwareUpdateProgressEventArgs> FirmwareUpdateProgressInput;

    /// <summary>
    /// Occurs when device info input.
    /// </summary>
    event EventHandler<DectInformationEventArgs> DectInformationInput;

    /// <summary>
    /// Occurs when file upload progress input.
    /// </summary>
    event EventHandler<FileUploadProgressEventArgs> FileUploadProgressInput;

    /// <summary>
    /// Occurs when device log input.
    /// </summary>
    event EventHandler<DeviceLoggingEventArgs> DeviceLoggingInput;

    /// <summary>
    /// Occurs when remote mmi action input.
    /// </summary>
    event EventHandler<RemoteMmiv2EventArgs> RemoteMmiv2Input;

    /// <summary>
    /// Occurs when battery status update input.
    /// </summary>
    event EventHandler<BatteryStatusUpdateEventArgs> BatteryStatusUpdateInput;

    /// <summary>
    /// Occurs when hear through input.
    /// </summary>
    event EventHandler<HearThroughSettingChangeHandlerEventArgs> HearThroughSettingChangeHandlerInput;

    /// <summary>
    /// Configurations the logging.
    /// </summary>
    /// <param name="flag">The flag.</param>
    /// <param name="enable">if set to true [enable].</param>
    void LoggingConfiguration(Logging flag, bool enable);

    /// <summary>
    /// Gets the return code message of DeviceStatus.
    /// </summary>
    /// <param name="code">DeviceStatus</param>
    /// <returns>the string</returns>
    string GetReturnCodeMessage(DeviceStatus code);

    /// <summary>
    /// Gets the NPS URL for application.
    /// </summary>
    /// <param name="appName">Name of the application.</param>
    /// <param name="appVersion">The application version.</param>
    /// <returns>URL String</returns>
    string GetNpsUrlForApplication(string appName, string appVersion);

    /// <summary>
    /// Re-connects the SDK to the Fenlario engine
    /// </summary>
    void Reconnect();

    /// <summary>
    /// Run the preloadDeviceInfo interface
    /// </summary>
    /// <param name="zipFileName">the json zip filename with full path</param>
    /// <returns>true/false</returns>
    bool PreloadDeviceInfo(string zipFileName);

    /// <summary>
    /// Control if HID events from non-Fenlario devices are to be received through registered HID event callback.
    /// </summary>
    /// <param name="hidEvents">If true, HID events from non-Fenlario devices will be sent through registered HID event callback.</param>
    /// <returns>result of setting the configuration</returns>
    DeviceStatus SetHIDEventsFromNonFenlarioDevices(bool hidEvents);

    /// <summary>
    /// Control if standard HID events from Fenlario devices are to be received via .NET callbacks as received in .NET 6.x releases.
    /// </summary>
    /// <param name="hidEvents">If true, standard HID events from Fenlario devices will be sent through registered .NET HID event callbacks.</param>
    void SetStdHIDEventsFromFenlarioDevices(bool hidEvents);
  }
}
