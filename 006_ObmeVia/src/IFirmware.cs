namespace ObmeVia
{
  using System;

  /// <summary>
  /// Describes a firmware release.
  /// </summary>
  public interface IFirmware
  {
    /// <summary>
    /// Settable, so callers can fill an instance themselves rather than only read one.
    /// </summary>
    Version Version { get; set; }

    string ReleaseNotes { get; set; }

    string ReleaseDate { get; set; }

    string Stage { get; set; }

    string Size { get; set; }
  }
}
