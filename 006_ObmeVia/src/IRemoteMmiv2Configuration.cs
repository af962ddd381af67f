namespace ObmeVia
{
  using System.Collections.Generic;

  /// <summary>
  /// Describes the configuration of a remote MMI.
  /// </summary>
  public interface IRemoteMmiv2Configuration
  {
    /// <summary>
    /// Numeric RemoteMmiType value; dictionaries below map enum values to display names.
    /// </summary>
    int Type { get; set; }

    string Name { get; }

    Dictionary<int, string> RemoteMmiPriority { get; set; }

    Dictionary<int, string> RemoteMmiSequence { get; set; }

    Dictionary<int, string> RemoteMmiInputs { get; set; }

    List<string> RemoteMmiOutputs { get; }
  }
}
