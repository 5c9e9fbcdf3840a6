/*
 * Holds the plugin's fixed values, including the release version that install stamps into settings
 * and update compares against, the system name used to remove texts on uninstall, further name
 * keys, and the plugin folder path.
 */
using System;

namespace MelveVo.Plugin.Misc.ContentManager
{
    /// <summary>
    /// All the Constants of the plugin
    /// </summary>
    public static class PluginLog
    {
        /// <summary>
        /// Holds release Version
        /// </summary>
        public const int ReleaseVersion = 107;

        #region Constants

        /// <summary>
        /// Pluign SystemName of this plugin.
        /// This Variable is used in the Plugin.json file also!
        /// </summary>
        public static string SystemName { get { return "MelveVo.Plugin.Misc.ContentManager"; } }

        public static string SystemName2 { get { return "Contents.MelveVo.Plugin.Misc"; } }
        public static string SystemName2All { get { return "PluginCollection.MelveVo.Plugin.Misc"; } }
        public static string SystemName3 { get { return "ContentSettings.SerialNumber"; } }

        /// <summary>
        /// The leading tilde makes the folder path relative to the application root.
        /// </summary>
        public static string Folder { get { return "~/Plugins/MelveVo.ContentManager/"; } }
        public static DateTime NopCommerceReleaseDate { get { return new DateTime(2021, 3, 11); } }

        #endregion
    }
}
