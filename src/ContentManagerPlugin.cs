/*
 * Connects the plugin to the shop: it reports the page zones where its widgets render, picks a
 * view component for each zone, adds its admin menu, and handles install, uninstall and update.
 * The widget zones combine three fixed admin blocks with every distinct zone named on content
 * records, and the record zones are added only when the settings are enabled. Install saves
 * default settings and activates the widget, uninstall removes both, and update compares the
 * stored version with the release version. Most services are resolved from the engine container
 * when a method runs rather than injected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Logger;
using Nop.Core;
using Nop.Core.Domain.Cms;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Services.Catalog;
using Nop.Web.Framework.Infrastructure;
using Nop.Web.Framework.Menu;
using MelveVo.Plugin.Misc.ContentManager.Services;

namespace MelveVo.Plugin.Misc.ContentManager
{
    public class ContentManagerPlugin : BasePlugin, IMiscPlugin, IAdminMenuPlugin, IWidgetPlugin
    {
        #region Fields

        private readonly IWebHelper _webHelper;

        /// <summary>
        /// These are the loaded plugin settings, and their Enabled flag decides whether content
        /// record zones are added.
        /// </summary>
        private readonly ContentSettings _contentSettings;
        #endregion

        #region Ctor


        public ContentManagerPlugin(IWebHelper webHelper, ContentSettings contentSettings)
        {
            _webHelper = webHelper;
            _contentSettings = contentSettings;
        }
        #endregion

        #region Methods



        /// <summary>
        /// The path is appended to the store location and matches the Configure menu entry added
        /// below.
        /// </summary>
        public override string GetConfigurationPageUrl()
        {
            return
                _webHelper.GetStoreLocation() +
                "Admin/ContentSettings/Configure";
        }
        public async Task<IList<string>> GetWidgetZonesAsync()
        {
            // The three admin zones are always listed, so the admin component still renders on
            // product, category and manufacturer pages when the settings are disabled.
            var widgetZones = new List<string>() { AdminWidgetZones.ProductDetailsBlock, AdminWidgetZones.CategoryDetailsBlock, AdminWidgetZones.ManufacturerDetailsBlock };
            if (_contentSettings.Enabled)
            {
                // contentRecords for storefront
                var contentManagerProcessingService = EngineContext.Current.Resolve<IContentManagerProcessingService>();

                // The Widget value of every record the current visitor may see (published, not ended,
                // allowed by ACL and store) becomes a zone, and Distinct collapses repeats, so three
                // records on one zone add it once.
                widgetZones.AddRange((await contentManagerProcessingService.GetContentRecordsForCachingAsync()).Select(c => c.Widget).Distinct().ToList());
            }
            return widgetZones;
        }

        public string GetWidgetViewComponentName(string widgetZone)
        {
            // A null or blank zone name falls back to the storefront component instead of
            // throwing.
            if (string.IsNullOrWhiteSpace(widgetZone))
                return "ContentManager";

            // The three admin zones are matched case-insensitively and go to the admin component,
            // while every other zone, including zones from content records, gets the storefront
            // component.
            if (widgetZone.Equals(AdminWidgetZones.ProductDetailsBlock, StringComparison.InvariantCultureIgnoreCase) || widgetZone.Equals(AdminWidgetZones.CategoryDetailsBlock, StringComparison.InvariantCultureIgnoreCase) || widgetZone.Equals(AdminWidgetZones.ManufacturerDetailsBlock, StringComparison.InvariantCultureIgnoreCase))
                return "ContentManagerAdmin";

                return "ContentManager";
        }

        public bool HideInWidgetList => false;

        /// <summary>
        /// Builds a menu tree under the root: a shared MelveVo node, then this plugin's node, then
        /// List and Configure entries.
        /// </summary>
        public async Task ManageSiteMapAsync(SiteMapNode rootNode)
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
            //menu item in Nop.Plugins
            var companyNode = rootNode.ChildNodes.FirstOrDefault(x => x.SystemName == "MelveVo");
            if (companyNode == null)
            {
                companyNode = new SiteMapNode()
                {
                    Title = "MelveVo",
                    ControllerName = "",
                    ActionName = "",
                    Visible = true,
                    RouteValues = new Microsoft.AspNetCore.Routing.RouteValueDictionary() { { "area", null } },
                    SystemName = "MelveVo",
                    IconClass = "fas fa-cube"
                };
                rootNode.ChildNodes.Add(companyNode);
            }

            SiteMapNode pluginNode = new SiteMapNode
            {
                Title = await localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Menu.Name"),
                ControllerName = "",
                ActionName = "",
                Visible = true,
                RouteValues = new Microsoft.AspNetCore.Routing.RouteValueDictionary() { { "area", null } },
                SystemName = "MelveVo.ContentManager",
                IconClass = "far fa-dot-circle"
            };
            // The plugin node is added on every call, and it sits under the shared node rather
            // than directly under the root.
            companyNode.ChildNodes.Add(pluginNode);
            // After adding, the children are re-sorted by title so the plugin node takes its
            // alphabetical place among its siblings.
            companyNode.ChildNodes = companyNode.ChildNodes.OrderBy(p => p.Title).ToList();

            //submenu items

            var listMenuItem = new SiteMapNode
            {
                Title = await localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Menu.List"),
                ControllerName = "",
                ActionName = "",
                Url = "~/Admin/ContentAdmin/List",
                Visible = true,
                RouteValues = new Microsoft.AspNetCore.Routing.RouteValueDictionary() { { "area", null } },
                SystemName = "MelveVo.ContentManager.List",
                IconClass = "far fa-circle"
            };
            // With empty controller and action names, both entries link through their Url values.
            pluginNode.ChildNodes.Add(listMenuItem);

            var configureMenuItem = new SiteMapNode
            {
                Title = await localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Menu.Configure"),
                ControllerName = "",
                ActionName = "",
                Url = "~/Admin/ContentSettings/Configure",
                Visible = true,
                RouteValues = new Microsoft.AspNetCore.Routing.RouteValueDictionary() { { "area", null } },
                SystemName = "MelveVo.ContentManager.Configure",
                IconClass = "far fa-circle"
            };
            pluginNode.ChildNodes.Add(configureMenuItem);

        }

        /// <summary>
        /// Install runs in order: locale texts first, then settings, then widget activation, and
        /// finally the base install.
        /// </summary>
        public override async Task InstallAsync()
        {
            //locales
            await InstallLocaleResources.InstallAsync();
            var settingService = EngineContext.Current.Resolve<ISettingService>();
            // The defaults turn on storefront zones, leave the serial empty, turn debug info off
            // and stamp the current release version, so a later update of the same release finds
            // nothing to upgrade.
            await settingService.SaveSettingAsync<ContentSettings>(new ContentSettings() { Enabled = true, SerialNumber = "", showDebugInfo = false, Version = PluginLog.ReleaseVersion });

            var widgetSettings = EngineContext.Current.Resolve<WidgetSettings>();
            // The contains check prevents a duplicate system name and skips saving when the widget
            // is already active.
            if (!widgetSettings.ActiveWidgetSystemNames.Contains(this.PluginDescriptor.SystemName))
            {
                widgetSettings.ActiveWidgetSystemNames.Add(this.PluginDescriptor.SystemName);
                await settingService.SaveSettingAsync(widgetSettings);
            }

            await base.InstallAsync();
        }

        /// <summary>
        /// Uninstall reverses install: it removes texts under the plugin's system name, deletes the
        /// settings and deactivates the widget before the base uninstall runs.
        /// </summary>
        public override async Task UninstallAsync()
        {
            //locales
            await InstallLocaleResources.UnInstallAsync(PluginLog.SystemName);
            var settingService = EngineContext.Current.Resolve<ISettingService>();
            await settingService.DeleteSettingAsync<ContentSettings>();

            var widgetSettings = EngineContext.Current.Resolve<WidgetSettings>();
            // Widget settings are saved only when the name was actually present in the list.
            if (widgetSettings.ActiveWidgetSystemNames.Contains(this.PluginDescriptor.SystemName))
            {
                widgetSettings.ActiveWidgetSystemNames.Remove(this.PluginDescriptor.SystemName);
                await settingService.SaveSettingAsync(widgetSettings);
            }

            await base.UninstallAsync();
        }

        public override async Task UpdateAsync(string currentVersion, string targetVersion)
        {

            var settingService = EngineContext.Current.Resolve<ISettingService>();
            var pluginSettings = EngineContext.Current.Resolve<ContentSettings>();

            // The upgrade runs only when the stored version is lower, for example stored 105
            // against release 107 saves the new version and reloads texts, while a stored 107 or
            // higher changes nothing.
            if (pluginSettings.Version < PluginLog.ReleaseVersion)
            {
                //update settings version - add this if version number in settings is updated
                pluginSettings.Version = PluginLog.ReleaseVersion;
                await settingService.SaveSettingAsync(pluginSettings);

                //re-install locales
                await InstallLocaleResources.UpdateAsync();
            }
        }
        #endregion
    }
}
