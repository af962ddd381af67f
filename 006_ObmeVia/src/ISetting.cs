/*
 * Describes one device setting: its identity, help and group text, how it is edited, its allowed
 * values, its validation and its protection flags. CurrentValue is the only writable member.
 */
namespace ObmeVia
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Device setting interface.
  /// </summary>
  public interface ISetting
  {
    string Guid { get; }

    string SettingName { get; }

    string HelpText { get; }

    ControlType ControlType { get; }

    DataType SettingDataType { get; }

    string GroupName { get; }

    string GroupHelpText { get; }

    bool IsDeviceRestartRequired { get; }

    bool IsWirelessConnected { get; }

    /// <summary>
    /// Marked obsolete with the error flag set, so any use of it fails to compile.
    /// </summary>
    [Obsolete("This property is deprecated.", true)]
    bool IsPcSetting { get; }

    bool IsDepedentSettingSupported { get; }

    List<ISettingValues> SettingValues { get; }

    string CurrentValue { get; set; }

    bool IsValidationSupported { get; }

    IValidations ValidationRules { get; }

    bool IsSettingProtected { get; }

    bool IsSettingProtectionEnabled { get; }
  }
}
