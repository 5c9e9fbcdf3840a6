/*
 * Holds the stored plugin settings: the switch that enables content record zones, a serial number,
 * a debug flag, and the version that update compares with the release.
 */
using Nop.Core.Configuration;

namespace MelveVo.Plugin.Misc.ContentManager
{
    /// <summary>
    /// Represents Content Manager settings
    /// </summary>
    public class ContentSettings : ISettings
    {

        public bool showDebugInfo { get; set; }
        public string SerialNumber { get; set; }
        public bool Enabled { get; set; }

        public int Version { get; set; }
    }
}
