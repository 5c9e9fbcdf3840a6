/*
 * Renders the storefront content blocks for one widget zone. InvokeAsync renders nothing when the
 * plugin is disabled, the zone is blank, or the route lacks a controller or action. Otherwise it
 * takes the request path without its leading slash and reads a product, category or brand id from
 * the route values, chosen by the controller and action pair. It passes these to the processing
 * service, maps each returned block to a view model and hands the list to the ContentBlock view,
 * dropping home-only blocks outside the Home controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using MelveVo.Plugin.Misc.ContentManager.Helpers;
using MelveVo.Plugin.Misc.ContentManager.Logger;
using MelveVo.Plugin.Misc.ContentManager.Models;
using MelveVo.Plugin.Misc.ContentManager.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Components;

namespace MelveVo.Plugin.Misc.ContentManager.Components
{
    [ViewComponent(Name = "ContentManager")]
    public class ContentManagerViewComponent : NopViewComponent
    {
        private readonly IContentManagerProcessingService _contentManagerProcessingService;
        private readonly ContentSettings _contentsettings;
        private readonly ZENDATRALogger _zendatraLogger;

        /// <summary>
        /// Copied from the settings once in the constructor, so it stays fixed for the life of this
        /// component instance.
        /// </summary>
        private bool showDebugInfo = false;


        public ContentManagerViewComponent(
            IContentManagerProcessingService contentManagerProcessingService,
            ContentSettings contentsettings,
            ZENDATRALogger zendatraLogger)
        {
            _contentManagerProcessingService = contentManagerProcessingService;
            _contentsettings = contentsettings;
            showDebugInfo = _contentsettings.showDebugInfo;
            _zendatraLogger = zendatraLogger;
        }

        /// <summary>
        /// Writes to the plugin logger only when debug output is on; InvokeAsync also checks the
        /// flag first so it skips building the message string.
        /// </summary>
        private async Task LogMessageAsync(string message)
        {
            if (showDebugInfo)
            {
                await _zendatraLogger.LogMessageAsync(message);
            }
        }

        /// <summary>
        /// Copies only the id, title and body; InvokeAsync has already acted on the home-page flag
        /// before calling this.
        /// </summary>
        private ContentBlockModel PrepareContentBlockModel(ContentForCaching content)
        {
            if (content == null)
                throw new ArgumentNullException(nameof(content));

            var model = new ContentBlockModel
            {
                Id = content.Id,
                Title = content.Title,
                Body = content.Body
            };
            return model;
        }

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData)
        {
            //Если не плагин не включен
            if (!_contentsettings.Enabled)
                return Content("");

            if (string.IsNullOrWhiteSpace(widgetZone))
                return Content("");

            if (showDebugInfo)
                await LogMessageAsync($"ContentManagerViewComponent. widgetZone={widgetZone}");

            int productId = 0;
            int categoryId = 0;
            int manufacturerId = 0;
            string controller = "";
            string action = "";

            // The path is passed to the service as the page address, so /summer-sale becomes
            // summer-sale; anything from a question mark on is also cut.
            string seName = HttpContext.Request.Path;
            if (showDebugInfo)
                await LogMessageAsync($"ContentManagerViewComponent. seName={seName}");

            if (!String.IsNullOrWhiteSpace(seName))
            {
                if (seName.StartsWith("/"))
                    seName = seName.Substring(1);
                if (seName.Contains("?"))
                    seName = seName.Substring(0, seName.IndexOf("?"));
            }
            var routeData = this.RouteData;
            // A route value that is not a string makes the cast throw, and the component then
            // renders nothing.
            try
            {
                controller = (String)routeData.Values["controller"];
                action = (String)routeData.Values["action"];
            }
            catch
            {
                return Content("");
            }

            if (String.IsNullOrEmpty(controller) || String.IsNullOrEmpty(action))
                return Content("");

            // At most one of the three ids is set per request, since each needs its own controller
            // and action pair; an id that is missing or not boxed as int stays 0.
            if (controller == "Product" && action == "ProductDetails")
            {
                try
                {
                    productId = (int)routeData.Values["productId"];
                }
                catch
                {
                    productId = 0;
                }
            }
            if (controller == "Catalog" && action == "Category")
            {
                try
                {
                    categoryId = (int)routeData.Values["categoryId"];
                }
                catch
                {
                    categoryId = 0;
                }
            }

            if (controller == "Catalog" && action == "Manufacturer")
            {
                try
                {
                    manufacturerId = (int)routeData.Values["manufacturerId"];
                }
                catch
                {
                    manufacturerId = 0;
                }
            }

            IList<ContentForCaching> contents = await _contentManagerProcessingService.GetContentsForWidgetAsync(productId, categoryId, manufacturerId, seName, widgetZone);

            if (!contents.Any())
                return Content("");

            if (showDebugInfo)
                await LogMessageAsync($"ContentManagerViewComponent. productId={productId}, categoryId={categoryId}, manufacturerId={manufacturerId}, seName={seName}, widgetZone={widgetZone}, controller={controller}, action={action}, contents.count={contents.Count()}");

            var model = new List<ContentBlockModel>();
            foreach (var content in contents)
            {
                // Outside the Home controller (compared ignoring case) home-only blocks are
                // skipped; on Home every returned block is kept.
                if (!controller.Equals("Home", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (content.OnlyForHomePage)
                        continue;
                }

                var contentBlockModel = PrepareContentBlockModel(content);
                model.Add(contentBlockModel);
            }
            // The list may be empty here if every returned block was home-only, and the view is
            // still rendered.
            return View(await ResolveViewPathHelper.GetThemesPathAsync("ContentManager/ContentBlock.cshtml"), model);
        }

    }
}
