/*
 * Runs the plugin's settings page. The GET shows the stored settings with the store URL and the
 * registration state from the licence helper; the POST saves Enabled, showDebugInfo and
 * SerialNumber, then asks the licence helper to check the serial again and shows its errors.
 * Both check the ManageSettings permission first and show any licence warning, as the content
 * pages do.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Models.Admin;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;

namespace MelveVo.Plugin.Misc.ContentManager.Controllers.Admin
{
    public class ContentSettingsController : BaseAdminController
    {
        #region Fields
        private readonly ContentSettings _contentSettings;
        private readonly ISettingService _settingService;
        private readonly ILocalizationService _localizationService;
        private readonly INotificationService _notificationService;
        private readonly IPermissionService _permissionService;
        private readonly TestDataPlugin _vsn;
        #endregion

        #region Ctor
        public ContentSettingsController(ContentSettings contentSettings,
            ISettingService settingService,
            ILocalizationService localizationService,
            INotificationService notificationService,
            IPermissionService permissionService,
            TestDataPlugin vsn)
        {
            _contentSettings = contentSettings;
            _settingService = settingService;
            _localizationService = localizationService;
            _notificationService = notificationService;
            _permissionService = permissionService;
            _vsn = vsn;
        }
        #endregion

        #region Utilites

        private string GetViewName(string viewname)
        {
            return "~/Plugins/MelveVo.ContentManager/Views/ContentSettings/" + viewname + ".cshtml";
        }

        /// <summary>
        /// Shows the licence helper's warning as an error toast when there is one.
        /// </summary>
        private async Task NotifyAboutLicenceAsync()
        {
            var warning = await _vsn.GetMessageAboutLicenceAsync();

            if (!string.IsNullOrEmpty(warning))
                _notificationService.ErrorNotification(warning);
        }

        #endregion

        #region Methods

        public async Task<IActionResult> Configure()
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            var model = _contentSettings.ToSettingsModel<ContentSettingsModel>();
            model.StoreUrl = await _vsn.GetStoreUrlAsync();
            model.IsRegisted = await _vsn.GetLicenseStatusAsync() == LicenseStatus.Registered;
            await NotifyAboutLicenceAsync();

            return View(GetViewName("Configure"), model);
        }

        [HttpPost]
        public async Task<IActionResult> Configure(ContentSettingsModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // The mapping leaves Version alone, so only the form's three settings change.
            var settings = model.ToSettings(_contentSettings);
            await _settingService.SaveSettingAsync(settings);

            await _vsn.RefreshRegisterAsync();
            foreach (var error in _vsn.GetErrors())
                _notificationService.ErrorNotification(error);

            _notificationService.SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.ContentSettings.Saved"));
            return RedirectToAction("Configure");
        }

        #endregion
    }
}
