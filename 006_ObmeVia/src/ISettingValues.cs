namespace ObmeVia
{
  using System.Collections.Generic;

  /// <summary>
  /// This interface describes, what information is given by setting values.
  /// </summary>
  public interface ISettingValues
  {
    /// <summary>
    /// Native key of a selectable value; DependencySettings lists settings that change with it.
    /// </summary>
    int Key { get; }

    string Value { get; }

    int DependentCount { get; }

    List<IDependencySetting> DependencySettings { get; }
  }
}
