namespace ObmeVia
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// This struct has information about key value pairs.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct ListKeyValueNew
  {
    /// <summary>
    /// Managed-side counterpart of ListKeyValue with the value already as a string and dependents
    /// as an array.
    /// </summary>
    public int Key;
    public string Value;
    public int DependentCount;
    public DependencySetting[] DependencySettings;
  }
}
