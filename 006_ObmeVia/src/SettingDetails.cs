/*
 * Managed form of one setting's details: its list values, base info, current and dependent default
 * values, and its validation rule.
 */
using System.Runtime.InteropServices;

namespace ObmeVia;

[StructLayout(LayoutKind.Sequential)]
internal struct SettingDetails
{
    public ListKeyValueNew[] ListKeyValues;
    public SettingInfo SettingInfo;
    public string CurrentValue;
    public string DependentDefaultValue;
    public ValidationRule ValidationRule;
}
