/*
 * Renders the content tab on admin product, category and brand edit pages. Only users allowed to
 * manage settings see anything. The widget zone decides which edit-page model additionalData must
 * hold. From that model it takes the id and sets an entity group name and the page's form id on a
 * tab search model for the AdminNopPanel view. A model of the wrong type or an unsaved entity with
 * id 0 renders nothing.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Models.Admin;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Security;
using Nop.Web.Framework.Components;
using Nop.Web.Framework.Infrastructure;

namespace MelveVo.Plugin.Misc.ContentManager.Components.Admin
{
    [ViewComponent(Name = "ContentManagerAdmin")]
    public class ContentManagerAdminViewComponent : NopViewComponent
    {

        private readonly IPermissionService _permissionService;

        public ContentManagerAdminViewComponent(
            IPermissionService permissionService
            )
        {
            _permissionService = permissionService;
        }
        /// <summary>
        /// Builds a path into the plugin's own ContentAdmin views folder, so AdminNopPanel gives
        /// ~/Plugins/MelveVo.ContentManager/Views/ContentAdmin/AdminNopPanel.cshtml.
        /// </summary>
        private string GetViewName(string viewname)
        {
            return "~/Plugins/MelveVo.ContentManager/Views/ContentAdmin/" + viewname + ".cshtml";
        }

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData = null)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return Content("");

            var model = new TabContentSearchModel();

            // A zone matching none of the three branches falls through, and the panel renders with
            // an unfilled search model.
            if (widgetZone.Equals(AdminWidgetZones.ProductDetailsBlock))
            {
                if (!(additionalData is Nop.Web.Areas.Admin.Models.Catalog.ProductModel))
                    return Content("");
                int productId = ((Nop.Web.Areas.Admin.Models.Catalog.ProductModel)additionalData).Id;
                if (productId == 0)
                    return Content("");
                // EntityGroup names the entity kind and FormId names the edit form on the hosting
                // page, tying the tab to that page.
                model.EntityGroup = "Product";
                model.EntityId = productId;
                model.FormId = "product-form";
            }

            else if (widgetZone.Equals(AdminWidgetZones.CategoryDetailsBlock))
            {
                if (!(additionalData is Nop.Web.Areas.Admin.Models.Catalog.CategoryModel))
                    return Content("");
                int categoryId = ((Nop.Web.Areas.Admin.Models.Catalog.CategoryModel)additionalData).Id;
                if (categoryId == 0)
                    return Content("");
                model.EntityGroup = "Category";
                model.EntityId = categoryId;
                model.FormId = "category-form";
            }

            else if (widgetZone.Equals(AdminWidgetZones.ManufacturerDetailsBlock))
            {
                if (!(additionalData is Nop.Web.Areas.Admin.Models.Catalog.ManufacturerModel))
                    return Content("");
                int manufacturerId = ((Nop.Web.Areas.Admin.Models.Catalog.ManufacturerModel)additionalData).Id;
                if (manufacturerId == 0)
                    return Content("");
                model.EntityGroup = "Manufacturer";
                model.EntityId = manufacturerId;
                model.FormId = "manufacturer-form";
            }

            return View(GetViewName("AdminNopPanel"), model);
        }
    }
}
