/*
 * Holds only the name of a setting that is reported as failed.
 */
namespace ObmeVia
{
    class FailedSetting : IFailedSetting
    {
        public string Name { get; set; }
    }
}
