/*
 * Carries the add-on's settings between the admin settings page and the stored settings, with
 * field labels taken from localized resource keys.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin
{
    public record ContentSettingsModel :BaseNopModel,ISettingsModel
    {

        #region Properties

        /// <summary>
        /// Required by ISettingsModel; it holds the store scope the settings form is being edited
        /// for.
        /// </summary>
        public int ActiveStoreScopeConfiguration { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.ContentSettings.showDebugInfo")]
        public bool showDebugInfo { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.ContentSettings.SerialNumber")]
        public string SerialNumber { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.ContentSettings.Enabled")]
        public bool Enabled { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.ContentSettings.StoreUrl")]
        public string StoreUrl { get; set; }

        /// <summary>
        /// The mapping profile never fills this or StoreUrl from stored settings, so the caller
        /// must set them.
        /// </summary>
        public bool IsRegisted { get; set; }
        #endregion
    }
}
