namespace ObmeVia
{
  using System.Collections.Generic;

  /// <summary>
  /// List of supported device settings.
  /// </summary>
  public interface ISettings
  {
    /// <summary>
    /// SetSettings may partly fail; GetFailedSettings then names the settings that were not
    /// applied.
    /// </summary>
    List<ISetting> GetSettings();

    DeviceStatus SetSettings(List<ISetting> settings);

    List<ISetting> GetSettingDetails(string guid);

    /// <summary>
    /// Gets the failed settings.
    /// </summary>
    /// <returns>IFailedSetting</returns>
    List<IFailedSetting> GetFailedSettings();
  }
}
