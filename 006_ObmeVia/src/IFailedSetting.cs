namespace ObmeVia
{
  /// <summary>
  /// This interface describes what information is given by failed setting.
  /// </summary>
  public interface IFailedSetting
  {
    /// <summary>
    /// Gets the name of the setting.
    /// </summary>
    string Name { get; }
  }
}
