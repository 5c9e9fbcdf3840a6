// Part of the stand-in shop host: the storefront's pages (home, product, category, manufacturer)
// and the view component that renders a widget zone with the active widget plug-ins.
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Nop.Web.Infrastructure;

namespace Nop.Web.Controllers
{
    public class HomeController : Controller
    {
        public IActionResult Index() => View();
    }

    public class ProductController : Controller
    {
        /// <summary>
        /// Any stored product is shown here. The shop also checks that the product is published and
        /// not deleted, and that ACL and store mapping allow it.
        /// </summary>
        public async Task<IActionResult> ProductDetails(int productId, [FromServices] IRepository<Product> products) =>
            await products.GetByIdAsync(productId) is { } product ? View(product) : NotFound();
    }

    public class CatalogController : Controller
    {
        public async Task<IActionResult> Category(int categoryId, [FromServices] IRepository<Category> categories) =>
            await categories.GetByIdAsync(categoryId) is { } category ? View("Page", category.Name) : NotFound();

        public async Task<IActionResult> Manufacturer(int manufacturerId, [FromServices] IRepository<Manufacturer> manufacturers) =>
            await manufacturers.GetByIdAsync(manufacturerId) is { } manufacturer ? View("Page", manufacturer.Name) : NotFound();
    }

    public record WidgetZoneModel(string WidgetZone, object AdditionalData, IList<string> Components);

    public class WidgetViewComponent : ViewComponent
    {
        private readonly PluginManager _pluginManager;

        public WidgetViewComponent(PluginManager pluginManager) => _pluginManager = pluginManager;

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData = null) =>
            View(new WidgetZoneModel(widgetZone, additionalData, await _pluginManager.GetWidgetComponentsAsync(HttpContext.RequestServices, widgetZone)));
    }
}
