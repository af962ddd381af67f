/*
 * Plain record for a firmware release; date, size and stage are kept as strings and the version as
 * a Version.
 */
using System;

namespace ObmeVia
{
    public class Firmware : IFirmware
    {
        public string ReleaseDate { get; set; }
        public string ReleaseNotes { get; set; }
        public Version Version { get; set; }
        public string Size { get; set; }
        public string Stage { get; set; }
    }
}
