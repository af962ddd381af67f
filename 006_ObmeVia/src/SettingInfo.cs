/*
 * Native record for one setting. Guid marshals as a string, while the other text fields and the
 * value list stay IntPtr and must be read by the caller. The bool fields are single bytes, so the
 * field order and I1 attributes must match the native layout exactly.
 */
using System;
using System.Runtime.InteropServices;

namespace ObmeVia;

[StructLayout(LayoutKind.Sequential)]
internal struct SettingInfo
{
    public string Guid;
    public IntPtr SettingName;
    public IntPtr HelpText;
    public IntPtr CurrentValue;
    /// <summary>
    /// Gives how many key-value entries ListKeyValues points to; zero means the list is empty.
    /// </summary>
    public Int32 ListSize;
    public IntPtr ListKeyValues;
    [MarshalAs(UnmanagedType.I1)]
    public Boolean IsValidationSupport;
    public IntPtr ValidationRules;
    [MarshalAs(UnmanagedType.I1)]
    public Boolean IsDeviceRestart;
    [MarshalAs(UnmanagedType.I1)]
    public Boolean IsSettingProtected;
    [MarshalAs(UnmanagedType.I1)]
    public Boolean IsSettingProtectionEnabled;
    [MarshalAs(UnmanagedType.I1)]
    public Boolean IsWirelessConnect;
    public ControlType CntrlType;
    public DataType SettingDataType;
    public IntPtr GroupName;
    public IntPtr GroupHelpText;
    [MarshalAs(UnmanagedType.I1)]
    public Boolean IsDepedentsetting;
    public IntPtr DependentDefaultValue;
    [MarshalAs(UnmanagedType.I1)]
    public Boolean IsPCsetting;
    [MarshalAs(UnmanagedType.I1)]
    public Boolean IsChildDeviceSetting;
};
