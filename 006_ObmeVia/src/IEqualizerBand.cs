namespace ObmeVia
{
  /// <summary>
  /// Contains maximum gain, center frequency and current gain values of the equalizer.
  /// </summary>
  public interface IEqualizerBand
  {
    /// <summary>
    /// Upper bound for CurrentGain on this band.
    /// </summary>
    float MaxGain { get; }

    int CenterFrequency { get; }

    float CurrentGain { get; }
  }
}
