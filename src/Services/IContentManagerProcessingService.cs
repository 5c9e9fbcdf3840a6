/*
 * Supplies content blocks to the storefront. One call loads the records used for caching; the
 * other picks the blocks for a widget zone from the page's product, category, brand ids and path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Domain;

namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    /// <summary>
    /// Service content manager processing service
    /// </summary>
    public partial interface IContentManagerProcessingService
    {
        Task<IList<ContentRecord>> GetContentRecordsForCachingAsync();
        Task<IList<ContentForCaching>> GetContentsForWidgetAsync(int productId, int categoryId, int manufacturerId, string seName, string widgetZone);
    }
}
