// Part of the stand-in shop host: its admin area (home, Plugins page, access denied, System
// warnings, and product, category and manufacturer edit pages with their admin widget zones).
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Nop.Services.Events;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Common;
using Nop.Web.Framework.Infrastructure;
using Nop.Web.Infrastructure;
using AdminModels = Nop.Web.Areas.Admin.Models.Catalog;

namespace Nop.Web.Areas.Admin.Controllers
{
    public class HomeController : BaseAdminController
    {
        public IActionResult Index() => View();
    }

    public class SecurityController : BaseAdminController
    {
        public IActionResult AccessDenied() => View();
    }

    public class PluginController : BaseAdminController
    {
        private readonly PluginManager _pluginManager;
        private readonly IPermissionService _permissionService;

        public PluginController(PluginManager pluginManager, IPermissionService permissionService)
        {
            _pluginManager = pluginManager;
            _permissionService = permissionService;
        }

        public async Task<IActionResult> List() =>
            await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings) ? View(_pluginManager) : AccessDeniedView();

        /// <summary>
        /// Plug-ins install here at once, in the request; the shop only marks a plug-in for install
        /// and applies it after a restart. The same holds for Uninstall below.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Install(string systemName)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();
            var plugin = _pluginManager.Plugins.First(p => p.Descriptor.SystemName == systemName);
            if (!_pluginManager.Installed().ContainsKey(systemName))
                await _pluginManager.InstallAsync(HttpContext.RequestServices, plugin);
            return RedirectToAction("List");
        }

        [HttpPost]
        public async Task<IActionResult> Uninstall(string systemName)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();
            var plugin = _pluginManager.Plugins.First(p => p.Descriptor.SystemName == systemName);
            if (_pluginManager.Installed().ContainsKey(systemName))
                await _pluginManager.UninstallAsync(HttpContext.RequestServices, plugin);
            return RedirectToAction("List");
        }
    }

    public class CommonController : BaseAdminController
    {
        /// <summary>
        /// The shop's warnings page checks a permission and adds its own checks. This one does
        /// neither, so it shows only the warnings that event consumers add to the published event.
        /// </summary>
        public async Task<IActionResult> Warnings([FromServices] IEventPublisher eventPublisher)
        {
            var warnings = new SystemWarningCreatedEvent();
            await eventPublisher.PublishAsync(warnings);
            return View(warnings.SystemWarnings);
        }
    }

    public record CatalogEditModel(string Title, string Name, string WidgetZone, object Model);

    public class CatalogController : BaseAdminController
    {
        /// <summary>
        /// An id of 0 gives an empty edit page and an unknown id gives a 404, where the shop's edit
        /// pages redirect to the list.
        /// </summary>
        public async Task<IActionResult> Product(int id, [FromServices] IRepository<Product> products) =>
            await products.GetByIdAsync(id) is var entity && (entity != null || id == 0)
                ? View("Edit", new CatalogEditModel("Edit product", entity?.Name, AdminWidgetZones.ProductDetailsBlock, new AdminModels.ProductModel { Id = id, Name = entity?.Name }))
                : NotFound();

        public async Task<IActionResult> Category(int id, [FromServices] IRepository<Category> categories) =>
            await categories.GetByIdAsync(id) is var entity && (entity != null || id == 0)
                ? View("Edit", new CatalogEditModel("Edit category", entity?.Name, AdminWidgetZones.CategoryDetailsBlock, new AdminModels.CategoryModel { Id = id, Name = entity?.Name }))
                : NotFound();

        public async Task<IActionResult> Manufacturer(int id, [FromServices] IRepository<Manufacturer> manufacturers) =>
            await manufacturers.GetByIdAsync(id) is var entity && (entity != null || id == 0)
                ? View("Edit", new CatalogEditModel("Edit manufacturer", entity?.Name, AdminWidgetZones.ManufacturerDetailsBlock, new AdminModels.ManufacturerModel { Id = id, Name = entity?.Name }))
                : NotFound();
    }
}
