/*
 * Describes one equalizer band; its values can be set only inside this assembly.
 */
namespace ObmeVia
{
    class EqualizerBand : IEqualizerBand
    {
        public float MaxGain { get; internal set; }
        public int CenterFrequency { get; internal set; }
        public float CurrentGain { get; internal set; }
    }
}
